/*
 * Runs the WPF application that hosts the shell. At startup it either forwards command-line
 * requests to an already running instance and exits, or becomes the shell itself. As the shell it
 * runs, in order: a session check, an optional emergency patch, environment and service setup,
 * login, cache-path setup and module autostarts. A hidden main window and its view model are
 * created before login and shown only once login succeeds, and most steps share the preloadedView
 * and hybridShellMainViewModel fields. Jump-list and app-link requests from other processes run at
 * once when the view model is live and are otherwise parked in properties that the autostart
 * handler consumes. RelogAsync repeats the second half of startup after a logout, and CleanUp and
 * OnExit reset registry values and connections before the process is killed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Contexts;
using System.Security;
using System.Security.Policy;
using System.ServiceModel.Configuration;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using HybridShell.Resources;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using Newtonsoft.Json;
using Renbevia.Core;
using Renbevia.Dms.Core;
using Renbevia.LegacyInfrastructure;
using Renbevia.ModuleCore;
using Renbevia.Connection;
using Renbevia.ShellInfrastructure;
using Renbevia.ShellInfrastructure.Resources;
using Renbevia.Win32;
using Renbevia.ModuleBase;
using Renbevia.Module.TaxComfort;

namespace HybridShell
{
    /// <summary>
    /// Owns startup, relog and shutdown of the shell; Start creates the single instance, which
    /// lives until OnExit kills the process.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Set from the user type in ShowPreloadedShell and read in HandleRenbeviaAutostarts, so
        /// ShowPreloadedShell must run first; when true, the Dms hub window replaces the preloaded
        /// shell as main window.
        /// </summary>
        private bool isDmsWorkFlowLicense;
        /// <summary>
        /// Hidden shell window created by PreloadComponents; ShowPreloadedShell shows it, its
        /// native handle is written to the registry, and RelogAsync uses its dispatcher.
        /// </summary>
        private Window preloadedView;
        /// <summary>
        /// View model passed to almost every service call as the calling context; its IsLive flag
        /// decides whether incoming jump-list and app-link events run immediately or are parked.
        /// CleanUp sets it to null.
        /// </summary>
        private HybridShellMainViewModel hybridShellMainViewModel;
        /// <summary>
        /// True only in a second process that forwarded its arguments; it keeps CleanUp from
        /// clearing the running flag that belongs to the first instance.
        /// </summary>
        private bool isActivatingAnotherInstance;
        /// <summary>
        /// Raised only around FinishShellStartupAsync during RelogAsync, so that
        /// HandleServerLoginAsync picks LoginPreventingSso unless a developer host and port are
        /// given.
        /// </summary>
        private bool preventSso;
        /// <summary>
        /// Created once in PrepareEnvironment; the null checks there keep a relog from subscribing
        /// a second time.
        /// </summary>
        private IDisposable jumpListChangedSubscriber;
        private IDisposable appLinkChangedSubscriber;

        /// <summary>
        /// Filled by ParseDeveloperCommandLineSettings; null when the matching argument is absent.
        /// Together with the category index it is passed to the developer module launch at the end
        /// of HandleRenbeviaAutostarts.
        /// </summary>
        public string DeveloperModuleToExecute { set; get; }
        public string DeveloperCategoryIndex { get; set; }
        public string DeveloperMandatorToOpen { set; get; }
        /// <summary>
        /// Username, password, host and legacy port together select the login path in
        /// HandleServerLoginAsync; the password is also masked out of the logged command line.
        /// </summary>
        public string DeveloperUsername { set; get; }
        public string DeveloperPassword { set; get; }
        public string DeveloperHost { set; get; }
        public string DeveloperLegacyPort { set; get; }
        /// <summary>
        /// Comma-separated logger option text split into an array; it is passed to the logging
        /// options service only when at least one entry exists.
        /// </summary>
        public string[] DeveloperLoggerOptions { set; get; }
        /// <summary>
        /// Mandator id text from the jump list, parsed with long.TryParse in
        /// HandleRenbeviaAutostarts and reset to an empty string once applied. The jump-list
        /// subscriber also stores it here while the shell is not yet live.
        /// </summary>
        public string JumpListChangeGlobalMandator { get; set; }
        /// <summary>
        /// Startup id text, later parsed as long, narrowed to int and cast to UniqueStartupId, so
        /// "12" becomes the enum value 12.
        /// </summary>
        public string JumpListOpenModule { get; set; }
        public object JumpListOpenModuleParameter { get; set; }
        /// <summary>
        /// Base64 text that decodes to JSON ModuleStartupParameters; it comes from the command line
        /// with its surrounding slashes trimmed, or from an AppLinkInvoked event that arrives
        /// before the shell is live.
        /// </summary>
        public string AppLinkCommand { set; get; }
        /// <summary>
        /// Lower-cased AutoUpdate argument; any non-empty value makes this an update-only run that
        /// shuts down afterwards, and "q" also silences message boxes.
        /// </summary>
        private string AutoUpdate { get; set; }

        public App()
        {
            // Explicit shutdown keeps the application alive while only the splash screen or the
            // hidden preloaded window exists; ShowPreloadedShell or the workflow branch later
            // switch to a window-based mode.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // Registered in the constructor so that exceptions during OnStartup are already
            // reported, including those resurfacing from its async void continuations.
            DispatcherUnhandledException += Application_DispatcherUnhandledException;
        }

        /// <summary>
        ///     Called by Main()
        /// </summary>
        public static void Start()
        {
            // Language and theme are set before the App and its resource dictionaries are created.
            StartupHelper.SetUILanguageForThread();
            ThemeLocker.LockThemeToAero();

            // Merges the style dictionaries, one of them from the Dms module assembly, before Run,
            // so windows created during startup can resolve them.
            var app = new App
            {
                Resources = { MergedDictionaries =
                    { Application.LoadComponent(new Uri("HybridShell;component/ControlStyles.xaml", UriKind.Relative)) as ResourceDictionary,
                      Application.LoadComponent(new Uri("HybridShell;component/Resources/DragAndDropOverlays.xaml", UriKind.Relative)) as ResourceDictionary,
                      Application.LoadComponent(new Uri("HybridShell;component/Resources/CommonConverts.xaml", UriKind.Relative)) as ResourceDictionary,
                      Application.LoadComponent(new Uri("Renbevia.Module.Dms;component/Avalon/Metro.xaml", UriKind.Relative)) as ResourceDictionary} }
            };

            AddMainMenuSizeToResources(app);

            // Run blocks until Shutdown; OnStartup executes inside it.
            app.Run();
        }

        /// <summary>
        /// Publishes the main menu scale as the MainMenuSize resource. The registry text is parsed
        /// with the invariant culture, so "1.25" gives 1.25, while "1,25" or a missing value fails
        /// and falls back to 1.0.
        /// </summary>
        private static void AddMainMenuSizeToResources(App app)
        {
            double mainMenuSize;
            var resultMenuSize = double.TryParse(
                RegistryAccess.GetWinnerValue(ShellRegistrySettings.MainMenuSizeSetting),
                NumberStyles.Float, CultureInfo.InvariantCulture, out mainMenuSize);
            if (!resultMenuSize) mainMenuSize = 1.0;
            app.Resources.Add("MainMenuSize", mainMenuSize);
        }

        /// <summary>
        /// Each early exit calls Shutdown first. Only ShellException is caught here; any other
        /// exception leaving this async void method is raised on the dispatcher and reaches
        /// Application_DispatcherUnhandledException.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                // Arguments are parsed before the instance check because a second process has to
                // forward them.
                ParseDeveloperCommandLineSettings();                

                // Second process: it only forwards its jump-list and app-link requests, activates
                // the first instance and exits.
                if (ExistingInstanceHandling.IsAnotherInstanceRunning())
                {
                    // Handle other command line arguments
                    if (!string.IsNullOrEmpty(JumpListOpenModule) || !string.IsNullOrEmpty(JumpListChangeGlobalMandator) || !string.IsNullOrEmpty(AppLinkCommand))
                    {
                        // The forwarding process builds a minimal service set of its own, just
                        // enough to publish across processes. EventAggregatorGrpcService is used
                        // when Helpers.IsGrpcServerEnabled is true, otherwise
                        // EventAggregatorService.
                        ApplicationHelper.ResolveAssembliesInRenbeviaInstallationPath();
                        ClientServiceManager.Current.AddService<ILoggingService>(new MasterLoggingService());

                        if (Helpers.IsGrpcServerEnabled())
                        {
                            ClientServiceManager.Current.AddService<IEventAggregatorService>(new EventAggregatorGrpcService());
                        }
                        else
                        {
                            ClientServiceManager.Current.AddService<IEventAggregatorService>(new EventAggregatorService(false));
                        }

                        ClientServiceManager.Current.AddService<IModuleService>(new ModuleService());
                        ClientServiceManager.Current.AddService<IMessageService>(new MessageBoxService());
                        ClientServiceManager.Current.AddService<ILoggingOptionsService>(new LoggingOptionsService());
                        ClientServiceManager.Current.GetService<ILoggingOptionsService>().Connect(false);


                        // The requests are published process-independently, one after another, and
                        // the first instance receives them through the subscribers set up in
                        // PrepareEnvironment.
                        var eventAggregatorService = ClientServiceManager.Current.GetService<IEventAggregatorService>();
                        if (!string.IsNullOrEmpty(JumpListChangeGlobalMandator))
                        {
                            await eventAggregatorService.PublishProcessIndependent(
                                new JumpListCommandInvoked { Command = ShellInfrastructureConstants.JumpListChangeGlobalMandatorArg, Argument = JumpListChangeGlobalMandator });
                        }
                        if (!string.IsNullOrEmpty(JumpListOpenModule))
                        {
                            await eventAggregatorService.PublishProcessIndependent(
                                new JumpListCommandInvoked { Command = ShellInfrastructureConstants.JumpListOpenModuleArg, Argument = JumpListOpenModule });
                        }
                        if (!string.IsNullOrEmpty(AppLinkCommand))
                        {
                            await eventAggregatorService.PublishProcessIndependent(new AppLinkInvoked(AppLinkCommand));
                        }
                    }
                    // isActivatingAnotherInstance is set before Shutdown so that CleanUp, run from
                    // OnExit, leaves the first instance's running flag in place.
                    ExistingInstanceHandling.ActivateRunningInstance();
                    isActivatingAnotherInstance = true;
                    Shutdown();
                    return;
                }

                // From here on this process is the shell.
                SplashScreen.Current.Show();

                // Written before any check can fail; CleanUp clears it again unless another
                // instance is being activated.
                SetHybridShellRunningFlagForWinner();

                // Startup is refused while a process named SBVCHECK runs in the same session.
                if (!CheckEnvironment(false))
                {
                    Shutdown();
                    return;
                }

                // Runs before PrepareEnvironment and uses only the cache path stored by an earlier
                // start; every failure is absorbed inside.
                await ApplyEmergencyPatchIfNeeded().ConfigureAwait(true);

                PrepareEnvironment();
                
                // Update-only run: it connects through a temporary connection, applies the client
                // update and GUI hot fixes, and always destroys the connection. It then shuts down
                // whether or not the connection or the update succeeded, because update errors are
                // discarded.
                if (!string.IsNullOrEmpty(AutoUpdate))
                {
                    // With "q" the message service is replaced by a silent one, so the update
                    // shows no dialogs.
                    if (AutoUpdate.Equals("q"))
                    {
                        ClientServiceManager.Current.ReplaceService<IMessageService>(new SilentMessageBoxService());
                    }
                    var preferredConnection = ConnectionManager.GetPreviousConnectionIfInList(ConnectionManager.GetConnectionList());
                    if (ConnectionManager.CreateTemporaryConnection(this, preferredConnection))
                    {
                        try
                        {
                            var updateService = ClientServiceManager.Current.GetService<IUpdateService>();
                            var patchService = ClientServiceManager.Current.GetService<IPatchService>();

                            await updateService.HandleClientUpdate(this).ConfigureAwait(true);
                            updateService.HandleAvailableGuiHotFixes(this, patchService.GetInstalledHotFixes(this));
                        }
                        catch (Exception)
                        {

                        }
                        finally
                        {
                            ConnectionManager.DestroyTemporaryConnection(this);
                        }
                    }
                    Shutdown();
                    return;
                }

                // Creates the hidden shell; returns false when the new view model has already
                // exited.
                if (!PreloadComponents())
                {
                    Shutdown();
                    return;
                }

                // Login and the rest of startup, shared with RelogAsync.
                await FinishShellStartupAsync(); 
            }
            catch (ShellException shellException)
            {
                // The messages of all inner exceptions are shown over the splash screen, then the
                // application ends.
                MessageBox.Show(SplashScreen.Current, shellException.GetExceptionMessageIncludingInnerExceptions(), Renbevia.ShellInfrastructure.Resources.ShellTexts.StartupErrorMessageTitle,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
            }
        }

        /// <summary>
        /// Marks the shell as running in the Winner registry values; a registry failure becomes a
        /// ShellException, which OnStartup reports before shutting down.
        /// </summary>
        private void SetHybridShellRunningFlagForWinner()
        {
            try
            {
                RegistryAccess.SetWinnerValue(ShellRegistrySettings.HybridShellRunningFlagSetting, "1");
            }
            catch (RegistryAccessFailedException registryAccessFailedException)
            {
                throw new ShellException(registryAccessFailedException.Message, registryAccessFailedException);
            }
        }

        /// <summary>
        /// Reads the supported arguments only when more than the executable path is present; each
        /// value stays null when its argument is missing. A NotSupportedException from reading the
        /// command line is ignored and leaves every value null.
        /// </summary>
        private void ParseDeveloperCommandLineSettings()
        {
            try
            {
                // 1st enty is exe path
                if (Environment.GetCommandLineArgs().Length > 1)
                {
                    JumpListChangeGlobalMandator = GetCommandLineDeveloperArg(ShellInfrastructureConstants.JumpListChangeGlobalMandatorArg);
                    JumpListOpenModule = GetCommandLineDeveloperArg(ShellInfrastructureConstants.JumpListOpenModuleArg);
                    AppLinkCommand = GetCommandLineDeveloperArg("simbaclient");
                    if (AppLinkCommand != null)
                    {
                        // Leading and trailing slashes are trimmed, so a value such as "abc/"
                        // becomes "abc" before it is Base64-decoded later.
                        AppLinkCommand = AppLinkCommand.Trim('/');
                    }
                    DeveloperModuleToExecute = GetCommandLineDeveloperArg(ShellConstants.DeveloperModuleToExecuteArg);
                    DeveloperCategoryIndex = GetCommandLineDeveloperArg(ShellConstants.DeveloperCategoryIndexArg);
                    DeveloperMandatorToOpen = GetCommandLineDeveloperArg(ShellConstants.DeveloperMandatorToOpenArg);
                    DeveloperUsername = GetCommandLineDeveloperArg(ShellConstants.DeveloperUsernameArg);
                    DeveloperPassword = GetCommandLineDeveloperArg(ShellConstants.DeveloperPasswordArg);
                    DeveloperHost = GetCommandLineDeveloperArg(ShellConstants.DeveloperHostArg);
                    DeveloperLegacyPort = GetCommandLineDeveloperArg(ShellConstants.DeveloperLegacyPortArg);
                    DeveloperLoggerOptions = GetCommandLineDeveloperArg(ShellConstants.DeveloperLoggerOptions)?.Split(',');
                    // Lower-cased so that the later ordinal comparison with "q" accepts "Q" too.
                    AutoUpdate = GetCommandLineDeveloperArg("AutoUpdate")?.ToLower();
                }
            }
            catch (NotSupportedException)
            {

            }
        }

        /// <summary>
        /// Builds the prefix from the shared pattern and the parameter name, then returns the rest
        /// of the first argument that starts with it, ignoring case. With prefix P, an argument
        /// consisting of P followed by 42 yields "42"; only the first match counts, and null is
        /// returned when none matches.
        /// </summary>
        private string GetCommandLineDeveloperArg(string parameterName)
        {
            var args = Environment.GetCommandLineArgs();
            var commandLineDevArgPrefix = string.Format(Renbevia.ModuleBase.Resources.Constants.DeveloperCommandLineArgPattern, parameterName);
            return args.FirstOrDefault(thisArg => thisArg.StartsWith(commandLineDevArgPrefix, StringComparison.InvariantCultureIgnoreCase))?.Substring(commandLineDevArgPrefix.Length);
        }

        private bool CheckEnvironment(bool silent)
        {
            // A running SBVCHECK process in this session returns false, which makes OnStartup shut
            // down.
            if (IsSbvCheckRunning())
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Compares the session id of each process named SBVCHECK with this process's own, so a
        /// copy in another session does not block startup. Failures to read the session or the
        /// process list become ShellException.
        /// </summary>
        private bool IsSbvCheckRunning()
        {
            try
            {
                // Current Process
                var currentProcess = Process.GetCurrentProcess();
                int currentSessionId;

                // Handling for the unlikely case that the session of the current process can't be determined.
                try
                {
                    currentSessionId = currentProcess.SessionId;
                }
                catch (NullReferenceException e)
                {
                    throw new ShellException(ExceptionTexts.CouldNotGetCurrentSessionId, e);
                }

                // Get all SbvCheck processes running on the local computer.
                var localAll = Process.GetProcessesByName("SBVCHECK");

                // Only looking for SbvCheck in current session
                return localAll.Where(process => process.SessionId == currentSessionId).FirstOrDefault() != null;
            }
            catch (InvalidOperationException exception)
            {
                throw new ShellException(ExceptionTexts.CouldNotDetermineIfSbvCheckRunning, exception);
            }
        }

        private bool PreloadComponents()
        {
            // The view model is created before the view is bound to it; when the view model
            // reports HasExited, false is returned and the caller shuts down.
            var hybridShellMainView = new HybridShellMainView();

            hybridShellMainViewModel = new HybridShellMainViewModel(Current);

            if (!hybridShellMainViewModel.HasExited)
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log("BeginInvoke für IPreloadWpfControlsService.Preload");

                ClientServiceManager.Current.GetService<IPreloadWpfControlsService>().Preload();

                hybridShellMainView.DataContext = hybridShellMainViewModel;

                // Shown minimized and outside the taskbar so that WPF creates the native handle,
                // which WindowInteropHelper only returns after Show. The window is then hidden at
                // once and collapsed until ShowPreloadedShell.
                preloadedView = hybridShellMainView;
                preloadedView.ShowInTaskbar = false;
                preloadedView.WindowState = WindowState.Minimized;
                preloadedView.Show();
                HidePreloadedViewInstantly();
                preloadedView.Visibility = Visibility.Collapsed;
            }
            else
            {
                return false;
            }

            return true;
        }

        private void HidePreloadedViewInstantly()
        {
            // Hides the native window through the Win32 wrapper, using the handle created by the
            // preceding Show.
            Win32Api.ShowWindow(new WindowInteropHelper(preloadedView).Handle, 0);
        }

        /// <summary>
        /// Calls the COM wrapper synchronously, then initialises the tax component on a pool
        /// thread, and only when the licence check passes. A failed attempt is retried once after
        /// five seconds; a second failure is shown as a blocking error. The filter turns the listed
        /// exception kinds from the synchronous part into ShellException, which
        /// FinishShellStartupAsync shows as a warning before continuing; failures inside the task
        /// never reach it.
        /// </summary>
        private void PreloadStotax()
        {
            try
            {
                CallStotaxWrapper();
                var taxComfortService = ClientServiceManager.Current.GetService<ITaxComfortService>();

                Task.Run(async () =>
                {
                    try
                    {
                        // Only if licence/module available
                        if (taxComfortService.HasLicence(Current))
                        {
                            taxComfortService.InitializeStotax(Current);
                        }
                    }
                    catch (Exception)
                    {
                        try
                        {
                            await Helpers.Delay(TimeSpan.FromSeconds(5), nameof(PreloadStotax));

                            // Only if licence/module available
                            if (taxComfortService.HasLicence(Current))
                            {
                                taxComfortService.InitializeStotax(Current);
                            }
                        }
                        catch (Exception preloadException)
                        {
                            ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingErrorMessage(Current, ExceptionTexts.CouldNotPreloadStotax + Environment.NewLine + preloadException.Message, ErrorSeverity.HighImportance);
                        }
                    }
                });
            }
            catch (Exception exception) when (exception is CouldNotCreateComInstanceException ||
                                              exception is RuntimeBinderException || exception is MissingMethodException ||
                                              exception is IOException || exception is SecurityException ||
                                              exception is ArgumentException || exception is UnauthorizedAccessException ||
                                              exception is Win32Exception || exception is InvalidOperationException || exception is BaseException)
            {
                throw new ShellException(ExceptionTexts.CouldNotPreloadStotax + Environment.NewLine + exception.Message, exception);
            }
        }

        private void CallStotaxWrapper()
        {
            try
            {
                // Bound late through dynamic, so a missing member surfaces as
                // RuntimeBinderException at call time; creation and binding failures become
                // ShellException. StartNetzLocal runs only when CheckNetzLocal returns true.
                dynamic renbeviaDllCom = ClassLoaderHelper.CreateInstance("dll.SBWPF_WRAPPER", "SBWPF_WRAPPER.Stotax");
                if (renbeviaDllCom.CheckNetzLocal())
                {
                    renbeviaDllCom.StartNetzLocal();
                }

                bool result = (bool)renbeviaDllCom.SetIEZoneMapSettingsForStotax();
            }
            catch (Exception exception) when (exception is CouldNotCreateComInstanceException ||
                                              exception is RuntimeBinderException || exception is MissingMethodException)
            {
                throw new ShellException(exception.Message, exception);
            }
        }

        /// <summary>
        /// The program check must report 0 in the first piece of its result, split at the separator
        /// character passed below, and the local-machine path setting must hold text. A nonzero
        /// first piece or a blank path returns false. Cache call and registry failures become
        /// ShellException.
        /// </summary>
        private bool MustPreloadStotax()
        {
            var moduleContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(Current);
            string programCheckResult;
            try
            {
                programCheckResult = CacheLegacyAccessHelpers.PerformCacheCall(CacheLegacyCalls.PrgChk, new object[] { moduleContext.LegacyContext.JId, "ESBERB", string.Empty });
            }
            catch (CacheLegacyCallException exception)
            {
                throw new ShellException(exception.Message, exception);
            }

            if (CacheLegacyAccessHelpers.GetNumericPiece(programCheckResult, '\u0016', 0) != 0)
            {
                return false;
            }

            // Only activate if Stotax is installed
            try
            {
                if (string.IsNullOrWhiteSpace(RegistryAccess.GetLocalMachineStringValue(ShellRegistrySettings.StotaxPathSetting)))
                {
                    return false;
                }
            }
            catch (RegistryAccessFailedException exception)
            {
                throw new ShellException(exception.Message, exception);
            }

            return true;
        }

        /// <summary>
        /// Runs on first start and again on every relog, so each step tolerates repetition: the
        /// handler is removed before being added, the service pool checks HasService, and
        /// subscriptions are null-checked. Registry and InvalidOperationException failures become
        /// ShellException.
        /// </summary>
        private void PrepareEnvironment()
        {
            try
            {
                CleanOldLoggingSettings();


                // Show all Unhandled Exceptions in GUI to user, because in most situations we'll close at this point.
                AppDomain.CurrentDomain.UnhandledException -= OnAppDomainUnhandledException;
                // Removing first keeps a relog from attaching the handler twice; removing a
                // handler that is not attached does nothing.
                AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;

                StartupHelper.PrepareEnvironment(true);

                // The services must be registered before the module context and the event
                // aggregator are used below.
                PrepareAdditionalClientServicePool();


                // Applied only when the developer argument produced at least one option.
                if (DeveloperLoggerOptions != null && DeveloperLoggerOptions.Any())
                {
                    ClientServiceManager.Current.GetService<ILoggingOptionsService>().SetLoggingOptions(DeveloperLoggerOptions);
                }



                var legacyPathCurrentProcess = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(Current).LegacyContext.RenbeviaApplicationPath;

                RegistryAccess.SetWinnerValue(ShellRegistrySettings.WinnerPathLegacySetting, legacyPathCurrentProcess);

                // When the stored and current versions differ, a token built from the current time
                // is stored, and HandleRenbeviaAutostarts then launches the version info module.
                if (WasRenbeviaClientUpdatedSinceLastStart())
                {
                    var renbeviaClientVersionInfoToken = string.Format(ShellConstants.ShowVersionInfoOnStartupToken, DateTime.Now);
                    RegistryAccess.SetWinnerValue(ShellRegistrySettings.ShowVersionInfoOnStartupSetting, renbeviaClientVersionInfoToken);
                }

                // Stored as "1" or "0" for the legacy side.
                if (IsOutlookDefaultEMailClient())
                {
                    RegistryAccess.SetWinnerValue(ShellRegistrySettings.IsOutlookDefaultEMailClientLegacySetting, "1");
                }
                else
                {
                    RegistryAccess.SetWinnerValue(ShellRegistrySettings.IsOutlookDefaultEMailClientLegacySetting, "0");
                }

                var commandLine = Environment.CommandLine;
                if (!string.IsNullOrEmpty(DeveloperPassword))
                {
                    // Every occurrence of the developer password is replaced with *** before the
                    // command line is logged.
                    commandLine = commandLine.Replace(DeveloperPassword, "***");
                }
                ClientServiceManager.Current.GetService<ILoggingService>().Log("Environmentargument: " + commandLine);

                if (appLinkChangedSubscriber == null)
                {
                    // While the shell is live, the app link is decoded from Base64 to JSON and the
                    // module it describes is launched. Before that, the text is only stored in
                    // AppLinkCommand for HandleRenbeviaAutostarts. Decode, parse and launch errors
                    // are shown as a blocking message.
                    appLinkChangedSubscriber = ClientServiceManager.Current.GetService<IEventAggregatorService>().WhenChanged<AppLinkInvoked>().Subscribe(c =>
                    {
                        try
                        {
                            if (hybridShellMainViewModel.IsLive)
                            {
                                var moduleStartupParameters = JsonConvert.DeserializeObject<ModuleStartupParameters>(c.AppLink.Base64Decode());
                                ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>().LaunchModule(hybridShellMainViewModel,
                                    moduleStartupParameters.UniqueStartupId, moduleStartupParameters.Parameters);
                            }
                            else
                            {
                                // Shell is not live yet, we handle it later in HandleRenbeviaAutostarts
                                AppLinkCommand = c.AppLink;
                            }
                        }
                        catch (Exception ex)
                        {
                            ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingErrorMessage(hybridShellMainViewModel, "Der Link konnte nicht geöffnet werden, da der Link-Inhalt fehlerhaft ist:" + Environment.NewLine + ex.Message);
                        }
                    });
                }

                // This early return ends the method on every relog, so any step added below it
                // would run only on first start.
                if (jumpListChangedSubscriber != null) return;

                // Jump-list events either change the global mandator or open a module, matched
                // case-insensitively on the command. Before the shell is live, the argument is
                // only stored for HandleRenbeviaAutostarts. Arguments are parsed with long.Parse,
                // and a module id is narrowed to int before the enum cast.
                jumpListChangedSubscriber = ClientServiceManager.Current.GetService<IEventAggregatorService>().WhenChanged<JumpListCommandInvoked>().Subscribe(c =>
                {
                    if (c.Command.Equals(ShellInfrastructureConstants.JumpListChangeGlobalMandatorArg, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (hybridShellMainViewModel.IsLive)
                        {
                            var globalMandatorId = long.Parse(c.Argument);
                            ClientServiceManager.Current.GetService<IGlobalMandatorService>().ChangeGlobalMandatorWithoutInteraction(hybridShellMainViewModel, globalMandatorId);
                        }
                        else
                        {
                            JumpListChangeGlobalMandator = c.Argument; // We handle it later in HandleRenbeviaAutostarts
                        }
                    }
                    else if (c.Command.Equals(ShellInfrastructureConstants.JumpListOpenModuleArg, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (hybridShellMainViewModel.IsLive)
                        {
                            var uniqueStartupId = (UniqueStartupId)(int)long.Parse(c.Argument);
                            ClientServiceManager.Current.GetService<IModuleLauncherService>().TriggerModuleLaunch(hybridShellMainViewModel, uniqueStartupId);
                        }
                        else
                        {
                            JumpListOpenModule = c.Argument; // We handle it later in HandleRenbeviaAutostarts
                        }
                    }
                });
            }
            catch (RegistryAccessFailedException exception)
            {
                throw new ShellException(exception.Message, exception);
            }
            catch (InvalidOperationException exception)
            {
                throw new ShellException(exception.Message, exception);
            }
        }

        private void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            // Unlike the dispatcher handler, this path never calls Shutdown when the display
            // itself fails.
            ShowUnhandledException(args.ExceptionObject as Exception);
        }

        /// <summary>
        /// Compares the version stored in the registry with the local client version as strings; a
        /// missing stored value never equals the current version and therefore counts as updated.
        /// </summary>
        private bool WasRenbeviaClientUpdatedSinceLastStart()
        {
            var lastRegisteredRenbeviaVersion = RegistryAccess.GetWinnerValue(ShellRegistrySettings.RenbeviaVersion);
            var currentCommonRenbeviaVersion = ClientVersionInfoFactory.GetClientVersionInfoLocal(String.Empty).ClientVersion.ToString();

            return lastRegisteredRenbeviaVersion != currentCommonRenbeviaVersion;
        }

        /// <summary>
        /// Adds each service only when it is not yet registered, so repeated calls from RelogAsync
        /// add nothing twice. The tax service is the exception: on a repeated call the existing
        /// instance is terminated instead.
        /// </summary>
        private void PrepareAdditionalClientServicePool()
        {
            // Preparing OutOfProcessUserLoginStatePropagatorService
            if (!ClientServiceManager.Current.HasService<IOutOfProcessUserLoginStatePropagatorService>())
            {
                ClientServiceManager.Current.AddService<IOutOfProcessUserLoginStatePropagatorService>(new OutOfProcessUserLoginStatePropagatorService());
            }

            if (!ClientServiceManager.Current.HasService<IGlobalMandatorService>())
            {
                ClientServiceManager.Current.AddService<IGlobalMandatorService>(new GlobalMandatorService(Current));
            }

            // Preparing LoginService
            if (!ClientServiceManager.Current.HasService<ILoginService>())
            {
                ClientServiceManager.Current.AddService<ILoginService>(new LoginService());
            }

            if (!ClientServiceManager.Current.HasService<ISetInstallCodeService>())
            {
                ClientServiceManager.Current.AddService<ISetInstallCodeService>(new SetInstallCodeService());
            }

            if (!ClientServiceManager.Current.HasService<IBetaModuleActivationService>())
            {
                ClientServiceManager.Current.AddService<IBetaModuleActivationService>(new BetaModuleActivationService());
            }

            if (!ClientServiceManager.Current.HasService<IUserLogService>())
            {
                ClientServiceManager.Current.AddService<IUserLogService>(new UserLogService());
            }

            if (!ClientServiceManager.Current.HasService<IDialogHelperService>())
            {
                ClientServiceManager.Current.AddService<IDialogHelperService>(new Renbevia.ModuleBase.Controls.DialogHelperService());
            }
            // Preparing UpdateService
            if (!ClientServiceManager.Current.HasService<IUpdateService>())
            {
                ClientServiceManager.Current.AddService<IUpdateService>(new UpdateService());
            }

            if (!ClientServiceManager.Current.HasService<ITaxComfortService>())
            {
                ClientServiceManager.Current.AddService<ITaxComfortService>(new TaxComfortService(Current));
            }
            else
            {
                // Restart?
                ClientServiceManager.Current.GetService<ITaxComfortService>().Terminate(true);
            }
        }

        /// <summary>
        /// Removes a leftover Logging value when it holds text; any failure is ignored, so this
        /// cleanup cannot stop startup.
        /// </summary>
        private static void CleanOldLoggingSettings()
        {
            try
            {
                var settings = RegistryAccess.GetWinnerValue("Logging");
                if (!string.IsNullOrWhiteSpace(settings))
                {
                    RegistryAccess.RemoveWinnerValue("Logging");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Checks if Outlook is default e-mail client
        /// </summary>
        /// <returns>True is outlook is detected</returns>
        private bool IsOutlookDefaultEMailClient()
        {
            try
            {
                // Reads the default value of the configured mail-client key and checks, ignoring
                // case, whether it contains the detection string; a missing key or a blank value
                // gives false.
                using var mailClientKey = Registry.ClassesRoot.OpenSubKey(ShellConstants.DefaultMailClientRegistryKey);
                if (mailClientKey != null)
                {
                    var defaultMailClient = mailClientKey.GetValue(string.Empty) as string;
                    if (!string.IsNullOrWhiteSpace(defaultMailClient) && defaultMailClient.ToLower().Contains(ShellConstants.OutlookDetectionString.ToLower()))
                    {
                        return true;
                    }

                    return false;
                }

                return false;
            }
            catch (ObjectDisposedException exception)
            {
                // Registry failures become ShellException, which PrepareEnvironment does not
                // catch, so it reaches the catch in OnStartup.
                throw new ShellException(ExceptionTexts.CouldNotReadRegistryKey, exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new ShellException(ExceptionTexts.CouldNotReadRegistryKey, exception);
            }
            catch (SecurityException exception)
            {
                throw new ShellException(ExceptionTexts.UserNotPrivilegedToReadRegistrySetting, exception);
            }
            catch (IOException exception)
            {
                throw new ShellException(ExceptionTexts.CouldNotReadRegistryKey, exception);
            }
        }

        /// <summary>
        /// Second half of startup, shared by OnStartup and RelogAsync. The order is login, cache
        /// path, pilot modules, IsLive, optional preload, login propagation, showing the shell,
        /// storing its handle, background feedback and autostarts. A false login, a missing cache
        /// path or a failed show ends in Shutdown.
        /// </summary>
        public async Task FinishShellStartupAsync()
        {
            var moduleContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(hybridShellMainViewModel);
            var loggingService = ClientServiceManager.Current.GetService<ILoggingService>();
            loggingService.Log("Start");

            if (!(await HandleServerLoginAsync().ConfigureAwait(true)))
            {
                Shutdown();
                return;
            }

            loggingService.Log("Determine CachePath");
            // A null cache path means startup cannot continue.
            var cachePath = StartupHelper.DetermineCachePath(hybridShellMainViewModel);
            if (cachePath == null)
            {
                Shutdown();
                return;
            }
            moduleContext.LegacyContext.CachePath = cachePath;

            try
            {
                // Stored per user; ApplyEmergencyPatchIfNeeded reads it on the next start.
                RegistryAccess.SetCurrentUserValue(ShellRegistrySettings.PrimaryCachePathSetting, cachePath);
            }
            catch (RegistryAccessFailedException exception)
            {
                throw new ShellException(exception.Message, exception);
            }


            ClientServiceManager.Current.GetService<IBetaModuleActivationService>().UpdatePilotModules(hybridShellMainViewModel);

            // From here on, jump-list and app-link events run immediately instead of being parked
            // for HandleRenbeviaAutostarts.
            hybridShellMainViewModel.IsLive = true;
            try
            {
                // Preload problems are shown as a warning over the splash screen, and startup
                // continues.
                if (MustPreloadStotax())
                {
                    loggingService.Log("Preload Stotax");
                    PreloadStotax();
                    loggingService.Log("Preload Stotax finished");
                }
            }
            catch (ShellException exception)
            {
                MessageBox.Show(SplashScreen.Current, exception.GetExceptionMessageIncludingInnerExceptions(), 
                    Renbevia.ShellInfrastructure.Resources.ShellTexts.StartupErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            ClientServiceManager.Current.GetService<IOutOfProcessUserLoginStatePropagatorService>().Login();

            loggingService.Log("Load Completed");
            SplashScreen.LoadCompleted();

            loggingService.Log("ShowPreloadedShell");
            // False only when no preloaded view exists.
            if (!ShowPreloadedShell())
            {
                Shutdown();
                return;
            }
            try
            {
                // The handle is published as a decimal string; CleanUp resets it to "0".
                RegistryAccess.SetWinnerValue(ShellRegistrySettings.ShellWindowHandleSetting, (new WindowInteropHelper(preloadedView).Handle).ToString());
            }
            catch (RegistryAccessFailedException exception)
            {
                throw new ShellException(exception.Message, exception);
            }
            // Runs without being awaited, so the autostarts do not wait for the feedback upload.
            HandleCustomerFeedback();

            // False is possible only in the workflow branch when no hub window exists.
            if (!HandleRenbeviaAutostarts())
            {
                Shutdown();
            }
        }

        private void HandleCustomerFeedback()
        {
            // The async lambda runs on a thread-pool thread: it first collects the feedback, then
            // pushes the collected customer information.
            ThreadPool.QueueUserWorkItem(async (c) =>
            {
                await CollectCustomerFeedbackAsync(hybridShellMainViewModel);
                await ClientServiceManager.Current.GetService<ICustomerFeedbackService>().PushCollectedCustomerInformationToServerAsync(hybridShellMainViewModel);
                return;
            });
        }

        /// <summary>
        /// Starts the upload tasks, gathers machine, profile and Dms file service data, then waits
        /// for every started task. An exception while gathering stops further collection, but the
        /// tasks already added are still awaited; the data set is sent only if gathering reached
        /// its end.
        /// </summary>
        private static async Task CollectCustomerFeedbackAsync(object callingViewModel)
        {
            var customerFeedbackService = ClientServiceManager.Current.GetService<ICustomerFeedbackService>();
            var tasks = new List<Task>();

            try
            {
                tasks.Add(customerFeedbackService.PushCollectedSurveyToServerAsync(callingViewModel));
                tasks.Add(customerFeedbackService.IncreaseCounterAsync(callingViewModel, "Connection", "Logins"));

                var info = new ComputerInfo();
                var data = new List<CustomerFeedbackData>
                {
                    new CustomerFeedbackData(info.OSFullName, "ComputerInfo", "OS"),
                    new CustomerFeedbackData((Environment.Is64BitOperatingSystem ? 1 : 0).ToString(), "ComputerInfo", "Is64Bit"),
                    new CustomerFeedbackData(FormatRam(info.TotalPhysicalMemory), "ComputerInfo", "MEM"),
                    new CustomerFeedbackData(Helpers.GetDotNetRelease().ToString(), "ComputerInfo", "DotNetRelease"),
                    new CustomerFeedbackData(RegistryKeysForOfficeHelper.IsOfficeInstalled() ? "1" : "0", "ComputerInfo", "IsOfficeInstalled"),
                };

                var screen = $"{SystemParameters.PrimaryScreenWidth}x{SystemParameters.PrimaryScreenHeight}";
                data.Add(new CustomerFeedbackData(Helpers.GetAppliedDpi().ToString(), "ComputerInfo", "Dpi"));
                data.Add(new CustomerFeedbackData(screen, "ComputerInfo", "PrimaryScreen"));
                var vscreen = $"{SystemParameters.VirtualScreenWidth}x{SystemParameters.VirtualScreenHeight}";
                data.Add(new CustomerFeedbackData(vscreen, "ComputerInfo", "VirtualScreen"));

                var fontFamily = RegistryAccess.GetWinnerValue("FontFamily");
                var fontSize = RegistryAccess.GetWinnerValue("FontSize");
                data.Add(new CustomerFeedbackData(fontFamily, "Profile", "FontFamily"));
                data.Add(new CustomerFeedbackData(fontSize, "Profile", "FontSize"));

                var dmsFileService = ClientServiceManager.Current.GetService<IDmsFileService>();

                // Boolean results are sent as "1" or "0" through Convert.ToInt32.
                var isWebClientActivated = Convert.ToInt32(dmsFileService.IsWebDavActivated(callingViewModel)).ToString();
                data.Add(new CustomerFeedbackData(isWebClientActivated, "Renbevia.Module.Dms", "WebDavIsActivated"));

                var isWebClientRunning = Convert.ToInt32(dmsFileService.CheckWebClientIsRunning(callingViewModel, true)).ToString();
                data.Add(new CustomerFeedbackData(isWebClientRunning, "Renbevia.Module.Dms", "WebClientIsRunning"));

                var isDocumentServerReachable = Convert.ToInt32(dmsFileService.IsDocumentServerReachable(callingViewModel)).ToString();
                data.Add(new CustomerFeedbackData(isDocumentServerReachable, "Renbevia.Module.Dms", "DocumentServerIsReachable"));


                tasks.Add(customerFeedbackService.SetDataForUserAsync(callingViewModel, data));

            }
            catch (Exception)
            {
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Integer division by 1024³ truncates: 17179869184 bytes gives "16GB", and 8.5 GiB gives
        /// "8GB".
        /// </summary>
        private static string FormatRam(ulong memory)
        {
            return (memory / (1024UL * 1024 * 1024)).ToString() + "GB";
        }

        /// <summary>
        /// Picks the login by precedence. Host, valid port, user and password use the credential
        /// login; host and valid port alone use the endpoint login. Otherwise preventSso selects
        /// LoginPreventingSso, and the normal login comes last. A port such as "70000" fails ushort
        /// parsing, so the developer host is then ignored.
        /// </summary>
        private async Task<bool> HandleServerLoginAsync()
        {
            // Handle developer preselected host and port --> Legacy is needed in addition
            ushort legacyPortAsNumber;
            if (DeveloperHost != null && ushort.TryParse(DeveloperLegacyPort, out legacyPortAsNumber) &&
                DeveloperUsername != null && DeveloperPassword != null)
            {
                return await ClientServiceManager.Current.GetService<ILoginService>()
                    .LoginWithGivenEndpointAndCredentialsAsync(hybridShellMainViewModel, DeveloperHost, legacyPortAsNumber, DeveloperUsername, DeveloperPassword);
            }
            if (DeveloperHost != null && ushort.TryParse(DeveloperLegacyPort, out legacyPortAsNumber))
            {
                return ClientServiceManager.Current.GetService<ILoginService>().LoginWithGivenEndpoint(hybridShellMainViewModel, DeveloperHost, legacyPortAsNumber);
            }
            if (preventSso)
            {
                return ClientServiceManager.Current.GetService<ILoginService>().LoginPreventingSso(hybridShellMainViewModel);
            }
            return await ClientServiceManager.Current.GetService<ILoginService>().LoginAsync(hybridShellMainViewModel);
        }

        /// <summary>
        /// Applies the startup selections once the shell is visible. The global mandator comes from
        /// the developer argument, then from a parked jump-list value, otherwise from interactive
        /// selection; a value that does not parse as long falls through to the next choice.
        /// </summary>
        private bool HandleRenbeviaAutostarts()
        {
            var loggingService = ClientServiceManager.Current.GetService<ILoggingService>();
            loggingService.Log("Start");

            var supervisor = ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>();
            var messageService = ClientServiceManager.Current.GetService<IMessageService>();
            var globalMandatorService = ClientServiceManager.Current.GetService<IGlobalMandatorService>();


            long mandatorId;
            if (!string.IsNullOrWhiteSpace(DeveloperMandatorToOpen) && long.TryParse(DeveloperMandatorToOpen, out mandatorId))
            {
                globalMandatorService.ChangeGlobalMandatorWithoutInteraction(hybridShellMainViewModel, mandatorId);
            }
            else if (!string.IsNullOrWhiteSpace(JumpListChangeGlobalMandator) && long.TryParse(JumpListChangeGlobalMandator, out mandatorId))
            {
                // Cleared before use so that a later call does not apply it again.
                JumpListChangeGlobalMandator = "";
                globalMandatorService.ChangeGlobalMandatorWithoutInteraction(hybridShellMainViewModel, mandatorId);
            }
            else
            {
                globalMandatorService.ChangeGlobalMandator(hybridShellMainViewModel);
            }


            // Workflow users get only the Dms hub: it becomes the main window, and closing it ends
            // the application. A missing hub window returns false, and FinishShellStartupAsync
            // shuts down.
            if (isDmsWorkFlowLicense)
            {
                // eingeschraenkte Shell nicht starten
                hybridShellMainViewModel.IsModalWindow = true;
                ClientServiceManager.Current.GetService<IModuleLauncherService>().TriggerModuleLaunch(this,
                    new PersistedModuleParameters() { HubId = "Dms", UniqueStartupId = UniqueStartupId.Dms });

                var hubWindow = ClientServiceManager.Current.GetService<IHubWindowManager>().GetHubWindow("Dms");
                MvvmHelperService.RegisterViewModelForOtherWindow(hubWindow, MainWindow);
                MainWindow = hubWindow;
                ShutdownMode = ShutdownMode.OnMainWindowClose;

                // A parked app link is launched in the hub and then cleared.
                if (!string.IsNullOrWhiteSpace(AppLinkCommand))
                {
                    var moduleStartupParameters = JsonConvert.DeserializeObject<ModuleStartupParameters>(AppLinkCommand.Base64Decode());
                    ClientServiceManager.Current.GetService<IModuleLauncherService>().TriggerModuleLaunch(hybridShellMainViewModel,
                        moduleStartupParameters.UniqueStartupId, moduleStartupParameters.Parameters);
                    AppLinkCommand = "";
                }

                return hubWindow != null;
            }

            // Argument or key errors when launching the client starter are fatal and become
            // ShellException; a recoverable module error is only shown, and startup continues.
            try
            {
                supervisor.LaunchModule(hybridShellMainViewModel, UniqueStartupId.ClientStarter);
            }
            catch (Exception exception) when (exception is ArgumentException || exception is KeyNotFoundException)
            {
                throw new ShellException(string.Format(ExceptionTexts.RenbeviaTnaAppModuleExecutionError, exception.Message), exception);
            }
            catch (RecoverableModuleExecutionException exception)
            {
                messageService.ShowBlockingErrorMessage(this, string.Format(ExceptionTexts.RenbeviaTnaAppModuleExecutionError, exception.Message));
            }

            try
            {
                var showVersionInfoToken = RegistryAccess.GetWinnerValue(ShellRegistrySettings.ShowVersionInfoOnStartupSetting);
                // The version info module launches when the token is missing or non-blank; only an
                // empty or whitespace value skips it.
                if (showVersionInfoToken == null || !string.IsNullOrWhiteSpace(showVersionInfoToken))
                {
                    supervisor.LaunchModule(hybridShellMainViewModel, UniqueStartupId.VersionInfo);
                }

                // Parked jump-list and app-link requests run once and are then cleared. A
                // recoverable module error or a registry failure in this block is shown as a
                // message and skips the block's remaining steps.
                if (!string.IsNullOrWhiteSpace(JumpListOpenModule))
                {
                    var uniqueStartupId = (UniqueStartupId)(int)long.Parse(JumpListOpenModule);
                    JumpListOpenModule = "";
                    ClientServiceManager.Current.GetService<IModuleLauncherService>().TriggerModuleLaunch(hybridShellMainViewModel, uniqueStartupId);
                }

                if (!string.IsNullOrWhiteSpace(AppLinkCommand))
                {
                    var moduleStartupParameters = JsonConvert.DeserializeObject<ModuleStartupParameters>(AppLinkCommand.Base64Decode());
                    ClientServiceManager.Current.GetService<IModuleLauncherService>().TriggerModuleLaunch(hybridShellMainViewModel,
                        moduleStartupParameters.UniqueStartupId, moduleStartupParameters.Parameters);
                    AppLinkCommand = "";
                }
            }
            catch (Exception exception) when (exception is RecoverableModuleExecutionException || exception is RegistryAccessFailedException)
            {
                messageService.ShowBlockingErrorMessage(this, string.Format(ExceptionTexts.RecoverableExceptionOnAnAutostartModule, exception.Message));
            }

            if (!string.IsNullOrWhiteSpace(DeveloperModuleToExecute))
            {
                loggingService.Log("Starte DeveloperModule: " + DeveloperModuleToExecute);

                // Queued at Input priority and launched with the developer module name and
                // category index.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var args = new Dictionary<String, String>
                    {
                        {nameof(DeveloperModuleToExecute), DeveloperModuleToExecute},
                        {nameof(DeveloperCategoryIndex), DeveloperCategoryIndex}
                    };
                    supervisor.LaunchModule(hybridShellMainViewModel, UniqueStartupId.DeveloperModule, args);
                }), DispatcherPriority.Input);
            }

            // Invoke at Background priority returns only after queued higher-priority work,
            // including the Input-priority developer launch, has run, so activation comes last.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.MainWindow?.Activate();
            }), DispatcherPriority.Background);

            loggingService.Log("End");
            return true;
        }

        /// <summary>
        /// Makes the preloaded window the main window. For workflow users it stays collapsed, and
        /// HandleRenbeviaAutostarts swaps in the hub window. Otherwise it becomes visible, the
        /// application ends with its last window, and it is activated or shown through the Win32
        /// wrapper.
        /// </summary>
        private bool ShowPreloadedShell()
        {
            if (preloadedView != null)
            {
                MainWindow = preloadedView;
                preloadedView.ShowInTaskbar = true;

                isDmsWorkFlowLicense = StartupHelper.GetUserType(this) == UserType.Workflow;
                if (isDmsWorkFlowLicense)
                {
                    return true;
                }

                preloadedView.Visibility = Visibility.Visible;
                ShutdownMode = ShutdownMode.OnLastWindowClose;


                if (preloadedView.WindowState == WindowState.Maximized)
                {
                    preloadedView.Activate();                    
                }
                else
                {
                    Win32Api.ShowWindow(new WindowInteropHelper(preloadedView).Handle, 1);
                    
                }


                // The empty Invoke at Loaded priority blocks until queued higher-priority work,
                // such as layout and rendering of the now visible window, has been processed.
                preloadedView.Dispatcher.Invoke(new Action(() =>
                {
                }), DispatcherPriority.Loaded);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Logs out and repeats startup from PrepareEnvironment onward, with preventSso raised
        /// around the login. The module context is captured before logout so that its server
        /// connection can still be disposed afterwards. A ShellException shows its message and ends
        /// the application.
        /// </summary>
        public async Task RelogAsync()
        {
            try
            {
                SplashScreen.Current.Show();

                // The empty Background-priority Invoke lets pending higher-priority work, such as
                // rendering the splash screen, run first.
                preloadedView.Dispatcher.Invoke(new Action(() =>
                {
                }), DispatcherPriority.Background);

                // Dispose all connections
                var moduleContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(Current);
                ClientServiceManager.Current.GetService<ILoginService>().Logout(Current, false);

                // The FreigabeService Cache must be cleared to reload Zugriffsrechte for new Mandant
                ClientServiceManager.Current.GetService<IEmployeeService>().Clear();

                // Dispose old server connections
                NetworkHelper.DisposeServerConnection(moduleContext);

                // Unregistered before PreloadComponents creates a new view model.
                ClientServiceManager.Current.GetService<IModuleService>().UnregisterViewModel(Current);

                // Prepare environment again. e.g. log correct mandator in log file
                PrepareEnvironment();

                // From here every is the same as in OnStartup.

                if (!PreloadComponents())
                {
                    Shutdown();
                    return;
                }                

                preventSso = true;
                await FinishShellStartupAsync();
                preventSso = false;
            }
            catch (ShellException exception)
            {
                MessageBox.Show(SplashScreen.Current, exception.Message, Renbevia.ShellInfrastructure.Resources.ShellTexts.StartupErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // CleanUp runs before the base handler; the dispatcher handler is then detached and
            // the process killed, so nothing after this point runs.
            CleanUp();
            base.OnExit(e);
            DispatcherUnhandledException -= Application_DispatcherUnhandledException;
            // Just to be sure

            Process.GetCurrentProcess().Kill();    
        }

        /// <summary>
        ///     Clean up that must be done after Shell and all Modules closed
        /// </summary>
        public void CleanUp()
        {
            // The view model exits first and the reference is cleared, so later
            // unhandled-exception reports pass null as the context.
            hybridShellMainViewModel?.Exit();
            hybridShellMainViewModel = null;

            SplashScreen.LoadCompleted();

            // When another instance is reported, as in the forwarding path of OnStartup, logout
            // and the registry resets are skipped, so the running instance keeps its state.
            if (ExistingInstanceHandling.IsAnotherInstanceRunning())
            {
                return;
            }

            IModuleService moduleService;
            ClientServiceManager.Current.TryGetService(out moduleService);
            IModuleContext moduleContext;
            // Logout happens only when a module context exists, its cache factory is set and a
            // user name is present. ShellExceptions from logout and from disposing are ignored,
            // and the connection is disposed even if logout fails.
            if (moduleService != null && moduleService.TryGetModuleContext(Current, out moduleContext))
            {
                // Only if connection still open
                if (moduleContext.LegacyContext?.CacheFactory != null)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(moduleContext.LegacyContext.RenbeviaUserName))
                        {
                            ClientServiceManager.Current.GetService<ILoginService>().Logout(Current, false);
                        }
                    }
                    catch (ShellException)
                    {
                    }
                    finally
                    {
                        try
                        {
                            NetworkHelper.DisposeServerConnection(moduleContext);
                        }
                        catch (ShellException)
                        {
                        }
                    }
                }

            }

            // Delete Registrykeys
            try
            {
                // Module activity markers are emptied and the stored window handle is reset to
                // "0"; a registry failure silently skips the remaining resets.
                RegistryAccess.SetWinnerValue(ModulesRegistrySettings.OpApModuleActiveSetting, string.Empty);
                RegistryAccess.SetWinnerValue(ModulesRegistrySettings.KontoModuleActiveSetting, string.Empty);
                RegistryAccess.SetWinnerValue(ModulesRegistrySettings.PaBuchModuleActiveSetting, string.Empty);
                RegistryAccess.SetWinnerValue(ModulesRegistrySettings.PeBuchModuleActiveSetting, string.Empty);
                RegistryAccess.SetWinnerValue(ModulesRegistrySettings.FrBuchModuleActiveSetting, string.Empty);
                RegistryAccess.SetWinnerValue(ModulesRegistrySettings.KvAufModuleActiveSetting, string.Empty);
                RegistryAccess.SetWinnerValue(ModulesRegistrySettings.KBchgActiveSetting, string.Empty);
                RegistryAccess.SetWinnerValue(ShellRegistrySettings.ShellWindowHandleSetting, "0");
            }
            catch (RegistryAccessFailedException)
            {
            }

            if (!isActivatingAnotherInstance) ClearHybridShellRunningFlagForWinner();
        }

        /// <summary>
        /// Empties the flag set by SetHybridShellRunningFlagForWinner; a registry failure becomes
        /// ShellException.
        /// </summary>
        private void ClearHybridShellRunningFlagForWinner()
        {
            try
            {
                RegistryAccess.SetWinnerValue(ShellRegistrySettings.HybridShellRunningFlagSetting, "");
            }
            catch (RegistryAccessFailedException registryAccessFailedException)
            {
                throw new ShellException(registryAccessFailedException.Message, registryAccessFailedException);
            }
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Detached while reporting, so an exception thrown during the report cannot re-enter.
            // The exception is always marked handled; if the report fails, the application shuts
            // down and the handler stays detached, otherwise it is attached again.
            DispatcherUnhandledException -= Application_DispatcherUnhandledException;

            var ex = e.Exception;
            e.Handled = true;

            if (!ShowUnhandledException(ex))
            {
                Shutdown();
                return;
            }

            DispatcherUnhandledException += Application_DispatcherUnhandledException;
        }

        /// <summary>
        /// Returns true when the message service showed the exception. If that call throws, a plain
        /// MessageBox is shown instead and false is returned, which makes the dispatcher handler
        /// shut down.
        /// </summary>
        private bool ShowUnhandledException(Exception exception)
        {
            try
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowException(hybridShellMainViewModel, "Dispatcher Unhandled Exception", exception, false);
                return true;
            }
            catch (Exception)
            {
                if (exception != null)
                {
                    string exceptionMessage = exception.Message;
                    string exceptionStackTrace = exception.StackTrace;
                    // Unwraps TargetInvocationException and XamlParseException layers. The message
                    // comes from the innermost exception reached, and each inner stack trace is
                    // put above the outer ones with a blank line between them. A
                    // TargetInvocationException around an IOException therefore shows the
                    // IOException message with its trace first.
                    while ((exception is TargetInvocationException || exception is XamlParseException) && exception.InnerException != null)
                    {
                        exceptionStackTrace = exception.InnerException.StackTrace + "\r\n\r\n" + exceptionStackTrace;
                        exceptionMessage = exception.InnerException.Message;
                        exception = exception.InnerException;
                    }
                    MessageBox.Show(SplashScreen.Current, string.Format(ExceptionTexts.UnhandledException, exceptionMessage, exceptionStackTrace),
                                    HybridShell.Resources.ShellTexts.ApplicationExecutionErrorMessageTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(SplashScreen.Current, ExceptionTexts.UnhandledUnknownException, HybridShell.Resources.ShellTexts.ApplicationExecutionErrorMessageTitle, MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            return false;
        }

        /// <summary>
        /// Looks for a patch only when a stored cache path is a local, non-UNC, existing directory
        /// and the internet is reachable. The patch version is the client version reported on the
        /// server for that path. Any exception ends the attempt silently, and startup continues.
        /// </summary>
        private async Task ApplyEmergencyPatchIfNeeded()
        {
            try
            {
                var cachePath = RegistryAccess.GetCurrentUserStringValue(ShellRegistrySettings.PrimaryCachePathSetting);
                if (String.IsNullOrEmpty(cachePath))
                {
                    return;
                }

                // A relative path makes the Uri constructor throw UriFormatException, which the
                // catch below absorbs.
                var cachePathUri = new Uri(cachePath);
                if (cachePathUri.IsUnc || !Directory.Exists(cachePath) || !NetworkHelper.IsConnectedToInternet())
                {
                    return;
                }

                var versionInfoOnServer = ClientVersionInfoFactory.GetClientVersionInfoOnServer(cachePath);
                var version = $"{versionInfoOnServer.ClientVersion}";

                await ApplyEmergencyPatch(cachePath, version);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Downloads version.zip into the cache's Update folder, checks the signature of every
        /// program file, extracts into the cache and writes a marker file, so the same version is
        /// not applied twice. The finally block deletes the zip in every case.
        /// </summary>
        private async Task ApplyEmergencyPatch(string cachePath, string version)
        {
            var localEmergencyFilename = Path.Combine(cachePath, "Update", version + ".zip");
            try
            {
                // The marker name contains the version; if the marker exists, this version was
                // already applied.
                var alreadyAppliedFile = Path.Combine(cachePath, "Update", "NichtLöschen" + version + ".txt");
                if (File.Exists(alreadyAppliedFile))
                {
                    return;
                }

                var ftpBaseAddress = NetworkHelper.GetFtpBaseAddress();
                // The download address is the base address plus a fixed folder path and the
                // version.
                ftpBaseAddress += $"CurrentRenbeviaUpdate/EmergencyPatches/{version}.zip";

                try
                {
                    using (WebClient webClient = new WebClient())
                    {
                        // A WebException, for example when no patch exists for this version, ends
                        // the attempt without a marker, so the next start tries again.
                        await webClient.DownloadFileTaskAsync(new Uri(ftpBaseAddress), localEmergencyFilename);
                    }
                }
                catch (WebException)
                {
                    // Update not found, well then not, this need the next normal client.
                    return;
                }
                // Nothing is extracted if any program file lacks the signature; no marker is
                // written, so the check repeats on a later start.
                if (!IsEveryProgramFileSigned(localEmergencyFilename))
                {
                    // A patch whose programs do not carry the Renbevia signature is not applied.
                    return;
                }
                // An extraction failure propagates and skips the marker, so a later start retries.
                ZipFileExtractToDirectory(localEmergencyFilename, cachePath);

                File.WriteAllText(alreadyAppliedFile, $"Emergencypatch for {version} applied on {DateTime.Now}");

                File.Delete(localEmergencyFilename);
            }
            finally
            {
                if (File.Exists(localEmergencyFilename))
                {
                    File.Delete(localEmergencyFilename);
                }
            }
        }

        /// <summary>
        /// Extracts each entry below extractPath, overwriting existing files. The root gets a
        /// trailing separator so that the prefix test cannot match a sibling folder: with root
        /// C:\Cache\, an entry resolving to C:\CacheOld\a.dll, or via ..\a.dll to C:\a.dll, is
        /// skipped.
        /// </summary>
        private void ZipFileExtractToDirectory(string zipPath, string extractPath)
        {
            var extractRoot = Path.GetFullPath(extractPath);
            if (!extractRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                extractRoot += Path.DirectorySeparatorChar;
            }

            using (var archive = System.IO.Compression.ZipFile.OpenRead(zipPath))
            {
                foreach (var entry in archive.Entries)
                {
                    var entryName = Path.GetFullPath(Path.Combine(extractRoot, entry.FullName));
                    if (!entryName.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    var directory = Path.GetDirectoryName(entryName);
                    // Missing folders for the entry are created first.
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                    // If overwriting fails, the existing file is renamed to name.old, replacing an
                    // earlier .old, and extraction is tried once more; a second failure
                    // propagates.
                    try
                    {
                        entry.ExtractToFile(entryName, true);
                    }
                    catch (Exception)
                    {
                        // A file in use can be renamed: it makes room for the new one.
                        var temporaryFilename = entryName + ".old";
                        if (File.Exists(temporaryFilename))
                        {
                            File.Delete(temporaryFilename);
                        }
                        File.Move(entryName, temporaryFilename);
                        entry.ExtractToFile(entryName, true);
                    }
                }
            }
        }

        /// <summary>
        /// Extracts each .dll and .exe entry to a temporary file and checks it for the signature;
        /// the first unsigned file returns false, and the temporary file is deleted in every case.
        /// Other entries are not checked, and an archive without program files returns true.
        /// </summary>
        private static bool IsEveryProgramFileSigned(string zipPath)
        {
            using (var archive = System.IO.Compression.ZipFile.OpenRead(zipPath))
            {
                foreach (var entry in archive.Entries.Where(x => x.Name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || x.Name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)))
                {
                    var checkFilename = Path.GetTempFileName();
                    try
                    {
                        entry.ExtractToFile(checkFilename, true);
                        if (!Helpers.IsRenbeviaSignatureInFile(checkFilename))
                        {
                            return false;
                        }
                    }
                    finally
                    {
                        File.Delete(checkFilename);
                    }
                }
            }

            return true;
        }
    }
}
