using System.Collections.Generic;
using Newtonsoft.Json;
using Renbevia.Core;
using Renbevia.ModuleCore;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Launches modules on request of other parts of the program (links, jump list, other processes, chat): on the
    /// thread of the windows, and a module that cannot be launched is reported to the user. Outside the shell the
    /// running shell is asked to launch it.
    /// </summary>
    public class ModuleLauncherService : IModuleLauncherService
    {
        public void TriggerModuleLaunch(object callingViewModel, UniqueStartupId uniqueStartupId, object parameters = null)
        {
            if (!Helpers.IsHybridShell())
            {
                // Another process of the program (e.g. the office helper's host) has no hub: the running shell opens
                // the module, as it does for the document viewer (OpenModule).
                ClientServiceManager.Current.GetService<IEventAggregatorService>().PublishProcessIndependent(new OpenModule
                {
                    ModuleKey = (int)uniqueStartupId,
                    SerializedData = parameters == null ? null : parameters as string ?? JsonConvert.SerializeObject(parameters),
                });
                return;
            }

            ModuleViewHost.InvokeOnUiThread(() => Launch(callingViewModel, uniqueStartupId, parameters, ShellInfrastructureConstants.MainHubId));
        }

        /// <summary>
        /// Launches the module into the hub with the given id; the hub window is created when there is none.
        /// </summary>
        public void TriggerModuleLaunch(object callingViewModel, PersistedModuleParameters persistedModuleParameters)
        {
            ModuleViewHost.AssureHubWindow(persistedModuleParameters.HubId);
            Launch(callingViewModel, persistedModuleParameters.UniqueStartupId, null, persistedModuleParameters.HubId);
        }

        private static void Launch(object callingViewModel, UniqueStartupId uniqueStartupId, object parameters, string hubId)
        {
            try
            {
                var supervisor = (ModuleLifecycleSupervisorService)ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>();
                supervisor.LaunchModule(callingViewModel, uniqueStartupId, parameters, hubId);
            }
            catch (KeyNotFoundException)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingErrorMessage(callingViewModel, "Das Modul " + uniqueStartupId + " ist nicht bekannt.", ErrorSeverity.Warning);
            }
            catch (RecoverableModuleExecutionException exception)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingErrorMessage(callingViewModel, exception.Message, ErrorSeverity.Warning);
            }
        }
    }
}
