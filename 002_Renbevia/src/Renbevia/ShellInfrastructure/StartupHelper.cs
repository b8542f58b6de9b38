using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using CacheObjectSubstitute;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;
using Renbevia.Win32;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Start of a process of the program: language, the service pool with the module context of the
    /// application, the server's SBCache path, the user's type and the connection data of the login.
    /// The main window and document services are registered by the parts declared here and written
    /// beside this file (StartupHelper.MainWindow.cs, StartupHelper.Dms.cs).
    /// </summary>
    public static partial class StartupHelper
    {
        private const string UiCulture = "de-DE";

        /// <summary>Winner value with the SBCache path of the server when it is not the share \\host\SBCache.</summary>
        private const string CachePathSetting = "CachePath";

        private const string CacheShareName = "SBCache";

        private const string GetJIdRoutine = "SYS.START.RenbeviaStart.GetJId";

        private const string GetNameOfLoggedInUserRoutine = "SYS.START.RenbeviaStart.GetNameOfLoggedInUser";

        private const string ProgramCheckRoutine = "SYS.START.RenbeviaStart.PrgChk";

        /// <summary>Programs of the licence that make the user a workflow user (restricted shell) or a server (ASP) user.</summary>
        private const string WorkflowProgram = "DMSWORKFLOW";

        private const string ServerProgram = "ASP";

        private static bool isLanguageSet;

        static partial void RegisterMainWindowServices();

        static partial void RegisterDocumentServices();

        /// <summary>
        /// Sets German as the language of this thread, of the threads started later and of the WPF elements.
        /// </summary>
        public static void SetUILanguageForThread()
        {
            var culture = CultureInfo.GetCultureInfo(UiCulture);
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            if (!isLanguageSet)
            {
                isLanguageSet = true;
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));
            }
        }

        /// <summary>
        /// Creates and registers the services of the process that are not registered yet, and the
        /// module context of the application.
        /// </summary>
        /// <param name="isMainProcess">True in the shell; other processes of the program take over its logging options.</param>
        public static void PrepareEnvironment(bool isMainProcess)
        {
            var services = ClientServiceManager.Current;
            if (!services.HasService<ILoggingService>())
            {
                services.AddService<ILoggingService>(new MasterLoggingService());
            }

            if (!services.HasService<IEventAggregatorService>())
            {
                services.AddService<IEventAggregatorService>(Helpers.IsGrpcServerEnabled() ? new EventAggregatorGrpcService(true) : new EventAggregatorService(true));
            }

            if (!services.HasService<IModuleService>())
            {
                services.AddService<IModuleService>(new ModuleService());
            }

            if (!services.HasService<IMessageService>())
            {
                services.AddService<IMessageService>(new MessageBoxService());
            }

            if (!services.HasService<ILoggingOptionsService>())
            {
                services.AddService<ILoggingOptionsService>(new LoggingOptionsService());
                services.GetService<ILoggingOptionsService>().Connect(isMainProcess);
            }

            if (!services.HasService<IUserSettingsService>())
            {
                services.AddService<IUserSettingsService>(new UserSettingsService());
            }

            if (!services.HasService<IPatchService>())
            {
                services.AddService<IPatchService>(new PatchService());
            }

            if (!services.HasService<IDownloadFileService>())
            {
                services.AddService<IDownloadFileService>(new DownloadFileService());
            }

            if (!services.HasService<IServerCallbackService>())
            {
                services.AddService<IServerCallbackService>(new ServerCallbackService());
            }

            if (!services.HasService<IPreloadWpfControlsService>())
            {
                services.AddService<IPreloadWpfControlsService>(new PreloadWpfControlsService());
            }

            if (!services.HasService<IOutOfProcessUserLoginStatePropagatorService>())
            {
                services.AddService<IOutOfProcessUserLoginStatePropagatorService>(new OutOfProcessUserLoginStatePropagatorService());
            }

            RegisterMainWindowServices();
            RegisterDocumentServices();

            var application = Application.Current;
            var moduleService = services.GetService<IModuleService>();
            if (application != null && !moduleService.TryGetModuleContext(application, out _))
            {
                var legacyContext = new LegacyContext { RenbeviaApplicationPath = AppDomain.CurrentDomain.BaseDirectory };
                moduleService.RegisterViewModel(application, new ModuleContext(AppDomain.CurrentDomain.FriendlyName, legacyContext));
            }

            // A host process of the office helper names its server in the application's context; it is
            // connected here, as the shell's login connects the shell (a port below 5535 is served at that port + 60000).
            var hostContext = isMainProcess || application == null ? null : moduleService.GetModuleContext(application);
            var hostLegacyContext = hostContext?.LegacyContext;
            if (hostLegacyContext != null && hostLegacyContext.CacheFactory == null && !string.IsNullOrWhiteSpace(hostLegacyContext.CacheHost) && hostLegacyContext.CacheLegacyPort != 0)
            {
                var factory = new Factory();
                if (factory.Connect(string.Format(CultureInfo.InvariantCulture, LegacyInfrastructure.Resources.Constants.CacheLegacyConnectionString, hostLegacyContext.CacheHost, hostLegacyContext.CacheLegacyPort < 5535 ? hostLegacyContext.CacheLegacyPort + 60000 : hostLegacyContext.CacheLegacyPort)))
                {
                    WriteConnectionInfoToModuleContext(hostContext, factory, hostLegacyContext.CacheHost, hostLegacyContext.CacheLegacyPort, hostLegacyContext.CacheHost);
                }
            }
        }

        /// <summary>
        /// The SBCache directory of the server the view model's context is connected to: the Winner value
        /// CachePath, else the share SBCache of the host. Null when the context names no server.
        /// </summary>
        public static string DetermineCachePath(object callingViewModel)
        {
            var legacyContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(callingViewModel).LegacyContext;
            if (string.IsNullOrWhiteSpace(legacyContext.CacheHost) || legacyContext.CacheLegacyPort == 0)
            {
                return null;
            }

            string configuredPath;
            try
            {
                configuredPath = RegistryAccess.GetWinnerValue(CachePathSetting);
            }
            catch (RegistryAccessFailedException)
            {
                configuredPath = null;
            }

            return string.IsNullOrWhiteSpace(configuredPath)
                ? @"\\" + legacyContext.CacheHost.Trim() + @"\" + CacheShareName
                : configuredPath.Trim();
        }

        /// <summary>
        /// The kind of user logged in, from the programs of the licence: a workflow user gets the
        /// document hub only, a server (ASP) user works on the server.
        /// </summary>
        public static UserType GetUserType(object callingViewModel)
        {
            var jId = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(callingViewModel).LegacyContext.JId;
            if (IsProgramLicensed(jId, WorkflowProgram))
            {
                return UserType.Workflow;
            }

            return IsProgramLicensed(jId, ServerProgram) ? UserType.Server : UserType.Client;
        }

        /// <summary>
        /// The name of the user logged in at the server; null when the server names none.
        /// </summary>
        public static string GetNameOfLoggedInUser(object callingViewModel)
        {
            var jId = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(callingViewModel).LegacyContext.JId;
            var result = CacheLegacyAccessHelpers.PerformCacheCommonResultCall(GetNameOfLoggedInUserRoutine, jId);
            if (result.ErrorCode != 0)
            {
                return null;
            }

            return ((dynamic)result).USERNAME;
        }

        /// <summary>
        /// Takes the connection into the module context: from now on the server calls go to this server
        /// under the context's JId, or the JId the server gave this connection when the context holds none or was
        /// last connected to another server (host or port differ).
        /// </summary>
        public static void WriteConnectionInfoToModuleContext(IModuleContext moduleContext, Factory cacheFactory, string host, ushort port, string connectionName)
        {
            var legacyContext = moduleContext.LegacyContext;
            legacyContext.CacheFactory = cacheFactory;
            var sameServer = string.Equals(legacyContext.CacheHost, host, StringComparison.OrdinalIgnoreCase) && legacyContext.CacheLegacyPort == port;
            legacyContext.JId = (sameServer ? legacyContext.JId : null) ?? CacheLegacyAccessHelpers.PerformCacheCall(GetJIdRoutine);
            legacyContext.CacheHost = host;
            legacyContext.CacheLegacyPort = port;
            legacyContext.CacheWebServicePort = NetworkHelper.GetCacheWebServicePort(cacheFactory);
            legacyContext.ConnectionName = connectionName;
        }

        private static bool IsProgramLicensed(string jId, string program)
        {
            var result = CacheLegacyAccessHelpers.PerformCacheCall(ProgramCheckRoutine, jId, program, string.Empty);
            return CacheLegacyAccessHelpers.GetPiece(result, '\u0016', 0).Trim() == "0";
        }
    }
}
