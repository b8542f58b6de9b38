using System.Collections.Generic;
using System.Linq;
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

        /// <summary>Keeps an activation code that switches feature toggles on.</summary>
        void AddActivationCode(object callingViewModel, string activationCode);
    }

    /// <summary>
    /// Keeps the active feature toggles in the user settings. A toggle counts as on only where one of the activation codes
    /// kept beside them names it and decrypts with the program's key (<see cref="IBetaModuleActivationService"/>).
    /// </summary>
    public class FeatureToggleService : IFeatureToggleService
    {
        private const string SettingsKey = "ActiveFeatureToggles";
        private const string ActivationCodesKey = "FeatureToggleActivationCodes";
        private const string SettingsContext = "HybridShell";

        public bool IsFeatureToggleActive(object callingViewModel, string key)
        {
            return GetActiveToggles(callingViewModel).Contains(key) && GetActivatedToggles(callingViewModel).Any(x => x.Key == key);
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

        public void AddActivationCode(object callingViewModel, string activationCode)
        {
            var activationCodes = GetActivationCodes(callingViewModel);
            if (!activationCodes.Contains(activationCode))
            {
                activationCodes.Add(activationCode);
                ClientServiceManager.Current.GetService<IUserSettingsService>().SetUserSettings(callingViewModel, ActivationCodesKey, activationCodes, SettingsContext);
            }
        }

        private static List<string> GetActiveToggles(object callingViewModel)
        {
            return ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<List<string>>(callingViewModel, SettingsKey, SettingsContext) ?? new List<string>();
        }

        private static List<string> GetActivationCodes(object callingViewModel)
        {
            return ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<List<string>>(callingViewModel, ActivationCodesKey, SettingsContext) ?? new List<string>();
        }

        private static IEnumerable<FeatureToggleData> GetActivatedToggles(object callingViewModel)
        {
            var activationService = ClientServiceManager.Current.GetService<IBetaModuleActivationService>();
            return GetActivationCodes(callingViewModel).SelectMany(code => activationService.GetFeatureTogglesFromEncryptedString(code)
                .Concat(activationService.GetBetaModuleDataFromEncryptedString(code).Where(x => x.FeatureToggles != null).SelectMany(x => x.FeatureToggles)));
        }
    }
}
