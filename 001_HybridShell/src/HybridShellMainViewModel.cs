/*
 * Backs the main shell window. It holds the header state: title, user, connection, version
 * strings, quick-access flags, received messages and modal windows. It also exposes the commands
 * for switching the global mandator, launching and closing modules, setting the user status,
 * relogging and exiting. The constructor creates the main tab hub and only the relog,
 * global-mandator and change-logging subscriptions; the remaining subscriptions and periodic
 * checks start in HandleIsLiveChanged once IsLive is set to true. Shutdown goes through
 * RequestExit, which asks the running modules to terminate and can abort, and then Exit, which
 * terminates the rest, detaches handlers, disposes every stored subscription and finally sets
 * HasExited and IsLive. RelogAsync reuses this path before handing over to the application's
 * relog.
 */
using Renbevia.Core;
using Renbevia.ShellInfrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Renbevia.Core.Authentication;
using Renbevia.Core.AbstractInterfaces;
using Renbevia.ModuleBase.ViewModels;
using Renbevia.ModuleBase;
using Renbevia.ModuleCore;
using System.IO;
using Renbevia.Win32;
using Renbevia.Connection;
using System.Threading.Tasks;
using System.Windows.Threading;
using Renbevia.LegacyInfrastructure;
using Renbevia.Dms;
using Renbevia.Connection.ConnectionCore.Caches;
using Renbevia.Dms.Core;
using Renbevia.DataTypes.DataTypes;
using Renbevia.Module.TaxComfort;
using Newtonsoft.Json;
using Renbevia.ShellInfrastructure.Resources;
using System.Reactive.Disposables;
using System.Threading;
using System.IO.Compression;

namespace HybridShell
{
    /// <summary>
    /// Provides the data context for the Application's main window.
    /// </summary>
    public class HybridShellMainViewModel : WindowViewModelBase
    {
        #region private members

