using System;
using System.Linq;
using System.ServiceModel;
using HybridShell.MenuStateWebService;
using HybridShell.RenbeviaStartWebService;
using Renbevia.DataTypes;
using Renbevia.LegacyInfrastructure;
using Xunit;

namespace Renbevia.Tests.Legacy
{
    /// <summary>
    /// The legacy server's web services: the start service's connection test as LoginViewModel sends it, and the
    /// menu-state service as MainMenuViewModel and ToolBoxViewModel call it (a prepared client, the *Complex
    /// wrappers and the ids from the login parameters).
    /// </summary>
    [Collection(LegacyServerCollection.Name)]
    public class WebServiceTests
    {
        private readonly LegacyServerFixture server;

        public WebServiceTests(LegacyServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void ConnectionTestAnswerIsReadInTheContractsNamespace()
        {
            var address = new EndpointAddress($"http://127.0.0.1:{this.server.WebPort}/csp/renbevia/SYS.START.RenbeviaStart.cls");
            var client = new RenbeviaStartSoapClient(new BasicHttpBinding { UseDefaultWebProxy = false }, address);

            var answer = client.ChkWebServiceCall("4711");
            client.Abort();

            Assert.Equal(1, answer.ERC);
            Assert.Contains("4711", answer.ERX);
        }

        [Fact]
        public void NewMenuStateIsStoredUnderTheLoginsMenuIdAndComesBack()
        {
            var state = new MainMenuUserState
            {
                IsPinned = false,
                ExpansionTriggers = new ArrayOfObjExpansionTriggerItem
                {
                    new ExpansionTriggerItem { TriggerKey = "ONMOUSEOVER", TriggerActivated = false },
                    new ExpansionTriggerItem { TriggerKey = "ONCLICK", TriggerActivated = true },
                },
            };

            Assert.Null(this.Call(client => { var session = this.Session(); client.PutMenuComplex(ref session, state, out var ex); return ex; }));
            string menuId = this.LoginParameter("MENUID");
            MainMenuUserState loaded = null;
            RenbeviaSession sent = this.Session(), answered = sent;
            Assert.Null(this.Call(client => { loaded = client.GetMenuComplex(ref answered, menuId, out var ex); return ex; }));

            Assert.NotSame(sent, answered);
            Assert.Equal(this.server.JId, answered.JID);
            Assert.Equal(menuId, loaded.PersistentID);
            Assert.False(loaded.IsPinned);
            Assert.True(loaded.ExpansionTriggers.Single(x => x.TriggerKey == "ONCLICK").TriggerActivated);
        }

        [Fact]
        public void ToolBoxStateKeepsItsItemsInOrder()
        {
            var state = new ToolBoxUserState
            {
                ToolBoxPosition = 1L,
                IconSize = 20,
                ItemSortMechanism = 1,
                Items = new ArrayOfObjToolBoxItem
                {
                    new ToolBoxItem { UniqueStartupID = "d59", ListIndex = 0 },
                    new ToolBoxItem { UniqueStartupID = "1a2b", ListIndex = 1 },
                },
            };

            Assert.Null(this.Call(client => { var session = this.Session(); client.PutToolboxComplex(ref session, state, out var ex); return ex; }));
            string toolBoxId = this.LoginParameter("TOOLBOXID");
            ToolBoxUserState loaded = null;
            Assert.Null(this.Call(client => { var session = this.Session(); loaded = client.GetToolboxComplex(ref session, toolBoxId, out var ex); return ex; }));

            Assert.Equal(new[] { "d59", "1a2b" }, loaded.Items.Select(x => x.UniqueStartupID));
            Assert.Equal(1L, loaded.ToolBoxPosition);
            Assert.Equal(20L, loaded.IconSize);
        }

        [Fact]
        public void ArchiveToolBoxIsNotSavedAndCannotBeLoaded()
        {
            string toolBoxIdBefore = this.LoginParameter("TOOLBOXID");
            var archiveState = new ToolBoxUserState { PersistentID = "-1", Items = new ArrayOfObjToolBoxItem() };

            Assert.Null(this.Call(client => { var session = this.Session(); client.PutToolboxComplex(ref session, archiveState, out var ex); return ex; }));
            ToolBoxUserState loaded = null;
            var loadError = this.Call(client => { var session = this.Session(); loaded = client.GetToolboxComplex(ref session, "-1", out var ex); return ex; });

            Assert.Equal(toolBoxIdBefore, this.LoginParameter("TOOLBOXID"));
            Assert.NotNull(loadError);
            Assert.Null(loaded);
        }

        private RenbeviaSession Session()
        {
            return new RenbeviaSession { JID = this.server.JId };
        }

        /// <summary>MENUID or TOOLBOXID as MainMenuViewModel.GetMainMenuId and ToolBoxViewModel.GetToolBoxId read it.</summary>
        private string LoginParameter(string name)
        {
            dynamic parameters = CacheLegacyAccessHelpers.PerformCacheCommonResultCall("SYS.START.RenbeviaStart.GetCacheLoginParameters", this.server.JId);
            return name == "MENUID" ? (string)parameters.MENUID : (string)parameters.TOOLBOXID;
        }

        private Exception Call(Func<ManagerMenuSoapClient, Exception> call)
        {
            var client = ManagerMenuSoapClient.CreatePreparedInstance();
            NetworkHelper.DeactivateDefaultWebProxyIfPossible(client);
            try
            {
                return call(client);
            }
            finally
            {
                client.Abort();
            }
        }
    }
}
