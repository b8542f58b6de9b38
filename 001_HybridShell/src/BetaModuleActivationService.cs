/*
 * Keeps track of which beta modules and feature toggles are switched on, based on encrypted
 * activation codes. Each code is decrypted and parsed as JSON into one or many records. Module
 * keys and their expiration dates go into an in-memory dictionary, which the constructor fills
 * from a shared file holding one encrypted code per line. SetActivationCode takes a code from its
 * argument or from the clipboard, switches on toggles or modules, shows messages and publishes
 * menu visibility events. It then saves the code, dropping file lines whose records have all
 * expired. UpdatePilotModules turns two fixed modules on or off in memory, driven by one toggle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using Renbevia.Core;
using Renbevia.ModuleCore;
using Renbevia.ShellInfrastructure;
using HybridShell.Resources;

namespace HybridShell
{
    public class BetaModuleActivationService : IBetaModuleActivationService, IClientService
    {
        private const string PrivateKey = "PRIVATE_KEY_PLACEHOLDER";

        /// <summary>
        /// Maps module key to expiration date. When several codes name the same key, the one read
        /// or added last wins, even if its date is earlier.
        /// </summary>
        private readonly Dictionary<long, DateTime> allBetaModules = new Dictionary<long, DateTime>();

        /// <summary>
        /// A single file under the common application data folder, shared by every user of the
        /// machine.
        /// </summary>
        private static string Filename { get; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Renbevia", "BetaModuleActivations.dat");

        public BetaModuleActivationService()
        {
            // If the file does not exist, the dictionary starts empty, and lines that fail to
            // decrypt or parse add nothing.
            DecryptAndLoadDictionary();
        }

        public bool IsBetaModuleEnabled(long moduleKey)
        {
            // The comparison includes today, so a module expiring today is still enabled until the
            // date changes.
            return allBetaModules.TryGetValue(moduleKey, out var expirationDate) && expirationDate >= DateTime.Today;
        }

        public DateTime? ExpirationDate(long moduleKey)
        {
            if (allBetaModules.TryGetValue(moduleKey, out var expirationDate))
                return expirationDate;
            return null;
        }

        /// <summary>
        /// Appends the code, then rewrites the whole file, keeping only lines that still hold at
        /// least one unexpired record; an already expired new code is dropped again by this step.
        /// Afterwards the dictionary is updated from the new code alone.
        /// </summary>
        public void AppendKeyToFileAndRemoveOldEntries(string encryptedString)
        {
            AssureDirectoryExists();
            using (var writer = File.AppendText(Filename))
            {
                writer.WriteLine(encryptedString);
                writer.Close();
            }
            // The valid lines are collected into a list, which reads the file to the end before
            // File.Delete runs.
            var allValidEntries = GetAllValidEntries();
            File.Delete(Filename);
            File.AppendAllLines(Filename, allValidEntries);

            foreach (var entry in GetBetaModuleDataFromEncryptedString(encryptedString))
            {
                allBetaModules[entry.ModuleKey] = entry.ExpirationDate;
            }
        }

        private void AssureDirectoryExists()
        {
            var directoryPath = Path.GetDirectoryName(Filename);
            if (directoryPath != null && !Directory.Exists(directoryPath))
            {
                // Gives the world SID full control of the new folder, so any user account can
                // later write the file. NoPropagateInherit passes the rule only to the folder's
                // direct children.
                var security = new System.Security.AccessControl.DirectorySecurity();

                security.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                    new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null),
                    System.Security.AccessControl.FileSystemRights.FullControl,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.NoPropagateInherit,
                    System.Security.AccessControl.AccessControlType.Allow
                ));
                Directory.CreateDirectory(directoryPath, security);
            }
        }


        public List<BetaModuleData> GetBetaModuleDataFromEncryptedString(string line)
        {
            return GetObjectFromEncryptedString<BetaModuleData>(line);
        }

        public List<FeatureToggleData> GetFeatureTogglesFromEncryptedString(string line)
        {
            return GetObjectFromEncryptedString<FeatureToggleData>(line);
        }

        /// <summary>
        /// Never throws. A failed decryption, or JSON that parses neither as one T nor as a list of
        /// T, gives an empty list. A JSON object becomes a one-item list, while a JSON array fails
        /// the first attempt and is read by the second.
        /// </summary>
        private static List<T> GetObjectFromEncryptedString<T>(string line)
        {
            string decryptedJson;
            try
            {
                decryptedJson = Encryption.Decrypt(PrivateKey, line);
            }
            catch (Exception)
            {
                return new List<T>();
            }

            try
            {
                var oneActivationKeyData = JsonConvert.DeserializeObject<T>(decryptedJson);
                return new[] { oneActivationKeyData }.ToList();
            }
            catch (Exception)
            {
                try
                {
                    var multipleActivationKeyData =
                        JsonConvert.DeserializeObject<List<T>>(decryptedJson);
                    return multipleActivationKeyData;
                }
                catch (Exception)
                {

                }
            }

            return new List<T>();
        }

        /// <summary>
        /// Returns how many toggles or modules were newly switched on; returns 0 when the user
        /// cancels.
        /// </summary>
        public int SetActivationCode(object callingViewModel, string activationCode)
        {
            string GetClipboardText()
            {
                if (!Clipboard.ContainsText()) return null;
                return Clipboard.GetText().Replace("\n", "").Trim();
            }
            var messageService = ClientServiceManager.Current.GetService<IMessageService>();
            // A null or empty code falls back to the clipboard text, with newlines removed and
            // trimmed. If the clipboard holds no text, the code stays null and parses to nothing.
            if (string.IsNullOrEmpty(activationCode))
            {
                activationCode = GetClipboardText();
            }
            // Feature-toggle codes come first: if any record has a Key, the code goes to the
            // toggle service and the beta module path is skipped.
            var featureToggles = GetFeatureTogglesFromEncryptedString(activationCode).Where(x => x.Key != null);
            if (featureToggles.Any())
            {
                ClientServiceManager.Current.GetService<IFeatureToggleService>().AddActivationCode(callingViewModel, activationCode);
                return ActivateFeatureToggles(callingViewModel, featureToggles);
            }
            var multipleBeatModuleData =
                GetBetaModuleDataFromEncryptedString(activationCode).Where(x => x.ModuleFullName != null);
            // If no usable record was found, the user is asked to copy a key to the clipboard. OK
            // calls this method again with null so the clipboard is read, and this repeats until a
            // code parses or the user cancels.
            if (!multipleBeatModuleData.Any())
            {
                if (!messageService.GetBlockingOkCancelFeedback(callingViewModel, ShellTexts.CopyActivationKeyToClipboardText))
                    return 0;
                return SetActivationCode(callingViewModel, null);
            }

            var numberOfActivations = 0;

            foreach (var betaModuleData in multipleBeatModuleData)
            {
                // Expired records are reported and skipped. They are not counted, so on their own
                // they never cause the code to be saved.
                if (betaModuleData.ExpirationDate < DateTime.Today)
                {
                    messageService.ShowBlockingMessage(callingViewModel, ShellTexts.ActivationKeyHasExpiredText, MessageIntention.Info);
                    continue;
                }
                // Toggles carried inside a module record are also switched on, but they are not
                // added to the returned count.
                if (betaModuleData.FeatureToggles != null && betaModuleData.FeatureToggles.Any())
                {
                    ClientServiceManager.Current.GetService<IFeatureToggleService>().AddActivationCode(callingViewModel, activationCode);
                    ActivateFeatureToggles(callingViewModel, betaModuleData.FeatureToggles);
                }
                var moduleActivationFeedback = string.Format(ShellTexts.ActivationKeyAddedText,
                    betaModuleData.ModuleFullName, betaModuleData.ExpirationDate.ToShortDateString());
                messageService.ShowBlockingMessage(callingViewModel, moduleActivationFeedback, MessageIntention.Info);
                // The module key is cast to int for the menu event. The dictionary is updated
                // later, by the save step below.
                ClientServiceManager.Current.GetService<IEventAggregatorService>().Publish(new ChangeMainMenuItemIsVisible((int)betaModuleData.ModuleKey, true));
                numberOfActivations++;
            }

            // The code is written only if at least one module was switched on; the save step also
            // updates the in-memory dictionary.
            if (numberOfActivations > 0)
            {
                AppendKeyToFileAndRemoveOldEntries(activationCode);
            }

            return numberOfActivations;
        }

        /// <summary>
        /// A toggle that is already on is offered for switching off, with No preselected. Only
        /// toggles switched on here are counted, so a code made only of active toggles returns 0.
        /// </summary>
        private static int ActivateFeatureToggles(object callingViewModel, IEnumerable<FeatureToggleData> featureToggles)
        {
            var numberOfActivations = 0;

            var featureToggleService = ClientServiceManager.Current.GetService<IFeatureToggleService>();

            foreach (var featureToggle in featureToggles)
            {
                if (featureToggleService.IsFeatureToggleActive(callingViewModel, featureToggle.Key))
                {
                    if (ClientServiceManager.Current.GetService<IMessageService>().GetBlockingYesNoFeedback(callingViewModel, "Der Schalter für " + featureToggle.Name
                        + " wurde bereits aktiviert. Soll der Schalter wieder deaktiviert werden?", FeedbackMessageIntention.Question, DefaultButton.No))
                    {
                        featureToggleService.SetFeatureToggle(callingViewModel, featureToggle.Key, false);
                    }
                }
                else
                {
                    featureToggleService.SetFeatureToggle(callingViewModel, featureToggle.Key, true);
                    ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(callingViewModel, "Der Schalter für " + featureToggle.Name + " wurde aktiviert.");
                    numberOfActivations++;
                }
            }
            return numberOfActivations;
        }

        public void UpdatePilotModules(object callingViewModel)
        {
            // If either helper check is true, the pilot modules are left as they are.
            if (Helpers.IsSimServ() || Helpers.IsDeveloperMachine(1))
                return;

            var featureToggleService = ClientServiceManager.Current.GetService<IFeatureToggleService>();
            // One toggle drives both modules: on shows and enables them, off hides and removes
            // them.
            var usePilotModules = featureToggleService.IsFeatureToggleActive(callingViewModel, "PILOT/WJALT");

            ChangeModuleState(UniqueStartupId.NewMRX, usePilotModules);
            ChangeModuleState(UniqueStartupId.NewCommonData, usePilotModules);
        }

        private void ChangeModuleState(UniqueStartupId uniqueStartupId, bool activate)
        {
            ClientServiceManager.Current.GetService<IEventAggregatorService>().Publish(new ChangeMainMenuItemIsVisible((int)uniqueStartupId, activate));
            // Switching on exists only in memory, with an expiry two years from now, and is not
            // written to the file. Switching off also removes a key loaded from the file, for this
            // session only.
            if(activate)
                allBetaModules[(int)uniqueStartupId] = DateTime.Now.AddYears(2);
            else
                allBetaModules.Remove((int)uniqueStartupId);
        }

        private void DecryptAndLoadDictionary()
        {
            if (!File.Exists(Filename))
                return;

            // Each line is one encrypted code that may hold several module records. A later line
            // overwrites an earlier one for the same key.
            var lines = File.ReadLines(Filename);
            foreach (var line in lines)
            {
                foreach (var entry in GetBetaModuleDataFromEncryptedString(line))
                {
                    allBetaModules[entry.ModuleKey] = entry.ExpirationDate;
                }
            }
        }

        private IEnumerable<string> GetAllValidEntries()
        {
            var validLines = new List<string>();
            if (!File.Exists(Filename))
                return validLines;

            var lines = File.ReadLines(Filename);
            foreach (var line in lines)
            {
                if (IsEncryptedLineValid(line))
                {
                    validLines.Add(line);
                }
            }
            return validLines;
        }

        private bool IsEncryptedLineValid(string line)
        {
            // A line is kept if at least one of its records is unexpired. Lines that fail to
            // decrypt or parse are dropped.
            return GetBetaModuleDataFromEncryptedString(line).Any(x => x.ExpirationDate >= DateTime.Today);
        }
    }
}
