using System.Collections.Generic;
using Renbevia.Core;
using Renbevia.ModuleCore;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Keeps in the user settings which modules the user starts with the program, and launches them when the shell goes
    /// live.
    /// </summary>
    public class LaunchModulesOnStartupService : ILaunchModulesOnStartupService
    {
        private const string SettingsKey = "ModulesLaunchedOnStartup";
        private const string SettingsContext = "HybridShell";

        public void Initialize(object callingViewModel)
        {
            var supervisor = ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>();
            foreach (int moduleId in GetStartupModules(callingViewModel))
            {
                try
                {
                    supervisor.LaunchModule(callingViewModel, (UniqueStartupId)moduleId);
                }
                catch (System.Exception exception) when (exception is KeyNotFoundException || exception is RecoverableModuleExecutionException)
                {
                    ClientServiceManager.Current.GetService<ILoggingService>().Log("Startmodul " + moduleId + " nicht gestartet: " + exception.Message, ErrorSeverity.Warning);
                }
            }
        }

        public bool GetStartupState(object callingViewModel, UniqueStartupId uniqueStartupId)
        {
            return GetStartupModules(callingViewModel).Contains((int)uniqueStartupId);
        }

        public void SetStartupState(object callingViewModel, UniqueStartupId uniqueStartupId, bool isLaunchedOnStartup)
        {
            var modules = GetStartupModules(callingViewModel);
            modules.Remove((int)uniqueStartupId);
            if (isLaunchedOnStartup)
            {
                modules.Add((int)uniqueStartupId);
            }

            ClientServiceManager.Current.GetService<IUserSettingsService>().SetUserSettings(callingViewModel, SettingsKey, modules, SettingsContext);
        }

        private static List<int> GetStartupModules(object callingViewModel)
        {
            return ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<List<int>>(callingViewModel, SettingsKey, SettingsContext) ?? new List<int>();
        }
    }
}
