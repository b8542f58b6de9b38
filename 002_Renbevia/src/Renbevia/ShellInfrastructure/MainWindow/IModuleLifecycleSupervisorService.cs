using System;
using System.Collections.Generic;
using Renbevia.Core;
using Renbevia.ModuleCore;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Launches the modules of the catalogue (<see cref="IModuleLifecycleInfoFactoryService"/>), keeps their running
    /// instances and ends them.
    /// </summary>
    public interface IModuleLifecycleSupervisorService : IClientService, IModuleLifecycleRunningService
    {
        event EventHandler<ModuleRegistrationEventArgs> InstanceRegistered;

        event EventHandler<ModuleRegistrationEventArgs> InstanceUnregistered;

        /// <summary>The first running instance of the module, or null.</summary>
        IModuleLifecycleInfo GetRunningInstance(UniqueStartupId uniqueStartupId);

        IList<IModuleLifecycleInfo> GetRunningInstances(UniqueStartupId uniqueStartupId);

        /// <summary>
        /// Launches the module, as a tab of the main hub or as a window as its lifecycle info says.
        /// </summary>
        /// <param name="parameters">What the module starts with (a dictionary, a string, start-up parameters...).</param>
        /// <exception cref="KeyNotFoundException">The catalogue holds no module with this id.</exception>
        /// <exception cref="RecoverableModuleExecutionException">The module cannot be launched now.</exception>
        void LaunchModule(object callingViewModel, UniqueStartupId uniqueStartupId, object parameters = null);

        /// <summary>Asks the running instance whether it may end; true when it may (or does not run).</summary>
        bool RequestModuleTermination(IModuleLifecycleInfo module);

        void TerminateModule(IModuleLifecycleInfo module);

        /// <summary>Ends the tabbed instances that agree to end.</summary>
        void TerminateAllTabbedModules();

        void TerminateAllModuleInstancesWithStartupId(UniqueStartupId uniqueStartupId);

        /// <summary>The id the instance was registered with, or null when it is not registered.</summary>
        object GetInstanceId(IModuleLifecycleInfo module);

        /// <summary>Registers an instance that was started outside the supervisor (e.g. in another process).</summary>
        void RegisterInstance(IModuleLifecycleInfo module, object instanceId);

        /// <summary>Makes sure that the given number of modal module windows can be open at the same time.</summary>
        void AssureModalWindowLauncherIsRunning(int numberOfModalWindows);
    }
}
