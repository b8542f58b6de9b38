using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using HybridShell;
using Newtonsoft.Json.Linq;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;
using Renbevia.ShellInfrastructure;
using Renbevia.Tests.Legacy;
using Renbevia.Tests.MainWindow;
using Renbevia.Win32;
using Xunit;

namespace Renbevia.Tests.Startup
{
    /// <summary>
    /// LoginViewModel's handling of the login answers of stubs/LegacyServer, the logout of a user's session on
    /// another client, the password change and the server list. The view model works on its own connections to
    /// the server (the Windows SID that LoginUser adds is not available under Mono, so the answers are fetched
    /// with the SIDs of two clients and handed to the view model).
    /// </summary>
    [Collection(LegacyServerCollection.Name)]
    public sealed class LoginTests : IDisposable
    {
        private const string LoginUserRoutine = "SYS.START.RenbeviaStart.LoginUser";
        private const string UserNameRoutine = "SYS.START.RenbeviaStart.GetNameOfLoggedInUser";
        private const string ThisClientSid = "S-1-5-21-3001";
        private const string OtherClientSid = "S-1-5-21-3002";

        private readonly LegacyServerFixture server;
        private readonly TestMessageService messages = new TestMessageService();
        private readonly string settingsFolder = Path.Combine(Path.GetTempPath(), "RenbeviaLogin" + Guid.NewGuid().ToString("N"));
        private readonly List<object> owners = new List<object>();
        private readonly LoginViewModel login;
        private readonly LegacyContext loginContext;

        public LoginTests(LegacyServerFixture server)
        {
            this.server = server;
            var services = ClientServiceManager.Current;
            services.ReplaceService<ILoggingService>(new MasterLoggingService());
            services.ReplaceService<IMessageService>(this.messages);
            services.ReplaceService<IEventAggregatorService>(new EventAggregatorService(false));
            services.ReplaceService<IUserSettingsService>(new UserSettingsService(this.settingsFolder));
            services.ReplaceService<IUserLogService>(new UserLogService());

            this.login = new LoginViewModel(null);
            this.loginContext = this.Connect(this.login);
        }

        public void Dispose()
        {
            // The fixture's connection carries the logouts and the calls of the other tests again.
            this.server.LegacyContext.CacheFactory = this.server.LegacyContext.CacheFactory;
            foreach (var owner in this.owners)
            {
                var jId = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(owner).LegacyContext.JId;
                CacheLegacyAccessHelpers.PerformCacheCommonResultCall("SYS.START.RenbeviaStart.LogoutUser", jId, string.Empty);
            }

            foreach (var owner in this.owners)
            {
                ConnectionManager.DestroyTemporaryConnection(owner);
            }

            if (Directory.Exists(this.settingsFolder))
            {
                Directory.Delete(this.settingsFolder, true);
            }
        }

        [Fact]
        public void WrongPasswordIsAnInvalidLogin()
        {
            var answer = this.LoginAt(this.loginContext, "Benutzer", "falsch", ThisClientSid);

            Assert.False(this.HandleLoginReturnValue(answer));
            var invalidLogin = new ResourceManager("HybridShell.Resources.ExceptionTexts", typeof(LoginViewModel).Assembly).GetString("InvalidLogin");
            Assert.Equal(new[] { invalidLogin }, this.messages.Messages);
        }

        [Fact]
        public void UnknownUserIsShownTheServersTextAndTheNameIsCleared()
        {
            this.login.Username = "Niemand";
            var answer = this.LoginAt(this.loginContext, "Niemand", "egal", ThisClientSid);

            Assert.False(this.HandleLoginReturnValue(answer));
            Assert.Equal(new[] { answer.ErrorText }, this.messages.Messages);
            Assert.Equal(string.Empty, this.login.Username);
        }

        [Fact]
        public void OwnSessionLeftOnThisServerIsTakenOver()
        {
            var other = this.Connect(new object());
            Assert.Equal(0, this.LoginAt(other, "Benutzer", "Benutzer123", ThisClientSid).ErrorCode);

            var answer = this.LoginAt(this.loginContext, "Benutzer", "Benutzer123", ThisClientSid);

            Assert.True(this.HandleLoginReturnValue(answer));
            Assert.Equal(new[] { answer.ErrorText }, this.messages.Messages);
            Assert.Equal("Benutzer", this.UserNameAt(this.loginContext.JId));
        }

