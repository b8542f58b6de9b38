using System;
using System.IO;
using System.Threading.Tasks;
using HybridShell;
using Renbevia.Core;
using Renbevia.ShellInfrastructure;
using Renbevia.Tests.Legacy;
using Renbevia.Tests.MainWindow;
using Renbevia.Win32;
using Xunit;

namespace Renbevia.Tests.Startup
{
    /// <summary>
    /// UpdateService's decisions at login against stubs/LegacyServer: the client update from the server's
    /// SBCache directory (a folder named by the Winner value CachePath), the annual update rule and the check
    /// of the database server environment.
    /// </summary>
    [Collection(LegacyServerCollection.Name)]
    public sealed class UpdateServiceTests : IDisposable
    {
        private const string CachePathSetting = "CachePath";
        private const string DeactivateClientVersionCheckSetting = "DeactivateClientVersionCheck";
        private const string UpdateBaseAddressSetting = "UpdateBaseAddress";

        private readonly LegacyServerFixture server;
        private readonly TestMessageService messages = new TestMessageService();
        private readonly string cachePath = Path.Combine(Path.GetTempPath(), "RenbeviaSBCache" + Guid.NewGuid().ToString("N"));
        private readonly string previousCachePath;
        private readonly int localVersion;

        public UpdateServiceTests(LegacyServerFixture server)
        {
            this.server = server;
            var services = ClientServiceManager.Current;
            services.ReplaceService<ILoggingService>(new MasterLoggingService());
            services.ReplaceService<IMessageService>(this.messages);
            services.ReplaceService<IEventAggregatorService>(new EventAggregatorService(false));

            Directory.CreateDirectory(Path.Combine(this.cachePath, "Update"));
            this.previousCachePath = RegistryAccess.GetWinnerValue(CachePathSetting);
            RegistryAccess.SetWinnerValue(CachePathSetting, this.cachePath);
            this.localVersion = ClientVersionInfoFactory.GetClientVersionInfoLocal().ClientVersion;
        }

        public void Dispose()
        {
            if (this.previousCachePath == null)
            {
                RegistryAccess.RemoveWinnerValue(CachePathSetting);
            }
            else
            {
                RegistryAccess.SetWinnerValue(CachePathSetting, this.previousCachePath);
            }

            RegistryAccess.RemoveWinnerValue(DeactivateClientVersionCheckSetting);
            RegistryAccess.RemoveWinnerValue(UpdateBaseAddressSetting);
            Directory.Delete(this.cachePath, true);
            if (Directory.Exists(this.PatchFolder))
            {
                Directory.Delete(this.PatchFolder, true);
            }
        }

        [Fact]
        public async Task NewerClientForTheSameDatabaseIsOfferedAndMayBeDeclined()
        {
            var required = ClientVersionInfoFactory.GetClientVersionInfoLocal().RequiredDbVersion;
            this.WriteVersionFile("version.xml", this.localVersion + 1, required);

            var goOn = await new UpdateService().HandleClientUpdate(this.server.Owner);

            Assert.True(goOn);
            Assert.Equal(new[] { HybridShell.Resources.ShellTexts.RunOptionalClientVersionUpdateQuestionText }, this.messages.Messages);
        }

        [Fact]
        public async Task NewerClientForAnotherDatabaseIsRequiredWithoutAskingAndStopsTheLoginWhenTheShareHoldsNoNewerSetup()
        {
            var required = ClientVersionInfoFactory.GetClientVersionInfoLocal().RequiredDbVersion;
            this.WriteVersionFile("version.xml", this.localVersion + 1, required + 1);
            this.WriteVersionFile("ClientUpdateVersion.xml", this.localVersion, required);
            File.WriteAllText(Path.Combine(this.cachePath, "Update", "HybridShell.Setup.msi"), "setup");

            var goOn = await new UpdateService().HandleClientUpdate(this.server.Owner);

            Assert.False(goOn);
            Assert.Empty(this.messages.Messages);
        }

        [Fact]
        public void LastYearsVersionExpiresFromApril()
        {
            var year = DateTime.Today.Year;
            var current = new ClientVersionInfo(year * 100 + 1, year * 100 + 1);
            var lastYears = new ClientVersionInfo((year - 1) * 100 + 1, (year - 1) * 100 + 1);

            Assert.True(UpdateService.AssureAnnualUpdateIsInstalled(this.server.Owner, current));
            Assert.Equal(DateTime.Today.Month < 4, UpdateService.AssureAnnualUpdateIsInstalled(this.server.Owner, lastYears));
            Assert.Equal(DateTime.Today.Month < 4 ? 0 : 1, this.messages.Messages.Count);
        }

        [Fact]
        public async Task ServerPatchOfTheClientsReleaseBringsTheDatabaseToItAndTheEnvironmentCheckPasses()
        {
            // The database is a release behind the client: the patch it had last belongs to the release before.
            var required = ClientVersionInfoFactory.GetClientVersionInfoLocal().RequiredDbVersion;
            Directory.CreateDirectory(this.PatchFolder);
            File.WriteAllText(Path.Combine(this.PatchFolder, "ServerPatch" + (required - 1) + ".txt"), "1");
            RegistryAccess.SetWinnerValue(UpdateBaseAddressSetting, "http://127.0.0.1:" + this.server.WebPort + "/");
            var patchService = new PatchService();
            await patchService.ApplyOnlinePatchAndCheckForDllPatchAsync(this.server.Owner, "1", false);
            Assert.Equal(CacheEnvironmentResult.LaterClientVersion, await new UpdateService().CheckCacheEnvironmentAsync(this.server.Owner, this.server.JId));

            File.WriteAllText(Path.Combine(this.PatchFolder, "ServerPatch" + this.localVersion + ".txt"), "2");
            Assert.True(await patchService.IsNewPatchAvailableAsync(this.server.Owner));
            await patchService.ApplyOnlinePatchAndCheckForDllPatchAsync(this.server.Owner, string.Empty, false);

            Assert.Equal(CacheEnvironmentResult.Passed, await new UpdateService().CheckCacheEnvironmentAsync(this.server.Owner, this.server.JId));
            Assert.Single(this.messages.Messages);
        }

        [Fact]
        public async Task SupportedDatabaseEnginePassesWhenTheClientVersionCheckIsOff()
        {
            RegistryAccess.SetWinnerValue(DeactivateClientVersionCheckSetting, "1");

            var result = await new UpdateService().CheckCacheEnvironmentAsync(this.server.Owner, this.server.JId);

            Assert.Equal(CacheEnvironmentResult.Passed, result);
            Assert.Empty(this.messages.Messages);
        }

        private string PatchFolder => Path.Combine(this.server.DataDirectory, "files", "CurrentRenbeviaUpdate", "Patches");

        private void WriteVersionFile(string name, int clientVersion, int requiredDbVersion)
        {
            File.WriteAllText(
                Path.Combine(this.cachePath, "Update", name),
                $"<ClientVersionInfo><ClientVersion>{clientVersion}</ClientVersion><RequiredDbVersion>{requiredDbVersion}</RequiredDbVersion></ClientVersionInfo>");
        }
    }
}