        /// <summary>
        /// Shown as the window title until UpdateTitle first assigns a built title.
        /// </summary>
        private string titleValue = "Loading...";
        private GlobalMandatorViewModel globalMandatorValue;
        private EmployeeWithStateModel mActiveUserValue;
        private List<SelectableStatus> mAvailableStatusesValue;
        private string renbeviaUserNameValue;
        private string connectionNameValue;
        private string serverNameValue;
        private ushort serverPortValue;
        private string licenseKeyValue;
        private string licenseeValue;
        private string renbeviaVersionStringValue;
        private string taxServerVersionStringValue;
        private bool isLiveValue;
        private bool isNotificationCenterQuickAccessEnabledValue;
        private bool isNewFeedAvailableValue;
        private bool isNewPatchAvailableValue;
        private bool isNewNotificationAvailableValue;
        private bool isNewWebinarAvailableValue;
        private bool isWebinarQuickAccessEnabledValue;
        private bool mIsStatusQuickAccessEnabledValue;
        private RelayCommand changeGobalMandatorCommandValue;
        private RelayCommand changeGlobalMandatorWithProposalCommandValue;
        private RelayCommand changeGlobalMandatorWithoutInteractionCommandValue;
        private RelayCommand runModuleCommandValue;
        private RelayCommand closeModuleCommandValue;
        private RelayCommand runChatCommandValue;
        private RelayCommand setStatusCommandValue;
        private RelayCommand updateTitleCommandValue;
        /// <summary>
        /// Filled by ShowMessageCommand events and by the unread-count entry from
        /// UpdateUnreadMessagesHint; cleared when going live and whenever RunChat opens the chat
        /// center.
        /// </summary>
        private ObservableCollection<ShowMessageCommand> receivedMessagesValue = new ObservableCollection<ShowMessageCommand>();
        /// <summary>
        /// Holds only non-tabbed modal module instances; the supervisor's registration handlers add
        /// and remove them on the dispatcher.
        /// </summary>
        private ObservableCollection<IModuleLifecycleInfo> modalWindowsValue = new ObservableCollection<IModuleLifecycleInfo>();
        /// <summary>
        /// Created each time IsLive is set to true, and disposed and nulled in Exit.
        /// </summary>
        private IDisposable openModuleSubscribe;
        private RelayCommand closeAllRunningModulesCommandValue;
        /// <summary>
        /// Each of these subscription handles is disposed and set to null in Exit; the relog,
        /// global-mandator and change-logging ones come from the constructor, the others from
        /// HandleIsLiveChanged.
        /// </summary>
        private System.IDisposable NewsStateChangedSubscriber { get; set; }
        private System.IDisposable PatchStateChangedSubscriber { get; set; }
        private System.IDisposable UserLogUnreadMessagesSubscriber { get; set; }
        private System.IDisposable ReceivedMessagesSubscriber { get; set; }
        private System.IDisposable PatchAppliedSubscriber { get; set; }
        private System.IDisposable WebinarStateChangedSubscriber { get; set; }
        private System.IDisposable StatusQuickAccessChangedSubscriber { get; set; }
        private System.IDisposable RelogSubscriber { get; set; }
        private System.IDisposable GlobalMandatorChangedSubscriber { get; set; }
        private System.IDisposable ChangeLoggingSubscriber { get; set; }
        private RelayCommand showLicenseOverviewCommandValue;
        private RelayCommand relogCommandValue;
        private RelayCommand exitCommandValue;
        #endregion
        #region constructors
        /// <summary>
        /// Runs before the shell is live: only the pieces needed while still logged out or during
        /// relog are wired here, and everything that needs a live session waits for IsLive.
        /// </summary>
        public HybridShellMainViewModel(object generatingViewModel) : base(generatingViewModel)
        {
            this.HasExited = false;
            this.GlobalMandator = new GlobalMandatorViewModel(this);
            // These supervisor handlers stay attached until Exit removes them again.
            this.GetService<IModuleLifecycleSupervisorService>().InstanceUnregistered += HybridShellMainViewModel_InstanceUnregistered;
            this.GetService<IModuleLifecycleSupervisorService>().InstanceRegistered += HybridShellMainViewModel_InstanceRegistered;

            ITabbedModuleService tabbedModuleService = this.GetService<ITabbedModuleService>();
            // Creates the hub under MainHubId, the same id HandleIsLiveChanged later passes to
            // RestoreWindowState for the owner window.
            tabbedModuleService.CreateTabbedModulesHubViewModel(ShellInfrastructureConstants.MainHubId);

            // ObserveOn uses the synchronization context current while the constructor runs, so
            // these handlers run on the thread that built the view model; the async lambdas are
            // fire-and-forget from the subscription's point of view.
            RelogSubscriber = GetService<IEventAggregatorService>().WhenChanged<Relog>().ObserveOn(SynchronizationContext.Current).Subscribe(async c => { await RelogAsync(); });
            GlobalMandatorChangedSubscriber = GetService<IEventAggregatorService>().WhenChanged<GlobalMandatorChanged>().ObserveOn(SynchronizationContext.Current).Subscribe(async c => { await this.UpdateGlobalMandatorInformation(this.GetGlobalModuleContext()); });
            // Delay moves delivery onto a timer thread, so ObserveOn after it brings the event
            // back to the captured context before UpdateTitle touches the bound Title.
            ChangeLoggingSubscriber = ClientServiceManager.Current.GetService<IEventAggregatorService>().WhenChanged<ChangeLogging>().Delay(TimeSpan.FromSeconds(1)).ObserveOn(SynchronizationContext.Current).Subscribe(x =>
            {   // Rechte auf den Server kommen evtl verzögert im Lizenzdienst an
                this.UpdateTitle();
            });
            // Listening to its own PropertyChanged is how a change of IsLive starts the go-live
            // setup.
            this.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Only the IsLive notification is handled. Because the IsLive setter raises the event on
        /// every assignment, including the false written by Exit and RelogAsync, this handler runs
        /// each time and HandleIsLiveChanged decides what to do.
        /// </summary>
        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName.Equals(nameof(IsLive)))
            {
                await HandleIsLiveChanged();
            }
        }
        /// <summary>
        /// Does nothing unless IsLive is true. Otherwise it subscribes to the live events, seeds
        /// the quick-access flags, starts the periodic service checks, restores the window and adds
        /// the unread-message entry. It then checks patch and server versions and updates the
        /// title. Any exception skips the remaining steps of the try block and is reported, but the
        /// version string, registry value and start survey after the catch always run.
        /// </summary>
        private async Task HandleIsLiveChanged()
        {
            if (!this.IsLive)
            {
                return;
            }
            try
            {
                // Requests flagged for the system tray are ignored here. Everything else goes to
                // OpenModule, which reports its own errors; anything thrown around that call is
                // swallowed so the subscription keeps receiving requests.
                openModuleSubscribe = GetService<IEventAggregatorService>().WhenChanged<OpenModule>().ObserveOn(SynchronizationContext.Current).Subscribe(c =>
                 {
                     try
                     {
                         if (c.ShouldOpenInSystray)
                             return;
                         this.OpenModule((UniqueStartupId)c.ModuleKey, c.SerializedData);
                     }
                     catch (Exception)
                     {
                         // silent
                     }
                 });

                // Emptied before UpdateUnreadMessagesHint adds the current unread count further
                // down, so entries from an earlier session are not kept.
                this.ReceivedMessages.Clear();
                // The owner window is resolved once and used later by RestoreWindowState.
                var owner = MvvmHelperService.DetermineViewModelOwnerWindow(this);
                // TakeWhile evaluates IsLive on each incoming event, so the subscription completes
                // at the first event that arrives after IsLive turned false.
                NewsStateChangedSubscriber = GetService<IEventAggregatorService>().WhenChanged<NewsStateChanged>().TakeWhile(c => IsLive).ObserveOn(SynchronizationContext.Current).Subscribe(t => { IsNewFeedAvailable = t.State; });
                // Each nullable field is applied only when it has a value, so an event can change
                // the new-information flag without touching the quick-access flag and vice versa.
                WebinarStateChangedSubscriber = GetService<IEventAggregatorService>().WhenChanged<WebinarInfoStateChanged>().TakeWhile(c => IsLive).ObserveOn(SynchronizationContext.Current).Subscribe(t => { if (t.AreNewInformationAvailable.HasValue) { IsNewWebinarAvailable = t.AreNewInformationAvailable.Value; } if (t.IsQuickAccessEnabledState.HasValue) { IsWebinarQuickAccessEnabled = t.IsQuickAccessEnabledState.Value; } });
                StatusQuickAccessChangedSubscriber = GetService<IEventAggregatorService>().WhenChanged<StatusQuickAccessChanged>().TakeWhile(c => this.IsLive).ObserveOn(SynchronizationContext.Current).Subscribe(t => { IsStatusQuickAccessEnabled = t.State; });
                // A null state is treated as false through GetValueOrDefault.
                PatchStateChangedSubscriber = GetService<IEventAggregatorService>().WhenChanged<PatchAvailableStateChanged>().TakeWhile(c => IsLive).ObserveOn(SynchronizationContext.Current).Subscribe(t => { IsNewPatchAvailable = t.State.GetValueOrDefault(); });
                this.GetService<INewsService>().CheckPeriodicallyForNewNews(this);
                this.GetService<IWebinarInfoService>().CheckPeriodicallyForNewNews(this);
                // The flags are seeded from the service and the stored user setting; the
                // subscriptions above only change them when events arrive.
                IsWebinarQuickAccessEnabled = this.GetService<IWebinarInfoService>().GetQuickAccessIconState(this);
                IsStatusQuickAccessEnabled = this.GetService<IUserSettingsService>().GetUserSettings<bool>(this, "IsStatusQuickAccessEnabled", "HybridShell");
                IsNotificationCenterQuickAccessEnabled = GetIsNotificationCenterQuickAccessEnabled();
                // The unread-notification subscription and its periodic polling are started only
                // for users with the notification center right; otherwise
                // IsNewNotificationAvailable keeps its default of false.
                if (IsNotificationCenterQuickAccessEnabled)
                {
                    UserLogUnreadMessagesSubscriber = GetService<IEventAggregatorService>().WhenChanged<UserLogUnreadMessagesChanged>().TakeWhile(c => IsLive).ObserveOn(SynchronizationContext.Current).Subscribe(t => { IsNewNotificationAvailable = t.UnreadMessagesAvailable; });
                    this.GetService<IUserLogService>().CheckPeriodicallyForUnreadMessages(this);
                }
                this.GetService<IModuleLauncherHintsService>().CheckPeriodicallyForUpdate(this);
                this.GetService<ICustomerFeedbackService>().CheckPeriodicallyForUpdate(this);
                // Every incoming chat message is added to ReceivedMessages. A hint is shown only
                // when no running chat center view has keyboard focus; its text ends in a tag
                // carrying the chat center startup id and the message's chat id.
                ReceivedMessagesSubscriber = GetService<IEventAggregatorService>().WhenChanged<ShowMessageCommand>().TakeWhile(c => IsLive).ObserveOn(SynchronizationContext.Current).Subscribe(t =>
                {
                    ReceivedMessages.Add(t);
                    // The cast requires each running chat center's ModuleView to be a
                    // FrameworkElement.
                    if (GetService<IModuleLifecycleSupervisorService>().GetRunningInstances(UniqueStartupId.ChatCenter).Any(x => ((FrameworkElement)x.ModuleView).IsKeyboardFocusWithin))
                    {
                        return;
                    }
                    GetService<IMessageService>().ShowHint(this, $"{t.SenderName}\nHat eine Nachricht geschickt.{Environment.NewLine}<uniquestartupid={UniqueStartupId.ChatCenter};{t.ChatId}/>");
                });
                // This subscription has no TakeWhile, so it stays active until Exit disposes it.
                // The local build version is always written to the registry. The displayed version
                // string and the patch message are updated only when the local build equals the
                // build found under the server cache path, and the blocking message appears only
                // for patches that are not DLL patches.
                PatchAppliedSubscriber = GetService<IEventAggregatorService>().WhenChanged<PatchApplied>().ObserveOn(SynchronizationContext.Current).Subscribe(t =>
                {
                    var currentClientVersionInfo = ClientVersionInfoFactory.GetClientVersionInfoLocal();
                    int buildVersionOnServer = ClientVersionInfoFactory.GetClientVersionInfoOnServer(this.GetGlobalModuleContext().LegacyContext.CachePath).ClientVersion;
                    string localVersionString = currentClientVersionInfo.ClientVersion.ToString();
                    RegistryAccess.SetWinnerValue(ShellRegistrySettings.RenbeviaVersion, localVersionString);
                    if (currentClientVersionInfo.ClientVersion == buildVersionOnServer)
                    {
                        this.RenbeviaVersionString = currentClientVersionInfo.DisplayMarketingVersion();
                        if (!t.IsDllPatch)
                        {
                            this.GetService<IMessageService>().ShowBlockingMessage(this, Renbevia.ModuleBase.Resources.InfoTexts.PatchInstalled);
                        }
                    }
                });
                // Startup launches, tab service setup and window state restore follow the
                // subscriptions; the window falls back to maximized when no state is restored.
                this.GetService<ILaunchModulesOnStartupService>().Initialize(this);
                this.GetService<ITabbedModuleService>().Initialize();
                this.GetService<IWindowStatePersistorService>().RestoreWindowState(null, owner, ShellInfrastructureConstants.MainHubId, System.Windows.WindowState.Maximized);

                // A missing tax service is handled like a missing licence by the null-conditional
                // and the false default. When licensed, a placeholder text is shown while a
                // background task queries the server version; the result is written back through
                // the dispatcher because the property is bound to the view. The task is not
                // awaited, so go-live does not wait for it.
                if (this.GetService<ITaxComfortService>()?.HasLicence(this) ?? false)
                {
                    this.TaxServerVersionString = Resources.ShellTexts.IsDetermined;
                    Task.Run(() =>
                    {
                        var version = this.GetService<ITaxComfortService>().GetStotaxServerVersion(this);
                        Helpers.GetDispatcher().Invoke(() =>
                        {
                            this.TaxServerVersionString = version;
                        });
                    });
                }
                else
                {
                    this.TaxServerVersionString = Resources.ShellTexts.NotInstalledText;
                }

                // These awaited steps run in order, and a failure in any of them skips the ones
                // after it, including UpdateTitle.
                await UpdateUnreadMessagesHint();

                await this.GetService<IPatchService>().IsNewPatchAvailableAsync(this);

                // Only produces a blocking error message when the server assembly is older than
                // the given minimum; go-live continues either way.
                AssureCorrectServerVersion(new Version(224, 50, 170, 221));

                this.UpdateTitle();
            }
            catch (Exception ex)
            {
                // Errors are only reported here, so a partly failed go-live still reaches the
                // version and survey steps below.
                ex.ShowExceptionIfNoCustomer();
            }
            // Runs whether or not the try block succeeded, so the displayed version and the
            // registry entry always reflect the local client build.
            this.RenbeviaVersionString = ClientVersionInfoFactory.GetClientVersionInfoLocal().DisplayMarketingVersion();
            string buildVersionString = ClientVersionInfoFactory.GetClientVersionInfoLocal().ClientVersion.ToString();
            RegistryAccess.SetWinnerValue(ShellRegistrySettings.RenbeviaVersion, buildVersionString);
            this.GetService<ICustomerFeedbackService>().LaunchSurveyIfConditionsAreMet(this, SurveyAppearance.AtStart);
        }