        [Fact]
        public void SessionOnAnotherClientStaysWhenTheUserDeclinesItsLogout()
        {
            var other = this.Connect(new object());
            this.LoginAt(other, "Benutzer", "Benutzer123", OtherClientSid);

            var answer = this.LoginAt(this.loginContext, "Benutzer", "Benutzer123", ThisClientSid);

            Assert.False(this.HandleLoginReturnValue(answer));
            Assert.Equal(new[] { answer.ErrorText }, this.messages.Messages);
            Assert.Equal("Benutzer", this.UserNameAt(other.JId));
        }

        [Fact]
        public void ForeignSessionIsLoggedOutAndRecordedInTheUserLog()
        {
            var other = this.Connect(new object());
            this.LoginAt(other, "Benutzer", "Benutzer123", OtherClientSid);
            var answer = this.LoginAt(this.loginContext, "Benutzer", "Benutzer123", ThisClientSid);
            var ownJId = this.loginContext.JId;

            Invoke(this.login, "LogoutForeignUser", answer);

            Assert.Null(this.UserNameAt(other.JId));
            Assert.Equal(ownJId, this.loginContext.JId);
            var entries = ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<JArray>(null, "Entries", "UserLog");
            Assert.Contains("[" + other.JId + "]", (string)entries.Last["Message"]);
        }

        [Fact]
        public void PasswordAboutToExpireOffersTheChangeUnderThePolicyAndAcceptsOnlyTwoEqualValidNewPasswords()
        {
            this.login.AddLocalService<IMessageService>(new TestMessageService { Consents = true });
            this.login.Username = "Benutzer";
            this.login.Password = "Benutzer123";
            var answer = ParseCommonResult("{\"ErrorCode\":0,\"ErrorText\":\"\",\"ReturnCode\":1000100032}");

            Assert.False(this.HandleLoginReturnValue(answer));
            Assert.True(this.login.IsChangingPassword);
            Assert.False(string.IsNullOrEmpty(this.login.PasswordPolicyInfo));

            this.login.NewPassword = "Neu#12345";
            this.login.RepeatedNewPassword = "Neu#12345";
            Assert.False(this.login.CanSaveNewPassword(null));
            this.login.NewPassword = "Neu12345";
            Assert.False(this.login.CanSaveNewPassword(null));
            this.login.RepeatedNewPassword = "Neu12345";
            Assert.True(this.login.CanSaveNewPassword(null));
        }

        [Fact]
        public void PasswordChangeStartedByItsCommandTakesTheEnteredPasswordAsTheOldOne()
        {
            this.login.Username = "Benutzer";
            this.login.Password = "Benutzer123";

            this.login.ChangePasswordCommand.Execute(null);
            this.login.NewPassword = "Neu12345";
            this.login.RepeatedNewPassword = "Neu12345";

            Assert.True(this.login.IsChangingPassword);
            Assert.True(this.login.CanSaveNewPassword(null));
        }

        [Fact]
        public async Task FreshContextKeepsItsJIdOnTheLoginConnectionAndStopsAtTheRefusedInstallCode()
        {
            // The start's temporary connection (the constructor's), then LoginAsync's steps but for the SOAP test and the
            // hot-fix offer of the environment check, which need WPF.
            var installCodeDialog = new InstallCodeDialog();
            this.login.AddLocalService<ISetInstallCodeService>(installCodeDialog);
            this.login.Username = "Administrator";
            this.login.Password = "Admin123";
            var jId = this.loginContext.JId;
            var moduleContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(this.login);
            ConnectionManager.DestroyTemporaryConnection(this.login);
            var connection = new ServerConnection("Testserver", new ServerInfo("127.0.0.1", this.server.Port), false);
            Assert.True(ConnectionManager.CreateTemporaryConnection(this.login, connection, false));
            ConnectionManager.DestroyTemporaryConnection(this.login);
            StartupHelper.WriteConnectionInfoToModuleContext(moduleContext, ConnectionManager.EstablishCacheObjectConnection(connection), "127.0.0.1", this.server.Port, "Testserver");

            Assert.Equal(jId, this.loginContext.JId);
            Assert.Equal(CacheEnvironmentResult.Passed, await new UpdateService().CheckCacheEnvironmentAsync(this.login, this.loginContext.JId));
            Assert.False(await (Task<bool>)Invoke(this.login, "HandleInstallationCodeAsync"));
            Assert.Equal(1, installCodeDialog.Shown);
            Assert.Empty(this.messages.Messages);
            NetworkHelper.DisposeServerConnection(moduleContext);
        }

