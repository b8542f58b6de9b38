using System.Collections.Generic;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>A feature toggle an activation code switches (e.g. "PILOT/WJALT").</summary>
    public class FeatureToggleData
    {
        public string Key { get; set; }

        public string Name { get; set; }
    }

    /// <summary>Switches features of the program on and off.</summary>
    public interface IFeatureToggleService : IClientService
    {
        bool IsFeatureToggleActive(object callingViewModel, string key);

        void SetFeatureToggle(object callingViewModel, string key, bool isActive);
    }

    /// <summary>
    /// Keeps the active feature toggles in the user settings.
    /// </summary>
    public class FeatureToggleService : IFeatureToggleService
    {
        private const string SettingsKey = "ActiveFeatureToggles";
        private const string SettingsContext = "HybridShell";

        public bool IsFeatureToggleActive(object callingViewModel, string key)
        {
            return GetActiveToggles(callingViewModel).Contains(key);
        }

        public void SetFeatureToggle(object callingViewModel, string key, bool isActive)
        {
            var activeToggles = GetActiveToggles(callingViewModel);
            activeToggles.Remove(key);
            if (isActive)
            {
                activeToggles.Add(key);
            }

            ClientServiceManager.Current.GetService<IUserSettingsService>().SetUserSettings(callingViewModel, SettingsKey, activeToggles, SettingsContext);
        }

        private static List<string> GetActiveToggles(object callingViewModel)
        {
            return ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<List<string>>(callingViewModel, SettingsKey, SettingsContext) ?? new List<string>();
        }
    }
}
