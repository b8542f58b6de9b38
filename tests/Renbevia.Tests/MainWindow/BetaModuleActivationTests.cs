using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HybridShell;
using Renbevia.Core;
using Renbevia.ShellInfrastructure;
using Renbevia.Tests.Legacy;
using Xunit;

namespace Renbevia.Tests.MainWindow
{
    /// <summary>
    /// Activation codes of BetaModuleActivationService. The program holds no activation key (a placeholder), so no
    /// code decrypts: a code is refused, no stored entry stays valid, and no feature toggle is on. In the collection of
    /// the legacy server tests, which replace the same services.
    /// </summary>
    [Collection(LegacyServerCollection.Name)]
    public sealed class BetaModuleActivationTests : IDisposable
    {
        private static readonly string ActivationFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Renbevia", "BetaModuleActivations.dat");

        // Base64 of more than one RSA block, so that only the key can refuse it.
        private static readonly string Code = Convert.ToBase64String(Enumerable.Range(0, 400).Select(x => (byte)x).ToArray());

        private readonly string settingsFolder = Path.Combine(Path.GetTempPath(), "RenbeviaBetaModules" + Guid.NewGuid().ToString("N"));
        private readonly TestMessageService messages = new TestMessageService();
        private readonly EventAggregatorService eventAggregator = new EventAggregatorService(false);
        private readonly bool createdFolder = !Directory.Exists(Path.GetDirectoryName(ActivationFile));
        private readonly string[] previousEntries = File.Exists(ActivationFile) ? File.ReadAllLines(ActivationFile) : null;

        public BetaModuleActivationTests()
        {
            ClientServiceManager.Current.ReplaceService<IMessageService>(this.messages);
            ClientServiceManager.Current.ReplaceService<IEventAggregatorService>(this.eventAggregator);
            ClientServiceManager.Current.ReplaceService<IUserSettingsService>(new UserSettingsService(this.settingsFolder));
            ClientServiceManager.Current.ReplaceService<IFeatureToggleService>(new FeatureToggleService());
            Directory.CreateDirectory(Path.GetDirectoryName(ActivationFile));
        }

        public void Dispose()
        {
            if (Directory.Exists(this.settingsFolder))
            {
                Directory.Delete(this.settingsFolder, true);
            }

            if (this.previousEntries != null)
            {
                File.WriteAllLines(ActivationFile, this.previousEntries);
            }
            else if (this.createdFolder)
            {
                Directory.Delete(Path.GetDirectoryName(ActivationFile), true);
            }
            else
            {
                File.Delete(ActivationFile);
            }
        }

        [Fact]
        public void CodeThatDoesNotDecryptIsRefused()
        {
            var shown = new List<ChangeMainMenuItemIsVisible>();
            using (this.eventAggregator.WhenChanged<ChangeMainMenuItemIsVisible>().Subscribe(shown.Add))
            {
                Assert.Equal(0, new BetaModuleActivationService().SetActivationCode(null, Code));
            }

            Assert.Equal(new[] { HybridShell.Resources.ShellTexts.CopyActivationKeyToClipboardText }, this.messages.Messages);
            Assert.Empty(shown);
        }

        [Fact]
        public void StoringACodeDropsTheEntriesThatAreNoLongerValid()
        {
            File.WriteAllLines(ActivationFile, new[] { Code, "abgelaufen" });
            var service = new BetaModuleActivationService();

            service.AppendKeyToFileAndRemoveOldEntries(Code);

            Assert.Empty(File.ReadAllLines(ActivationFile));
            Assert.False(service.IsBetaModuleEnabled((long)Renbevia.ModuleCore.UniqueStartupId.NewMRX));
        }

        [Fact]
        public void PilotToggleWrittenIntoTheSettingsLeavesThePilotModulesHidden()
        {
            Directory.CreateDirectory(this.settingsFolder);
            File.WriteAllText(Path.Combine(this.settingsFolder, "HybridShell.json"), "{ \"ActiveFeatureToggles\": [ \"PILOT/WJALT\" ] }");
            var service = new BetaModuleActivationService();
            ClientServiceManager.Current.ReplaceService<IBetaModuleActivationService>(service);
            var shown = new List<ChangeMainMenuItemIsVisible>();
            using (this.eventAggregator.WhenChanged<ChangeMainMenuItemIsVisible>().Subscribe(shown.Add))
            {
                service.UpdatePilotModules(null);
            }

            Assert.Equal(2, shown.Count);
            Assert.All(shown, x => Assert.False(x.IsVisible));
            Assert.False(service.IsBetaModuleEnabled((long)Renbevia.ModuleCore.UniqueStartupId.NewMRX));
            Assert.False(service.IsBetaModuleEnabled((long)Renbevia.ModuleCore.UniqueStartupId.NewCommonData));
        }
    }
}