        [Fact]
        public void ContextConnectedBeforeToAnotherServerTakesTheJIdOfTheNewServerAndLogsInThere()
        {
            // The fixture's server has given out more JIds than the second server, which knows none of the contexts' JIds.
            using (var second = new LegacyServerFixture())
            {
                var atSecond = new ServerConnection("Zweiter Server", new ServerInfo("127.0.0.1", second.Port), false);
                var kept = this.ConnectAtTheFixtureAndDisconnect(new object());
                StartupHelper.WriteConnectionInfoToModuleContext(kept, ConnectionManager.EstablishCacheObjectConnection(atSecond), "127.0.0.1", second.Port, "Zweiter Server");
                Assert.Equal(0, this.LoginAt(kept.LegacyContext, "Benutzer", "Benutzer123", ThisClientSid).ErrorCode);
                NetworkHelper.DisposeServerConnection(kept);

                var owner = new object();
                var temporary = this.ConnectAtTheFixtureAndDisconnect(owner);
                Assert.True(ConnectionManager.CreateTemporaryConnection(owner, atSecond, false));
                Assert.Equal(0, this.LoginAt(temporary.LegacyContext, "Benutzer", "Benutzer123", ThisClientSid).ErrorCode);
                Assert.Equal("Administrator", this.UserNameAt(second.JId));
                ConnectionManager.DestroyTemporaryConnection(owner);
            }
        }

        [Fact]
        public void EditedSecondServerIsKeptForTheNextLogin()
        {
            var previous = RegistryAccess.GetCurrentUserStringValue("ChangedPrimaryServerConnectionString");
            try
            {
                this.login.EditConnections();
                this.login.SelectedConnectionForEdit = this.login.AvailableConnectionsForEdit[1];
                this.login.SelectedConnectionForEdit.Endpoint.Host = "server.example";
                this.login.SelectedConnectionForEdit.Endpoint.Port = 1975;
                this.login.SaveServerChanges();

                var next = new LoginViewModel(null).AvailableConnections[1];
                Assert.Equal("server.example", next.Endpoint.Host);
                Assert.Equal(1975, next.Endpoint.Port);
                Assert.False(this.login.IsInEditMode);
            }
            finally
            {
                RegistryAccess.SetCurrentUserValue("ChangedPrimaryServerConnectionString", previous ?? string.Empty);
            }
        }

        private static object Invoke(object target, string method, params object[] arguments)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, arguments);
            }
            catch (TargetInvocationException exception)
            {
                throw exception.InnerException;
            }
        }

        private static CacheContainerBase ParseCommonResult(string result)
        {
            return (CacheContainerBase)typeof(CacheContainerBase).GetMethod("Parse", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { LoginUserRoutine, result });
        }

        private bool HandleLoginReturnValue(CacheContainerBase answer)
        {
            return (bool)Invoke(this.login, "HandleLoginReturnValue", answer, false);
        }

        private LegacyContext Connect(object owner)
        {
            var context = new LegacyContext();
            ClientServiceManager.Current.GetService<IModuleService>().RegisterViewModel(owner, new ModuleContext("LoginTests", context));
            Assert.True(ConnectionManager.CreateTemporaryConnection(owner, new ServerConnection("Testserver", new ServerInfo("127.0.0.1", this.server.Port), false), false));
            this.owners.Add(owner);
            return context;
        }

        private IModuleContext ConnectAtTheFixtureAndDisconnect(object owner)
        {
            var moduleContext = new ModuleContext("LoginTests", new LegacyContext());
            ClientServiceManager.Current.GetService<IModuleService>().RegisterViewModel(owner, moduleContext);
            Assert.True(ConnectionManager.CreateTemporaryConnection(owner, new ServerConnection("Testserver", new ServerInfo("127.0.0.1", this.server.Port), false), false));
            ConnectionManager.DestroyTemporaryConnection(owner);
            return moduleContext;
        }

        private CacheContainerBase LoginAt(ILegacyContext context, string user, string password, string sid)
        {
            return CacheLegacyAccessHelpers.PerformCacheCommonResultCall(LoginUserRoutine, context.JId, user, password, string.Empty, sid);
        }

        private string UserNameAt(string jId)
        {
            var result = CacheLegacyAccessHelpers.PerformCacheCommonResultCall(UserNameRoutine, jId);
            return result.ErrorCode == 0 ? (string)((dynamic)result).USERNAME : null;
        }

        /// <summary>The install-code dialog, closed without a code.</summary>
        private sealed class InstallCodeDialog : ISetInstallCodeService
        {
            public int Shown { get; private set; }

            public bool SetInstallCode(object viewModel)
            {
                this.Shown++;
                return false;
            }
        }
    }
}