        /// <summary>
        /// Returns false for any user type other than Client without a server call. For clients,
        /// the notification center right is read through a cache call and its RECHT field is parsed
        /// as an integer: "0" gives false, "1" or "2" give true. A non-numeric value makes
        /// int.Parse throw, and the exception reaches the catch in HandleIsLiveChanged.
        /// </summary>
        private bool GetIsNotificationCenterQuickAccessEnabled()
        {
            var userType = StartupHelper.GetUserType(this);
            if (userType != UserType.Client)
            {
                return false;
            }
            var legacyContext = this.GetGlobalModuleContext().LegacyContext;

            dynamic result = CacheLegacyAccessHelpers.PerformCacheCommonResultCall("SYS.RECHTE.Basis.GetBenutzerRecht", legacyContext.JId, legacyContext.RenbeviaUserName, "BENACHRICHTUNGSCENTER");
            var right = int.Parse(result.RECHT.ToString());
            return right >= 1;
        }

        private void AssureCorrectServerVersion(Version compareVersion)
        {
            var currentVersion = CacheObjectSubstitute.Factory.ServerAssemblyInformations.Version;
            if (currentVersion < compareVersion)
            {
                this.GetService<IMessageService>().ShowBlockingMessage(this, $"Ihre Renbevia.Server.exe ist nicht aktuell. Min.: {compareVersion}  Ist: {currentVersion}. Bitte aktualisieren Sie diese. Unter Umständen muss auch der Dienst Renbevia.Dokumentenserver aktualisiert werden.", MessageIntention.Error);
            }
        }

        /// <summary>
        /// Asks the server for the unread chat count and throws on a cache error before parsing. A
        /// result that does not parse leaves the count at 0, so no entry is added. A count of 1
        /// adds the singular text, and 3 adds the plural text with 3 inserted. The entry uses empty
        /// strings and "-1" for the other constructor arguments.
        /// </summary>
        private async Task UpdateUnreadMessagesHint()
        {
            var legacyContext = this.GetService<IModuleService>().GetModuleContext(this).LegacyContext;
            string result = await CacheLegacyAccessHelpers.PerformCacheCallTransactionlessAsync("Extras.Chat.GetNumberOfUnreadMessages", legacyContext.JId);
            CacheLegacyAccessHelpers.ThrowOnCacheException<CacheCallException>(result);
            int.TryParse(CacheLegacyAccessHelpers.GetResultWithoutErrorInfo(result), out var numberOfUnreadMessages);
            if (numberOfUnreadMessages == 1)
            {
                this.ReceivedMessages.Add(new ShowMessageCommand(string.Empty, "-1", string.Empty, "Sie haben eine neue Nachricht.", DateTime.Now));
            }
            else if (numberOfUnreadMessages > 1)
            {
                this.ReceivedMessages.Add(new ShowMessageCommand(string.Empty, "-1", string.Empty, string.Format("Sie haben {0} neue Nachrichten.", numberOfUnreadMessages), DateTime.Now));
            }
        }
        #endregion

        #region properties
        public GlobalMandatorViewModel GlobalMandator
        {
            get { return globalMandatorValue; }
            set { this.SetProperty(ref globalMandatorValue, value); }
        }

        public EmployeeWithStateModel ActiveUser
        {
            get { return mActiveUserValue; }
            set { this.SetProperty(ref mActiveUserValue, value); }
        }

        public List<SelectableStatus> AvailableStatuses
        {
            get { return mAvailableStatusesValue; }
            set { this.SetProperty(ref mAvailableStatusesValue, value); }
        }

        /// <summary>
        /// This setter and the similar hand-written ones below assign and notify without comparing
        /// values, so every assignment raises PropertyChanged; the event args object is created on
        /// first use and reused afterwards.
        /// </summary>
        public string RenbeviaUserName
        {
            get { return renbeviaUserNameValue; }
            set
            {
                renbeviaUserNameValue = value;
                if (renbeviaUserNameChangedEventArgs == null)
                {
                    renbeviaUserNameChangedEventArgs = new PropertyChangedEventArgs("RenbeviaUserName");
                }
                this.NotifyPropertyChanged(renbeviaUserNameChangedEventArgs);
            }
        }
        private PropertyChangedEventArgs renbeviaUserNameChangedEventArgs;

        public string ConnectionName
        {
            get { return connectionNameValue; }
            set
            {
                connectionNameValue = value;
                if (connectionNameChangedEventArgs == null)
                {
                    connectionNameChangedEventArgs = new PropertyChangedEventArgs("ConnectionName");
                }
                this.NotifyPropertyChanged(connectionNameChangedEventArgs);
            }
        }
        private PropertyChangedEventArgs connectionNameChangedEventArgs;

        public string ServerName
        {
            get { return serverNameValue; }
            set
            {
                serverNameValue = value;
                if (serverNameChangedEventArgs == null)
                {
                    serverNameChangedEventArgs = new PropertyChangedEventArgs("ServerName");
                }
                this.NotifyPropertyChanged(serverNameChangedEventArgs);
            }
        }
        private PropertyChangedEventArgs serverNameChangedEventArgs;

        public ushort ServerPort
        {
            get { return serverPortValue; }
            set
            {
                serverPortValue = value;
                if (serverPortChangedEventArgs == null)
                {
                    serverPortChangedEventArgs = new PropertyChangedEventArgs("ServerPort");
                }
                this.NotifyPropertyChanged(serverPortChangedEventArgs);
            }
        }
        private PropertyChangedEventArgs serverPortChangedEventArgs;

