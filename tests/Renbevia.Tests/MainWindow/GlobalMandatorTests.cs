using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using HybridShell;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;
using Renbevia.ModuleBase.Controls;
using Renbevia.ShellInfrastructure;
using Renbevia.Tests.Legacy;
using Xunit;

namespace Renbevia.Tests.MainWindow
{
    /// <summary>
    /// The change and close of the global mandator (client) by GlobalMandatorService and the header's voucher sum
    /// (GlobalMandatorViewModel) against stubs/LegacyServer, with the program's chooser and supervisor services.
    /// </summary>
    [Collection(LegacyServerCollection.Name)]
    public sealed class GlobalMandatorTests : IDisposable
    {
        private const char Delimiter = '\u0016';

        private readonly LegacyServerFixture server;
        private readonly long previousMandator;
        private readonly string settingsFolder = Path.Combine(Path.GetTempPath(), "RenbeviaGlobalMandator" + Guid.NewGuid().ToString("N"));
        private readonly TestMessageService messages = new TestMessageService();
        private readonly EventAggregatorService eventAggregator = new EventAggregatorService(false);

        public GlobalMandatorTests(LegacyServerFixture server)
        {
            this.server = server;
            this.previousMandator = server.LegacyContext.MandatorNumber;
            var services = ClientServiceManager.Current;
            services.ReplaceService<ILoggingService>(new MasterLoggingService());
            services.ReplaceService<IMessageService>(this.messages);
            services.ReplaceService<IEventAggregatorService>(this.eventAggregator);
            services.ReplaceService<IUserSettingsService>(new UserSettingsService(this.settingsFolder));
            services.ReplaceService<IMandatorChooserService>(new MandatorChooserService());
            services.ReplaceService<IModuleLifecycleSupervisorService>(new ModuleLifecycleSupervisorService());
        }

        public void Dispose()
        {
            CacheLegacyAccessHelpers.PerformCacheCommonResultCall("SYS.START.RenbeviaStart.SetGlobalMandator", this.server.JId, 10001);
            this.server.LegacyContext.MandatorNumber = this.previousMandator;
            if (Directory.Exists(this.settingsFolder))
            {
                Directory.Delete(this.settingsFolder, true);
            }
        }

        [Fact]
        public void ChangeSetsTheClientAtTheServerAndInTheContextPublishesItAndAddsItToTheRecentClients()
        {
            var published = new List<long>();
            using (this.eventAggregator.WhenChanged<GlobalMandatorChanged>().Subscribe(x => published.Add(x.Mandator)))
            {
                var service = new GlobalMandatorService(this.server.Owner);

                Assert.True(service.ChangeGlobalMandatorWithoutInteraction(this.server.Owner, 10002));
            }

            var context = this.server.LegacyContext;
            Assert.Equal(10002, context.MandatorNumber);
            Assert.Equal("Beispiel & Söhne OHG", context.MandatorDescription);
            Assert.Equal(new[] { "Beispielweg 12", "80331", "München" }, new[] { context.MandatorStreet, context.MandatorPostalCode, context.MandatorCity });
            Assert.Equal(7, context.BusinessYearStartMonth);
            Assert.Equal(new long[] { 10002 }, published);
            Assert.Equal("10002", GlobalClientAtTheServer(this.server.JId));
            var recent = new MandatorQuickSelectProvider().GetRecentItems(this.server.Owner, "Mandator");
            Assert.Equal(new KeyValuePair<string, string>("10002", "Beispiel & Söhne OHG"), recent.First());
        }

        [Fact]
        public void OfficeHelpersClientFillsItsContextWithoutLoginAndLeavesTheGlobalClient()
        {
            // ShowProperties of the office helper, on a connection of its own that has no login.
            string globalClient = GlobalClientAtTheServer(this.server.JId);
            var helperOwner = new object();
            var context = new LegacyContext();
            ClientServiceManager.Current.GetService<IModuleService>().RegisterViewModel(helperOwner, new ModuleContext("OfficeHelper", context));
            Assert.True(ConnectionManager.CreateTemporaryConnection(helperOwner, new ServerConnection("Testserver", new ServerInfo("127.0.0.1", this.server.Port), false), false));
            try
            {
                var uid = new LegacyHelperService().CreateUniqueIdForLegacyKey(10002, LegacyKeyKind.Mandator);
                new MandatorChooserService().UpdateModuleContext(helperOwner, uid);
            }
            finally
            {
                ConnectionManager.DestroyTemporaryConnection(helperOwner);
                this.server.LegacyContext.CacheFactory = this.server.LegacyContext.CacheFactory;
            }

            Assert.Equal("Beispiel & Söhne OHG", context.MandatorDescription);
            Assert.Equal(7, context.BusinessYearStartMonth);
            Assert.Equal(globalClient, GlobalClientAtTheServer(this.server.JId));
        }

        [Fact]
        public void UnknownClientIsRefusedAndThePreviousOneKept()
        {
            this.server.LegacyContext.MandatorNumber = 10001;
            var service = new GlobalMandatorService(this.server.Owner);

            Assert.False(service.ChangeGlobalMandatorWithoutInteraction(this.server.Owner, 99998));

            Assert.Equal(10001, this.server.LegacyContext.MandatorNumber);
            Assert.Contains(this.messages.Messages, x => x.Contains("99998"));
        }

        [Fact]
        public void CloseRequestClosesTheClient()
        {
            var context = this.server.LegacyContext;
            context.MandatorNumber = 10001;
            context.MandatorDescription = "Mustermann GmbH";
            new GlobalMandatorService(this.server.Owner);

            this.eventAggregator.Publish(new RequestCloseGlobalMandator());

            Assert.Equal(0, context.MandatorNumber);
            Assert.Null(context.MandatorDescription);
            Assert.Equal(string.Empty, context.BaseCurrencyCode);
        }

        [Theory]
        [InlineData(10001L, "928,00 EUR S")]
        [InlineData(10002L, "")]
        public async Task HeaderShowsTheOpenVouchersTowardTheAccountingOffice(long mandator, string expectedSum)
        {
            this.server.LegacyContext.MandatorNumber = mandator;
            var header = new GlobalMandatorViewModel(this.server.Owner);

            await header.UpdateGlobalMandator();

            Assert.Equal(mandator, header.GlobalMandatorNumber);
            string expected = expectedSum.Length == 0 ? string.Empty : HybridShell.Resources.ShellTexts.VoucherTowardsAccountantOfficeText + " " + expectedSum;
            Assert.Equal(expected, header.GlobalMandatorSumOfVoucherTowardsAccountantOffice);
        }

        private static string GlobalClientAtTheServer(string jId)
        {
            string info = CacheLegacyAccessHelpers.PerformCacheCall("SYS.START.RenbeviaStart.GetCurrentGlobalMandatorInfo", jId);
            return CacheLegacyAccessHelpers.GetPiece(info, Delimiter, 2);
        }
    }
}
