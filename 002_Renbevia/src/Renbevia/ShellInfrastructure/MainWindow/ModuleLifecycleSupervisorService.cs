using System;
using System.Collections.Generic;
using System.Linq;
using Renbevia.Core;
using Renbevia.ModuleCore;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Launches the modules of the catalogue and keeps their running instances. The modules of the larger program are
    /// not part of this installation: each module is shown by the module stand-in view (<see cref="ModuleViewHost"/>),
    /// as a tab of a hub or in a window of its own as its lifecycle info says. A modal module's window blocks its caller
    /// until it closes.
    /// </summary>
    public class ModuleLifecycleSupervisorService : IModuleLifecycleSupervisorService
    {
        private readonly List<IModuleLifecycleInfo> runningInstances = new List<IModuleLifecycleInfo>();
        private readonly Dictionary<IModuleLifecycleInfo, object> instanceIds = new Dictionary<IModuleLifecycleInfo, object>();

        // The windows of the non-tabbed instances (Windows, kept as objects so that the class loads without WPF).
        private readonly Dictionary<IModuleLifecycleInfo, object> moduleWindows = new Dictionary<IModuleLifecycleInfo, object>();

        private int numberOfModalWindows = int.MaxValue;
        private int lastInstanceId;

        public event EventHandler<ModuleRegistrationEventArgs> InstanceRegistered;

        public event EventHandler<ModuleRegistrationEventArgs> InstanceUnregistered;

        public IList<IModuleLifecycleInfo> GetRunningInstances()
        {
            lock (this.runningInstances)
            {
                return this.runningInstances.ToList();
            }
        }

        public IList<IModuleLifecycleInfo> GetRunningInstances(UniqueStartupId uniqueStartupId)
        {
            return this.GetRunningInstances().Where(x => x.UniqueStartupId == uniqueStartupId).ToList();
        }

        public IModuleLifecycleInfo GetRunningInstance(UniqueStartupId uniqueStartupId)
        {
            return this.GetRunningInstances(uniqueStartupId).FirstOrDefault();
        }

        public void LaunchModule(object callingViewModel, UniqueStartupId uniqueStartupId, object parameters = null)
        {
            this.LaunchModule(callingViewModel, uniqueStartupId, parameters, ShellInfrastructureConstants.MainHubId);
        }

        /// <summary>
        /// Launches the module; a tabbed module into the hub with the id. A tabbed module that runs in this hub already
        /// and gets no parameters is only brought to the front.
        /// </summary>
        public IModuleLifecycleInfo LaunchModule(object callingViewModel, UniqueStartupId uniqueStartupId, object parameters, string hubId)
        {
            var lifecycleInfo = ClientServiceManager.Current.GetService<IModuleLifecycleInfoFactoryService>().CreateLifecycleInfoForStartupId(uniqueStartupId);
            var tabbedModuleService = (TabbedModuleService)ClientServiceManager.Current.GetService<ITabbedModuleService>();
            if (lifecycleInfo.IsTabbed && parameters == null)
            {
                var runningInstance = this.GetRunningInstances(uniqueStartupId).FirstOrDefault(x => tabbedModuleService.GetHubId(x) == hubId);
                if (runningInstance != null)
                {
                    tabbedModuleService.ActivateTabbedModule(runningInstance);
                    return runningInstance;
                }
            }

            if (lifecycleInfo.IsModal && !lifecycleInfo.IsTabbed
                && this.GetRunningInstances().Count(x => x.IsModal && !x.IsTabbed) >= this.numberOfModalWindows)
            {
                throw new RecoverableModuleExecutionException("Es können höchstens " + this.numberOfModalWindows + " Dialogmodule gleichzeitig geöffnet sein. Bitte schließen Sie zuerst ein geöffnetes Dialogmodul.");
            }

            lifecycleInfo.ModuleView = ModuleViewHost.CreateModuleView(callingViewModel, lifecycleInfo, parameters);
            if (lifecycleInfo.IsTabbed)
            {
                this.Register(lifecycleInfo, null);
                tabbedModuleService.AddRunningModule(lifecycleInfo, hubId);
                return lifecycleInfo;
            }

            this.Register(lifecycleInfo, null);
            ModuleViewHost.ShowModuleWindow(callingViewModel, lifecycleInfo, window =>
            {
                lock (this.runningInstances)
                {
                    this.moduleWindows[lifecycleInfo] = window;
                }
            }, () =>
            {
                lock (this.runningInstances)
                {
                    this.moduleWindows.Remove(lifecycleInfo);
                }

                this.TerminateModule(lifecycleInfo);
            });
            return lifecycleInfo;
        }

        /// <summary>
        /// A module that is busy does not end now; any other running instance ends.
        /// </summary>
        public bool RequestModuleTermination(IModuleLifecycleInfo module)
        {
            if (module == null || !this.GetRunningInstances().Contains(module))
            {
                return true;
            }

            if (module.IsBusy)
            {
                return false;
            }

            this.TerminateModule(module);
            return true;
        }

        public void TerminateModule(IModuleLifecycleInfo module)
        {
            object window;
            lock (this.runningInstances)
            {
                if (module == null || !this.runningInstances.Remove(module))
                {
                    return;
                }

                this.instanceIds.Remove(module);
                this.moduleWindows.TryGetValue(module, out window);
                this.moduleWindows.Remove(module);
            }

            if (window != null)
            {
                ModuleViewHost.CloseModuleWindow(window);
            }

            this.InstanceUnregistered?.Invoke(this, new ModuleRegistrationEventArgs(module));
        }

        public void TerminateAllTabbedModules()
        {
            foreach (var module in this.GetRunningInstances().Where(x => x.IsTabbed))
            {
                this.RequestModuleTermination(module);
            }
        }

        public void TerminateAllModuleInstancesWithStartupId(UniqueStartupId uniqueStartupId)
        {
            foreach (var module in this.GetRunningInstances(uniqueStartupId))
            {
                this.TerminateModule(module);
            }
        }

        public object GetInstanceId(IModuleLifecycleInfo module)
        {
            lock (this.runningInstances)
            {
                return module != null && this.instanceIds.TryGetValue(module, out var instanceId) ? instanceId : null;
            }
        }

        /// <summary>Registers the instance; without an id it gets a new one.</summary>
        public void RegisterInstance(IModuleLifecycleInfo module, object instanceId)
        {
            this.Register(module, instanceId);
        }

        public void AssureModalWindowLauncherIsRunning(int numberOfModalWindows)
        {
            this.numberOfModalWindows = Math.Max(1, numberOfModalWindows);
        }

        private void Register(IModuleLifecycleInfo module, object instanceId)
        {
            bool isNew;
            lock (this.runningInstances)
            {
                isNew = !this.runningInstances.Contains(module);
                if (isNew)
                {
                    this.runningInstances.Add(module);
                }

                this.instanceIds[module] = instanceId ?? ++this.lastInstanceId;
            }

            if (isNew)
            {
                this.InstanceRegistered?.Invoke(this, new ModuleRegistrationEventArgs(module));
            }
        }
    }
}