        public string LicenseKey
        {
            get { return licenseKeyValue; }
            set
            {
                licenseKeyValue = value;
                if (licenseKeyChangedEventArgs == null)
                {
                    licenseKeyChangedEventArgs = new PropertyChangedEventArgs("LicenseKey");
                }
                this.NotifyPropertyChanged(licenseKeyChangedEventArgs);
            }
        }
        private PropertyChangedEventArgs licenseKeyChangedEventArgs;

        public string Licensee
        {
            get { return licenseeValue; }
            set
            {
                licenseeValue = value;
                if (licenseeChangedEventArgs == null)
                {
                    licenseeChangedEventArgs = new PropertyChangedEventArgs("Licensee");
                }
                this.NotifyPropertyChanged(licenseeChangedEventArgs);
            }
        }
        private PropertyChangedEventArgs licenseeChangedEventArgs;

        public string RenbeviaVersionString
        {
            get { return renbeviaVersionStringValue; }
            set
            {
                renbeviaVersionStringValue = value;
                if (renbeviaVersionStringChangedEventArgs == null)
                {
                    renbeviaVersionStringChangedEventArgs = new PropertyChangedEventArgs("RenbeviaVersionString");
                }
                this.NotifyPropertyChanged(renbeviaVersionStringChangedEventArgs);
            }
        }
        private PropertyChangedEventArgs renbeviaVersionStringChangedEventArgs;

        public string Title
        {
            get { return titleValue; }
            set { this.SetProperty(ref titleValue, value); }
        }

        public string TaxServerVersionString
        {
            get { return taxServerVersionStringValue; }
            set { SetProperty(ref taxServerVersionStringValue, value); }
        }

        /// <summary>
        /// Every assignment notifies, so setting IsLive to true again repeats the whole go-live
        /// setup in HandleIsLiveChanged, while setting it to false ends the TakeWhile subscriptions
        /// at their next event.
        /// </summary>
        public bool IsLive
        {
            get { return isLiveValue; }
            set
            {
                isLiveValue = value;
                if (isLiveChangedEventArgs == null)
                {
                    isLiveChangedEventArgs = new PropertyChangedEventArgs("IsLive");
                }
                this.NotifyPropertyChanged(isLiveChangedEventArgs);
            }
        }
        private PropertyChangedEventArgs isLiveChangedEventArgs;

        public bool IsNotificationCenterQuickAccessEnabled
        {
            get { return isNotificationCenterQuickAccessEnabledValue; }
            set { SetProperty(ref isNotificationCenterQuickAccessEnabledValue, value); }
        }

        public bool IsNewFeedAvailable
        {
            get { return isNewFeedAvailableValue; }
            set { this.SetProperty(ref isNewFeedAvailableValue, value); }
        }
        public bool IsNewPatchAvailable
        {
            get { return isNewPatchAvailableValue; }
            set { this.SetProperty(ref isNewPatchAvailableValue, value); }
        }

        public bool IsNewNotificationAvailable
        {
            get { return isNewNotificationAvailableValue; }
            set { this.SetProperty(ref isNewNotificationAvailableValue, value); }
        }

        public bool IsNewWebinarAvailable
        {
            get { return isNewWebinarAvailableValue; }
            set { this.SetProperty(ref isNewWebinarAvailableValue, value); }
        }

        public bool IsWebinarQuickAccessEnabled
        {
            get { return isWebinarQuickAccessEnabledValue; }
            set { this.SetProperty(ref isWebinarQuickAccessEnabledValue, value); }
        }

        public bool IsStatusQuickAccessEnabled
        {
            get { return mIsStatusQuickAccessEnabledValue; }
            set { this.SetProperty(ref mIsStatusQuickAccessEnabledValue, value); }
        }

        public ObservableCollection<ShowMessageCommand> ReceivedMessages
        {
            get { return receivedMessagesValue; }
            set { this.SetProperty(ref receivedMessagesValue, value); }
        }

        public ObservableCollection<IModuleLifecycleInfo> ModalWindows
        {
            get { return modalWindowsValue; }
            set { this.SetProperty(ref modalWindowsValue, value); }
        }
        #endregion
        #region commands
        /// <summary>
        /// The command is created on first access and the same instance is returned afterwards
        /// through the null-coalescing assignment.
        /// </summary>
        public ICommand ChangeGlobalMandatorCommand
        {
            get
            {
                return changeGobalMandatorCommandValue ?? (changeGobalMandatorCommandValue = new RelayCommand(ChangeGlobalMandator, CanChangeGlobalMandator));
            }
        }

        /// <summary>
        /// This check and the similar ones below disable the command once the shell has exited.
        /// </summary>
        public bool CanChangeGlobalMandator(object parameter)
        {
            return !this.HasExited;
        }

        /// <summary>
        /// A parameter that is not a boxed long becomes a null mandator number, which is passed on
        /// to the service as is. Only ShellException is caught and shown as a critical error; other
        /// exceptions propagate to the caller.
        /// </summary>
        public void ChangeGlobalMandator(object parameter)
        {
            try
            {
                var globalMandatorNumber = parameter as long?;
                this.GetService<IGlobalMandatorService>().ChangeGlobalMandator(Application.Current, globalMandatorNumber);
            }
            catch (ShellException ex)
            {
                this.GetService<Renbevia.Core.IMessageService>().ShowBlockingErrorMessage(this, ex.Message, ErrorSeverity.Critical);
            }
        }

        public ICommand ChangeGlobalMandatorWithProposalCommand
        {
            get
            {
                // The parameter is converted with as, so any non-long argument arrives as null.
                return changeGlobalMandatorWithProposalCommandValue ?? (changeGlobalMandatorWithProposalCommandValue = new RelayCommand((param => this.ChangeGlobalMandatorWithProposal(param as long?)), CanChangeGlobalMandatorWithProposal));
            }
        }
        public bool CanChangeGlobalMandatorWithProposal(object parameter)
        {
            return !this.HasExited;
        }
        public void ChangeGlobalMandatorWithProposal(long? proposedMandatorNumber)
        {
            try
            {
                var globalMandatorNumber = proposedMandatorNumber;
                this.GetService<IGlobalMandatorService>().ChangeGlobalMandator(Application.Current, globalMandatorNumber);
            }
            catch (ShellException ex)
            {
                var messageService = this.GetService<Renbevia.Core.IMessageService>();
                messageService.ShowBlockingErrorMessage(this, ex.Message, ErrorSeverity.Critical);
            }
        }

        public ICommand ChangeGlobalMandatorWithoutInteractionCommand
        {
            get
            {
                // The unboxing cast needs a boxed long; CanChangeGlobalMandatorWithoutInteraction
                // checks exactly that, so a boxed int or null also leaves the command disabled.
                return changeGlobalMandatorWithoutInteractionCommandValue ?? (changeGlobalMandatorWithoutInteractionCommandValue = new RelayCommand((param => this.ChangeGlobalMandatorWithoutInteraction((long)param)), CanChangeGlobalMandatorWithoutInteraction));
            }
        }
        public bool CanChangeGlobalMandatorWithoutInteraction(object parameter)
        {
            return !this.HasExited && parameter is long;
        }
        /// <summary>
        /// Uses the service's variant without interaction, with the application as context; error
        /// handling matches ChangeGlobalMandator.
        /// </summary>
        public void ChangeGlobalMandatorWithoutInteraction(long mandatorNumber)
        {
            try
            {
                this.GetService<IGlobalMandatorService>().ChangeGlobalMandatorWithoutInteraction(Application.Current, mandatorNumber);
            }
            catch (ShellException ex)
            {
                var messageService = this.GetService<Renbevia.Core.IMessageService>();
                messageService.ShowBlockingErrorMessage(this, ex.Message, ErrorSeverity.Critical);
            }
        }

