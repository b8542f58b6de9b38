using System;
using System.Collections.Generic;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// One entry of an activation code: a module shown in the menu until the expiration date, and the feature toggles
    /// that come with it.
    /// </summary>
    public class BetaModuleData
    {
        /// <summary>The module id (a <see cref="Renbevia.ModuleCore.UniqueStartupId"/> value).</summary>
        public long ModuleKey { get; set; }

        public DateTime ExpirationDate { get; set; }

        public string ModuleFullName { get; set; }

        public List<FeatureToggleData> FeatureToggles { get; set; }
    }

    /// <summary>Activation of beta modules and pilot modules (BetaModuleActivationService in the shell).</summary>
    public interface IBetaModuleActivationService
    {
        /// <summary>Whether an activation of the module has not expired.</summary>
        bool IsBetaModuleEnabled(long moduleKey);

        /// <summary>Shows or hides the pilot modules as the feature toggle of the pilot says.</summary>
        void UpdatePilotModules(object callingViewModel);

        /// <summary>Activates the beta modules and feature toggles of an activation code; the number activated.</summary>
        int SetActivationCode(object callingViewModel, string activationCode);

        /// <summary>The beta modules of an activation code that decrypts with the program's key; none otherwise.</summary>
        List<BetaModuleData> GetBetaModuleDataFromEncryptedString(string line);

        /// <summary>The feature toggles of an activation code that decrypts with the program's key; none otherwise.</summary>
        List<FeatureToggleData> GetFeatureTogglesFromEncryptedString(string line);
    }
}