        public ICommand RunModuleCommand
        {
            get
            {
                // The lambda unboxes the parameter as UniqueStartupId; CanRunModule disables the
                // command for null and for values that are not defined members of the enum.
                return runModuleCommandValue ?? (runModuleCommandValue = new RelayCommand((param => this.RunModule((UniqueStartupId)param)), CanRunModule));
            }
        }

        public bool CanRunModule(object parameter)
        {
            return parameter != null && Enum.IsDefined(typeof(UniqueStartupId), parameter);
        }

        /// <summary>
        /// Invalid is ignored. The lifecycle info is resolved first, so an unknown id is reported
        /// with a dedicated message and the module is never launched. A KeyNotFoundException from
        /// the launch reports the module's full name as critical, and a
        /// RecoverableModuleExecutionException is shown as a warning with its message. Other
        /// exceptions propagate to the caller.
        /// </summary>
        public void RunModule(UniqueStartupId uniqueStartupId)
        {
            if (uniqueStartupId == UniqueStartupId.Invalid)
            {
                return;
            }
            IModuleLifecycleSupervisorService lifecycleRegistrarService = GetService<IModuleLifecycleSupervisorService>();
            IModuleLifecycleInfoFactoryService lifecycleFactoryService = GetService<IModuleLifecycleInfoFactoryService>();
            // Determine Lifecycle Info first to yield a better error message if the type was not found
            IModuleLifecycleInfo lifecycleInfo = null;
            try
            {
                lifecycleInfo = lifecycleFactoryService.CreateLifecycleInfoForStartupId(uniqueStartupId);
            }
            catch (Exception ex) when (ex is System.Collections.Generic.KeyNotFoundException || ex is ArgumentException)
            {
                GetService<IMessageService>().ShowBlockingErrorMessage(this, Resources.ExceptionTexts.CouldNotLaunchModuleSinceStartupIdIsInvalid, ErrorSeverity.Critical);
                return;
            }

            try
            {
                lifecycleRegistrarService.LaunchModule(this, uniqueStartupId);
            }
            catch (KeyNotFoundException)
            {
                GetService<IMessageService>().ShowBlockingErrorMessage(this, string.Format(Resources.ExceptionTexts.CouldNotLaunchModule, lifecycleInfo.ModuleFullName), ErrorSeverity.Critical);
            }
            catch (RecoverableModuleExecutionException ex)
            {
                GetService<IMessageService>().ShowBlockingErrorMessage(this, string.Format(Resources.ExceptionTexts.RecoverableModuleExecutionError, lifecycleInfo.ModuleFullName, ex.Message), ErrorSeverity.Warning);
            }
        }

        public ICommand CloseModuleCommand
        {
            get
            {
                return closeModuleCommandValue ?? (closeModuleCommandValue = new RelayCommand(CloseModule, CanCloseModule));
            }
        }
        /// <summary>
        /// Only lifecycle infos can be closed, and the dashboard, the viewer and the module
        /// launcher are never closable through this command.
        /// </summary>
        private bool CanCloseModule(object parameter)
        {
            var lifecycleInfo = parameter as IModuleLifecycleInfo;
            return lifecycleInfo != null && lifecycleInfo.UniqueStartupId != UniqueStartupId.Dashboard && lifecycleInfo.UniqueStartupId != UniqueStartupId.RotphasenViewer && lifecycleInfo.UniqueStartupId != UniqueStartupId.ModuleLauncher;
        }
        public void CloseModule(object parameter)
        {
            // Only requests termination, so the module can still decline; removal from the tabs
            // happens later in the unregistration handler.
            GetService<IModuleLifecycleSupervisorService>().RequestModuleTermination(parameter as IModuleLifecycleInfo);
        }

        public ICommand RunChatCommand
        {
            get
            {
                // No CanExecute is given, so the command is always enabled and its parameter must
                // be a ShowMessageCommand for the cast to succeed.
                return runChatCommandValue ?? (runChatCommandValue = new RelayCommand(x => this.RunChat((ShowMessageCommand)x)));
            }
        }
        /// <summary>
        /// Launches the chat center for the message's chat id and then clears all received
        /// messages, not only the one that was opened.
        /// </summary>
        public void RunChat(ShowMessageCommand message)
        {
            this.GetService<IModuleLauncherService>().TriggerModuleLaunch(this, UniqueStartupId.ChatCenter, message.ChatId);
            this.ReceivedMessages.Clear();
        }

        public ICommand SetStatusCommand
        {
            get
            {
                return setStatusCommandValue ?? (setStatusCommandValue = new RelayCommand(SetStatus));
            }
        }
        /// <summary>
        /// Parameters that are not EmployeeStatus are ignored. The input dialog is prefilled with
        /// the status's current message, and an empty or cancelled input aborts without changes.
        /// The active user's additional status is carried over before the status is sent to the
        /// employee service and then mirrored locally into ActiveUser, which must be set at this
        /// point.
        /// </summary>
        public void SetStatus(object parameter)
        {
            if (!(parameter is EmployeeStatus selectedStatus))
            {
                return;
            }
            var message = this.GetService<IMessageService>().GetBlockingInput(
                this, "Neue Statusmeldung festlegen:", Renbevia.ModuleBase.Resources.Texts.TitleNewStatusMessage, selectedStatus.Message);
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            selectedStatus.Message = message;
            selectedStatus.AdditionalStatus = this.ActiveUser.Status.AdditionalStatus;
            var employeeService = this.GetService<IEmployeeService>();
            employeeService.SetStatus(this, this.ActiveUser.Id, selectedStatus);
            this.ActiveUser.Status = (EmployeeStatus)selectedStatus;
        }

        public ICommand UpdateTitleCommand
        {
            get
            {
                return updateTitleCommandValue ?? (updateTitleCommandValue = new RelayCommand((x) => this.UpdateTitle()));
            }
        }

        /// <summary>
        /// Builds the title from sections joined by " | ". The first section holds the user and
        /// connection, or only the connection when no user name is set. The server-side flags are
        /// queried only while IsLive. Example: a live client session on a developer machine without
        /// WebDAV yields "&lt;user/connection&gt; | ENTWICKLER | KEINWEBDAV" plus any further
        /// sections. Title is assigned only at the end, so an exception keeps the previous title.
        /// </summary>
        private void UpdateTitle()
        {
            try
            {
                var sections = new List<string>() { string.IsNullOrEmpty(RenbeviaUserName) ? String.Format(Resources.ShellTexts.MainWindowTitleWithoutUser, ConnectionName) : String.Format(Resources.ShellTexts.MainWindowTitle, RenbeviaUserName, ConnectionName) };
                if (IsLive)
                {
                    if (StartupHelper.GetUserType(this) == UserType.Server)
                    {
                        sections.Add("ASP");
                    }

                    if (CacheLegacyAccessHelpers.PerformCacheBooleanCall("SYS.STRG.ManagerIntern.isEntwicklungsstand"))
                    {
                        sections.Add("DBENTWICKLUNG");
                    }
                    if (CacheLegacyAccessHelpers.PerformCacheBooleanCall("SYS.STRG.ManagerIntern.isTestmachine"))
                    {
                        sections.Add("DBTESTMACHINE");
                    }
                    if (CacheLegacyAccessHelpers.PerformCacheBooleanCall("SYS.STRG.ManagerIntern.isReleaseCandiate"))
                    {
                        sections.Add("HÄNDLERUPDATE");
                    }

                    if (CacheLegacyAccessHelpers.PerformCacheBooleanCall("SYS.START.RenbeviaStart.IsArchivLizenz"))
                    {
                        sections.Add("!!! ARCHIVSYSTEM !!!");
                    }
                }
                if (Helpers.IsDeveloperMachine())
                {
                    sections.Add("ENTWICKLER");
                }
                if (Helpers.IsTestingMachine())
                {
                    sections.Add("TESTMACHINE");
                }
                // Only the exact registry value "1" adds the software rendering section.
                var disableHardwareRendering = Renbevia.Win32.RegistryAccess.GetWinnerValue(ShellRegistrySettings.DisableHardwareRendering);
                if (disableHardwareRendering == "1")
                {
                    sections.Add("SOFTWARERENDERING");
                }
                var dmsService = this.GetService<IDmsService>();
                if (!dmsService.DetermineWebDavIsActive(this, false))
                {
                    sections.Add("KEINWEBDAV");
                }
                // Shows the hours since the newest write time among the files in the application
                // folder; a newest file written 90 minutes ago gives "1.50 h". An empty folder
                // makes Max throw, and the catch below reports it.
                if (Helpers.IsInternal())
                {
                    var legacy = this.GetService<IModuleService>().GetModuleContext(this).LegacyContext;
                    var allFiles = Directory.GetFiles(legacy.RenbeviaApplicationPath).ToList();
                    DateTime maxDate = allFiles.Max(f => Directory.GetLastWriteTime(f));
                    sections.Add($"{(DateTime.Now - maxDate).TotalHours:0.00} h");
                }

                // The section uses the logging service's runtime type name in upper case and is
                // skipped for types whose names start with "Dummy" or "Master"; for example, a
                // type named FileLogger adds "FILELOGGER".
                var loggingServiceType = GetService<ILoggingService>().GetType().Name;
                if (!loggingServiceType.StartsWith("Dummy") && !loggingServiceType.StartsWith("Master"))
                {
                    sections.Add(loggingServiceType.ToUpper());
                }

                this.Title = String.Join(" | ", sections);
            }
            catch (Exception ex)
            {
                ex.ShowExceptionIfNoCustomer();
            }
        }

        public ICommand CloseAllRunningModulesCommand
        {
            get
            {
                return closeAllRunningModulesCommandValue ?? (closeAllRunningModulesCommandValue = new RelayCommand((param => this.CloseAllRunningModules()), (param => this.CanCloseAllRunningModules(param))));
            }
        }
        /// <summary>
        /// Always enabled, even after the shell has exited.
        /// </summary>
        public bool CanCloseAllRunningModules(object parameter)
        {
            return true;
        }
        public void CloseAllRunningModules()
        {
            // Terminates only tabbed modules; separate windows and processes are not affected.
            this.GetService<IModuleLifecycleSupervisorService>().TerminateAllTabbedModules();
        }

        public ICommand ShowLicenseOverviewCommand
        {
            get
            {
                return showLicenseOverviewCommandValue ?? (showLicenseOverviewCommandValue = new RelayCommand((param => this.ShowLicenseOverview()), (param => this.CanShowLicenseOverview(param))));
            }
        }
        public bool CanShowLicenseOverview(object parameter)
        {
            return !this.HasExited;
        }
        /// <summary>
        /// Launches through the supervisor directly, without the error handling RunModule adds.
        /// </summary>
        public void ShowLicenseOverview()
        {
            this.GetService<IModuleLifecycleSupervisorService>().LaunchModule(this, UniqueStartupId.LizenzUcf);
        }

        public ICommand RelogCommand
        {
            get
            {
                // The async lambda is passed to RelayCommand as a plain delegate, so relog runs
                // fire-and-forget from the command's point of view.
                return relogCommandValue ?? (relogCommandValue = new RelayCommand(async
                    param => await this.RelogAsync(), CanRelog));
            }
        }

        public bool CanRelog(
            object parameter)
        {
            return !this.HasExited;
        }

        /// <summary>
        /// Proceeds only if the base class allows an exit request. RequestExit can stop because of
        /// open file locks, modules that refuse to close or a feedback survey; only when HasExited
        /// is true afterwards is the application's relog queued on the dispatcher. Awaiting the
        /// dispatcher operation waits only until the queued Action returns, which for this async
        /// lambda is at its first incomplete await, not until the relog has finished.
        /// </summary>
        public async Task RelogAsync()
        {
            if (this.CanRequestExit(null))
            {
                this.RequestExit();
                if (this.HasExited)
                {
                    this.IsLive = false;
                    await System.Windows.Application.Current.Dispatcher.BeginInvoke(
                        new Action(async () => { await ((App)Application.Current).RelogAsync(); }),
                        DispatcherPriority.Normal);
                }
            }
        }

        public ICommand ExitCommand
        {
            get
            {
                return exitCommandValue ?? (exitCommandValue = new RelayCommand((param => this.Exit()), this.CanExit));
            }
        }

        /// <summary>
        /// Also disabled while an exit is in progress, matching the guard in Exit.
        /// </summary>
        public bool CanExit(object parameter)
        {
            return !this.HasExited && !this.IsExiting;
        }
        /// <summary>
        /// Terminates every running instance without asking, unlike RequestExit, and terminates the
        /// tax service only if it is registered. It then detaches the supervisor handlers and
        /// disposes all stored subscriptions. Setting IsExiting first makes re-entrant calls return
        /// at the guard. HasExited and IsLive are set last; the IsLive assignment notifies and
        /// HandleIsLiveChanged returns immediately for false.
        /// </summary>
        public void Exit()
        {
            if (this.HasExited || this.IsExiting)
            {
                return;
            }

            this.IsExiting = true;
            var lifecycleSuperivorService = this.GetService<IModuleLifecycleSupervisorService>();
            IList<IModuleLifecycleInfo> runningInstances = lifecycleSuperivorService.GetRunningInstances();
            foreach (var instance in runningInstances)
            {
                lifecycleSuperivorService.TerminateModule(instance);
            }
            if (this.HasService<ITaxComfortService>())
            {
                this.GetService<ITaxComfortService>().Terminate(true);
            }
            lifecycleSuperivorService.InstanceRegistered -= HybridShellMainViewModel_InstanceRegistered;
            lifecycleSuperivorService.InstanceUnregistered -= HybridShellMainViewModel_InstanceUnregistered;

            // The is-pattern also serves as the null check, so subscriptions never created, such
            // as the notification one for users without the right, are skipped.
            if (this.openModuleSubscribe is IDisposable openModuleDisposable)
            {
                openModuleDisposable.Dispose();
            }
            this.openModuleSubscribe = null;

            if (this.WebinarStateChangedSubscriber is IDisposable webinarDisposable)
            {
                webinarDisposable.Dispose();
            }
            this.WebinarStateChangedSubscriber = null;

            if (this.StatusQuickAccessChangedSubscriber is IDisposable statusQuickAccessDisposable)
            {
                statusQuickAccessDisposable.Dispose();
            }
            this.StatusQuickAccessChangedSubscriber = null;

            if (this.NewsStateChangedSubscriber is IDisposable newsDisposable)
            {
                newsDisposable.Dispose();
            }
            this.NewsStateChangedSubscriber = null;
            if (this.PatchStateChangedSubscriber is IDisposable patchDisposable)
            {
                patchDisposable.Dispose();
            }
            this.PatchStateChangedSubscriber = null;
            if (this.UserLogUnreadMessagesSubscriber is IDisposable userLogUnreadMessagesDisposable)
            {
                userLogUnreadMessagesDisposable.Dispose();
            }
            this.UserLogUnreadMessagesSubscriber = null;
            if (this.ReceivedMessagesSubscriber is IDisposable receivedMessagesDisposable)
            {
                receivedMessagesDisposable.Dispose();
            }
            this.ReceivedMessagesSubscriber = null;
            if (this.PatchAppliedSubscriber is IDisposable patchAppliedDisposable)
            {
                patchAppliedDisposable.Dispose();
            }
            this.PatchAppliedSubscriber = null;

            if (this.GlobalMandatorChangedSubscriber is IDisposable globalMandatorChangedSubscriberDisposable)
            {
                globalMandatorChangedSubscriberDisposable.Dispose();
            }
            this.GlobalMandatorChangedSubscriber = null;

            if (this.ChangeLoggingSubscriber is IDisposable changeLoggingDisposable)
            {
                changeLoggingDisposable.Dispose();
            }
            this.ChangeLoggingSubscriber = null;

            if (this.RelogSubscriber is IDisposable relogSubscriberDisposable)
            {
                relogSubscriberDisposable.Dispose();
            }
            this.RelogSubscriber = null;

            this.HasExited = true;
            this.IsLive = false;
        }

        /// <summary>
        /// Performs an orderly shutdown in which modules may refuse, and calls Exit only when
        /// nothing blocks. Each running instance is handled by its lifecycle service type. Any
        /// refusal in the tabbed branch or a ticking timer module aborts the request at once.
        /// Separate processes that are still active and modules that decline termination are
        /// collected and reported together. HasExited stays false whenever the request is
        /// abandoned, so callers such as RelogAsync can test it afterwards.
        /// </summary>
        public override void RequestExit()
        {
            if (this.HasExited || this.IsExiting)
            {
                return;
            }

            // Open WebDAV locks are checked before any module is touched, so declining here leaves
            // every module running.
            if (AssureNoMoreFileLocks() == false)
            {
                return;
            }

            var lifecycleSuperivorService = this.GetService<IModuleLifecycleSupervisorService>();
            IList<IModuleLifecycleInfo> runningInstances = lifecycleSuperivorService.GetRunningInstances();
            IList<IModuleLifecycleInfo> runningProcessInstances = new List<IModuleLifecycleInfo>();
            IModuleContext templeModuleContext = this.GetGlobalModuleContext();

            // With no running instances the loop is skipped and only the survey check at the end
            // can postpone Exit.
            if (runningInstances != null && runningInstances.Count > 0)
            {
                foreach (IModuleLifecycleInfo module in runningInstances)
                {
                    // Standard tabbed modules are brought to the front so that any termination
                    // prompt is shown over the right tab; a refusal aborts the whole exit
                    // immediately, and an accepted request is followed by an explicit termination.
                    if (module.LifecycleServiceType == typeof(StandardModuleLifecycleService))
                    {
                        this.GetService<ITabbedModuleService>().ActivateTabbedModule(module);
                        //First request termination of tabbed modules, then terminate. Internal cache calls will abort otherwise
                        if (lifecycleSuperivorService.RequestModuleTermination(module) == false)
                        {
                            this.HasExited = false;
                            return;
                        }
                        lifecycleSuperivorService.TerminateModule(module);
                        continue;
                    }
                    else if (module.RunsInSeparateProcess && module.LifecycleServiceType != typeof(RenbeviaTimerLifecycleService))
                    {
                        // For these two module types, an empty or "0" registry value under the
                        // module's window handle key ends the module without asking; any other
                        // value falls through to the checks below.
                        if (module.LifecycleServiceType == typeof(ClosingEntryAccountingLifecycleService) || module.LifecycleServiceType == typeof(BankEntryAllocationLifecycleService))
                        {
                            var runningStateWinnerRegistryKey = RegistryAccess.GetWinnerValue(module.WindowHandleKey);
                            if (string.IsNullOrWhiteSpace(runningStateWinnerRegistryKey) || runningStateWinnerRegistryKey.Equals("0"))
                            {
                                lifecycleSuperivorService.TerminateModule(module);
                                continue;
                            }
                        }
                        // An accepted termination request moves on to the next module; a refusal
                        // falls through to the process check, so the still running process is
                        // listed as blocking.
                        if (module.LifecycleServiceType == typeof(RenbeviaTnaAppLifecycleService))
                        {
                            if (lifecycleSuperivorService.RequestModuleTermination(module))
                            {
                                continue;
                            }
                            //Wenn der Nutzer den Beenden Vorgang abbricht, dann wollen wir TNA anzeigen
                        }
                        // Handled like the case above, with the instance registered first when it
                        // has no instance id so that it can appear in the blocking list or be
                        // removed from the view.
                        if (module.LifecycleServiceType == typeof(OfficeManagerLifecycleService))
                        {
                            //if a process has no instance id, it will never be added to remaining module or removed from the view itself.
                            if (lifecycleSuperivorService.GetInstanceId(module) == null)
                            {
                                lifecycleSuperivorService.RegisterInstance(module, null);
                            }
                            //Wenn der Nutzer den Beenden Vorgang abbricht, dann wollen wir die neue Büromanager anzeigen
                            if (lifecycleSuperivorService.RequestModuleTermination(module))
                            {
                                continue;
                            }
                        }
                        // Without a process id the module is neither terminated nor treated as
                        // blocking.
                        if (module.ProcessId == null)
                        {
                            // continue with next module
                            continue;
                        }
                        ClientServiceManager.Current.GetService<ILoggingService>().Log($"Teste Zugriff auf {module.ModuleFullName}");
                        // Only a definite true from the process check blocks the exit; null or
                        // false lets the module pass silently.
                        var processActive = LegacyInstanceHelper.IsProcessActive(module.ProcessId);
                        if (processActive != null && processActive.Value)
                        {
                            runningProcessInstances.Add(module);
                        }
                        continue;
                    }
                    else
                    {
                        // this case covers all running programms and MUST NOT be executed, if separate running programms are processed later
                        // this case includes also some child processes of running programs, e.h. Kontosaldo which is a child process of Kontoauszug, but runs in the same process
                        if (module.RunsInSeparateProcess && module.LifecycleServiceType == typeof(RenbeviaTimerLifecycleService) && templeModuleContext != null)
                        {
                            if (templeModuleContext.LegacyContext?.CacheFactory != null)
                            {
                                if (RenbeviaTimerLifecycleService.IsTicking(module))
                                {
                                    // Shows a message and brings the timer module's window forward
                                    // before aborting the exit.
                                    System.Windows.MessageBox.Show(Resources.ExceptionTexts.CannotExitBecauseOfRunningRenbeviaTimerModule, Resources.ShellTexts.ShutdownBlockedByProcessesMessageTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    LegacyInstanceHelper.ActivateExistingInstanceWindow(module);
                                    this.HasExited = false;
                                    return;
                                }
                                continue;
                            }
                        }
                    }

                    // A declined termination request is collected and reported with the separate
                    // processes below instead of aborting immediately.
                    if (lifecycleSuperivorService.RequestModuleTermination(module) == false)
                    {
                        runningProcessInstances.Add(module);
                        continue;
                    }
                }

                // Reports all blocking modules in one message, their short names separated by a
                // comma and a line break, and activates the window of the first one before
                // abandoning the exit.
                if (runningProcessInstances.Count > 0)
                {
                    IList<string> runningProcessInstancesNames = new List<string>();
                    runningProcessInstances.ToList().ForEach(module =>
                    {
                        runningProcessInstancesNames.Add(module.ModuleShortName);
                    });
                    System.Windows.MessageBox.Show(string.Format(Resources.ExceptionTexts.CannotExitBecauseOfRunningSeparateProcessModules, string.Join(",\r\n", runningProcessInstancesNames)), Resources.ShellTexts.ShutdownBlockedByProcessesMessageTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    LegacyInstanceHelper.ActivateExistingInstanceWindow(runningProcessInstances.First());
                    this.HasExited = false;
                    return;
                }
                if (this.GetService<ICustomerFeedbackService>().LaunchSurveyIfConditionsAreMet(this, SurveyAppearance.OnClose))
                {
                    // Customer feedback dialog got launched. Don't close program yet. Close must be requested once customer feeback dialog is closed
                    this.HasExited = false;
                    return;
                }
                // Exit terminates whatever is still registered as running after the requests
                // above.
                this.Exit();
                return;
            }

            if (this.GetService<ICustomerFeedbackService>().LaunchSurveyIfConditionsAreMet(this, SurveyAppearance.OnClose))
            {
                // Customer feedback dialog got launched. Don't close program yet. Close must be requested once customer feeback dialog is closed
                this.HasExited = false;
                return;
            }
            this.Exit();
        }

        /// <summary>
        /// Returns true when the exit may continue. It always returns true when not live or when
        /// WebDAV is inactive. Otherwise the lock owner is derived from the context's JId with each
        /// "=" replaced by a backslash. Locks whose owner contains that text are listed by file
        /// name, and the user is asked with No as default; only Yes allows the exit. Any exception
        /// is reported and the exit is allowed.
        /// </summary>
        private bool AssureNoMoreFileLocks()
        {
            try
            {
                if (!this.IsLive)
                {
                    return true;
                }

                if (!this.GetService<IDmsService>().DetermineWebDavIsActive(this, false))
                {
                    return true;
                }

                var module = this.GetGlobalModuleContext();
                var lockOwner = module.LegacyContext.JId.Replace("=", "\\");
                var allLocks = this.GetService<IWebDavLoggingService>().GetLocks(this);

                // The query is lazy, so it runs once for Any and again when the names are joined
                // into the message; each name is taken from a fixed offset past the last slash or
                // backslash of the lock path.
                var ownedLocks = allLocks.Where(x => x.Owner.Contains(lockOwner)).Select(x =>
                {
                    var fileNameIndex = x.Path.LastIndexOfAny(new[] { '\\', '/' });
                    var fileName = x.Path.Substring(fileNameIndex + 12);
                    return fileName;
                });

                if (ownedLocks.Any())
                {
                    var message = $"Sie haben noch die folgenden Datei(en) im Zugriff:{Environment.NewLine} - {string.Join(Environment.NewLine + " - ", ownedLocks)}{Environment.NewLine}"
                        + $"Für geöffnetet Datei ohne Anmeldung gelten die folgenden Einschränkungen:{Environment.NewLine} - eine Speicherung ist nicht möglich{Environment.NewLine} - die Datei ist gesperrt, bis der Lock freigegeben wird{Environment.NewLine} - Speicherrückfragen von Office-Anwendungen funktionieren u.U. nicht mehr{Environment.NewLine}"
                        + "Möchten Sie sich trotzdem abmelden, ohne die Datei(en) vorher zu schließen?";
                    return this.GetService<IMessageService>().GetBlockingYesNoFeedback(this, message, FeedbackMessageIntention.Question, DefaultButton.No);
                }
            }
            catch (Exception ex)
            {
                ex.ShowExceptionIfNoCustomer();
            }

            return true;
        }

        /// <summary>
        /// The collection is changed through the dispatcher at Background priority, so additions
        /// happen on the dispatcher thread whatever thread raised the event. Only modal instances
        /// that are not tabbed are tracked.
        /// </summary>
        private void HybridShellMainViewModel_InstanceRegistered(object sender, ModuleRegistrationEventArgs e)
        {
            Helpers.GetDispatcher().BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // For future use, it just was easier to see quick results with this one
                if (e.LifecycleInfo.IsModal && !e.LifecycleInfo.IsTabbed)
                {
                    this.ModalWindows.Add(e.LifecycleInfo);
                }
            }));
        }
        /// <summary>
        /// Tabbed instances are removed from the tab service and modal ones from ModalWindows;
        /// removing an instance that was never added leaves the collection unchanged.
        /// </summary>
        private void HybridShellMainViewModel_InstanceUnregistered(object sender, ModuleRegistrationEventArgs e)
        {
            Helpers.GetDispatcher().BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (e.LifecycleInfo.IsTabbed)
                {
                    this.GetService<ITabbedModuleService>().RemoveRunningModule(e.LifecycleInfo);
                }
                else if (e.LifecycleInfo.IsModal)
                {
                    // For future use, it just was easier to see quick results with this one
                    this.ModalWindows.Remove(e.LifecycleInfo);
                }
            }));
        }

        /// <summary>
        /// Refreshes the recent-mandator jump list, then the employee cache (see the inline
        /// reason), and only then reads the current employee and available statuses so they come
        /// from the refreshed cache. The returned task is the global mandator update, which the
        /// GlobalMandatorChanged subscription awaits.
        /// </summary>
        private Task UpdateGlobalMandatorInformation(IModuleContext moduleContext)
        {
            this.GetService<IJumpListService>().UpdateRecentMandatorList(this);
            ClientServiceManager.Current.GetService<IEmployeeService>().Update(this); //Refresh cache, since login OR service could have changed (ALL for license, or default for initial login)
            this.ActiveUser = this.GetService<IEmployeeService>().GetCurrentEmployee(this);
            this.AvailableStatuses = this.GetService<IEmployeeService>().GetAvailableStatuses(this);
            return GlobalMandator.UpdateGlobalMandator();
        }

        /// <summary>
        /// The global context is the one registered for the application object rather than for this
        /// view model.
        /// </summary>
        private IModuleContext GetGlobalModuleContext()
        {
            return this.GetService<IModuleService>().GetModuleContext(Application.Current);
        }

        /// <summary>
        /// For the DMS viewer the serialized data is a JSON string array. Each non-empty entry is
        /// split on a control-character separator, and its first two parts are resolved to a
        /// DmsFileModel, so an entry with fewer parts throws and ends the whole request. All other
        /// modules receive the serialized data unchanged. In both cases the main window is
        /// activated after the launch is triggered, and any exception is shown as a warning.
        /// </summary>
        private void OpenModule(UniqueStartupId moduleKey, string serializedData)
        {

            try
            {
                IModuleLauncherService moduleLauncherService = this.GetService<IModuleLauncherService>();

                if (moduleKey == UniqueStartupId.DmsViewer)
                {
                    string[] files = (string[])JsonConvert.DeserializeObject(serializedData, typeof(string[]));
                    List<DmsFileModel> dmsFiles = new List<DmsFileModel>();
                    foreach (string file in files)
                    {
                        if (!string.IsNullOrEmpty(file))
                        {
                            string[] filedata = file.Split(new char[] { '\x0016' });
                            // A fresh object per file is registered as a view model with the
                            // global context and a private global DMS context, so the file service
                            // has a context to resolve the file against.
                            var viewModel = new object();
                            var legacyContext = this.GetGlobalModuleContext();
                            this.GetService<IModuleService>().RegisterViewModel(viewModel, legacyContext);
                            this.GetService<IDmsService>().RegisterPrivateContextToViewModel(viewModel, ProgramType.Global, false);
                            var dmsFile = this.GetService<IDmsFileService>().GetDmsFileModel(viewModel, filedata[0], filedata[1]);
                            dmsFiles.Add(dmsFile);
                        }
                    }
                    moduleLauncherService.TriggerModuleLaunch(Application.Current, moduleKey, dmsFiles);
                    Application.Current.MainWindow.Activate();
                }
                else
                {
                    moduleLauncherService.TriggerModuleLaunch(Application.Current, moduleKey, serializedData);
                    Application.Current.MainWindow.Activate();
                }
            }
            catch (Exception e)
            {
                this.GetService<IMessageService>().ShowBlockingErrorMessage(this, e.Message, ErrorSeverity.Warning);
            }
        }
        #endregion
    }
}
