/*
 * Runs the login step of the shell. The user picks a server connection and the client version is
 * checked. The client then connects to the database server through a COM factory and a SOAP probe,
 * and the environment, installation code and license are checked. The user is logged in by
 * password or single sign-on, and system parameters are loaded into the shared module context and
 * the main view model. LoginAsync is the central path, while EnsureServerConnectionAsync and
 * HandleLoginReturnValue hold most of the branching, including offers to start or restart local
 * Windows services. Connection editing and password change are separate modes whose flags gate
 * each other and the login through the Can* methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.CSharp.RuntimeBinder;
using Renbevia.Connection;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;
using Renbevia.LegacyInfrastructure.Resources;
using Renbevia.ModuleCore.DependencyPropertyResolvers;
using Renbevia.ShellInfrastructure;
using Renbevia.Win32;
using Helpers = Renbevia.Core.Helpers;
using HybridShell.Resources;
using Renbevia.ShellInfrastructure.Resources;
using ShellTexts = HybridShell.Resources.ShellTexts;
using System.Security.Cryptography;
using System.Text;
using CacheObjectSubstitute;
using HybridShell.RenbeviaStartWebService;
using System.Reactive.Linq;

namespace HybridShell
{
public class LoginViewModel : ViewModelBase
{
    #region Field and properties

    /// <summary>
    /// Password captured when a change starts, either by ChangePasswordCommand or by
    /// HandleLoginReturnValue on an expiry code. SaveNewPassword sends it as the old password, and
    /// CanSaveNewPassword stays false while it is null.
    /// </summary>
    private string oldPasswordForPasswordChange;

    /// <summary>
    /// Cast from the constructor argument. LoginUser and GetSystemInformationFromDatabase copy
    /// user, server and license values into it, and LogoutUser clears them again.
    /// </summary>
    private HybridShellMainViewModel hybridShellMainViewModel;

    private List<ushort> availablePortsValue;

    /// <summary>
    /// Filled once in the constructor from GetAvailablePorts.
    /// </summary>
    public List<ushort> AvailablePorts
    {
        get => this.availablePortsValue;
        set => this.SetProperty(ref this.availablePortsValue, value);
    }

    private string usernameValue;

    /// <summary>
    /// Each notifying property keeps its PropertyChangedEventArgs in a field created on first use,
    /// so repeated assignments reuse one instance. These setters raise the event on every
    /// assignment, even when the value does not change.
    /// </summary>
    private System.ComponentModel.PropertyChangedEventArgs usernameChangedEventArgs;

    public string Username
    {
        get => this.usernameValue;
        set
        {
            this.usernameValue = value;
            this.NotifyPropertyChanged(
                this.usernameChangedEventArgs ?? (this.usernameChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("Username")));
        }
    }

    private string passwordValue;

    private System.ComponentModel.PropertyChangedEventArgs passwordChangedEventArgs;

    public string Password
    {
        get => this.passwordValue;
        set
        {
            this.passwordValue = value;
            this.NotifyPropertyChanged(
                this.passwordChangedEventArgs ??
                (this.passwordChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("Password")));
        }
    }

    private string ssoLoginTokenValue;

    private System.ComponentModel.PropertyChangedEventArgs ssoLoginTokenChangedEventArgs;

    /// <summary>
    /// Set only for the duration of an SSO attempt in HandleSsoAsync and read by LoginUser when
    /// IsPerformingSso is true; HandleSsoAsync resets it to null afterwards.
    /// </summary>
    public string SsoLoginToken
    {
        get => this.ssoLoginTokenValue;
        set
        {
            this.ssoLoginTokenValue = value;
            this.NotifyPropertyChanged(
                this.ssoLoginTokenChangedEventArgs ??
                (this.ssoLoginTokenChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("SsoLoginToken")));
        }
    }

    private bool isPerformingLoginValue;

    private System.ComponentModel.PropertyChangedEventArgs isPerformingLoginChangedEventArgs;

    /// <summary>
    /// True while LoginAsync runs. CanLogin and CanEditConnections read it to block a second start
    /// and editing, and LoginAsync resets it in its finally block.
    /// </summary>
    public bool IsPerformingLogin
    {
        get => this.isPerformingLoginValue;
        set
        {
            this.isPerformingLoginValue = value;
            this.NotifyPropertyChanged(
                this.isPerformingLoginChangedEventArgs ?? (this.isPerformingLoginChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("IsPerformingLogin")));
        }
    }

    private string newPasswordValue;

    private System.ComponentModel.PropertyChangedEventArgs newPasswordChangedEventArgs;

    public string NewPassword
    {
        get => this.newPasswordValue;
        set
        {
            this.newPasswordValue = value;
            this.NotifyPropertyChanged(
                this.newPasswordChangedEventArgs ?? (this.newPasswordChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("NewPassword")));
        }
    }

    private string repeatedNewPasswordValue;

    private System.ComponentModel.PropertyChangedEventArgs repeatedNewPasswordChangedEventArgs;

    public string RepeatedNewPassword
    {
        get => this.repeatedNewPasswordValue;
        set
        {
            this.repeatedNewPasswordValue = value;
            this.NotifyPropertyChanged(
                this.repeatedNewPasswordChangedEventArgs ?? (this.repeatedNewPasswordChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("RepeatedNewPassword")));
        }
    }

    private bool hasExitedValue;

    private System.ComponentModel.PropertyChangedEventArgs hasExitedChangedEventArgs;

    /// <summary>
    /// LoginAsync and Repair set it to mark an attempt as finished; once it is true, CanLogin
    /// refuses any further login. Paths that should allow another attempt leave it false or set it
    /// to false.
    /// </summary>
    public bool HasExited
    {
        get => this.hasExitedValue;
        private set
        {
            this.hasExitedValue = value;
            this.NotifyPropertyChanged(
                this.hasExitedChangedEventArgs ?? (this.hasExitedChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("HasExited")));
        }
    }

    private bool isLoggedInValue;

    private System.ComponentModel.PropertyChangedEventArgs isLoggedInChangedEventArgs;

    /// <summary>
    /// Only LoginAsync sets this to true, after every check and the server update step passed.
    /// RestrictRenbeviaMenu does nothing while it is false.
    /// </summary>
    public bool IsLoggedIn
    {
        get => this.isLoggedInValue;
        private set
        {
            this.isLoggedInValue = value;
            this.NotifyPropertyChanged(
                this.isLoggedInChangedEventArgs ?? (this.isLoggedInChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("IsLoggedIn")));
        }
    }

    private List<ServerConnection> availableConnectionsValue;

    public List<ServerConnection> AvailableConnections
    {
        get => this.availableConnectionsValue;
        set => this.SetProperty(ref this.availableConnectionsValue, value);
    }

    /// <summary>
    /// Working copy built by CloneAvailableConnectionsForEdit while IsInEditMode is true.
    /// SaveServerChanges adopts it as AvailableConnections, CancelEditMode discards it, and both
    /// then set it to null.
    /// </summary>
    private List<ServerConnection> availableConnectionsForEditValue;

    public List<ServerConnection> AvailableConnectionsForEdit
    {
        get => this.availableConnectionsForEditValue;
        set => this.SetProperty(ref this.availableConnectionsForEditValue, value);
    }

    private ServerConnection selectedConnectionValue;

    private System.ComponentModel.PropertyChangedEventArgs selectedConnectionChangedEventArgs;

    public ServerConnection SelectedConnection
    {
        get => this.selectedConnectionValue;
        set
        {
            this.selectedConnectionValue = value;
            this.NotifyPropertyChanged(
                this.selectedConnectionChangedEventArgs ?? (this.selectedConnectionChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("SelectedConnection")));
        }
    }

    private ServerConnection selectedConnectionForEditValue;

    private System.ComponentModel.PropertyChangedEventArgs selectedConnectionForEditChangedEventArgs;

    /// <summary>
    /// Points into AvailableConnectionsForEdit, not AvailableConnections, so after
    /// SaveServerChanges the selected entry belongs to the adopted list.
    /// </summary>
    public ServerConnection SelectedConnectionForEdit
    {
        get => this.selectedConnectionForEditValue;
        set
        {
            this.selectedConnectionForEditValue = value;
            this.NotifyPropertyChanged(
                this.selectedConnectionForEditChangedEventArgs ?? (this.selectedConnectionForEditChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("SelectedConnectionForEdit")));
        }
    }

    private string statusTextValue;

    public string StatusText
    {
        get => this.statusTextValue;
        set => this.SetProperty(ref this.statusTextValue, value);
    }

    private bool isInEditModeValue;

    private System.ComponentModel.PropertyChangedEventArgs isInEditModeChangedEventArgs;

    public bool IsInEditMode
    {
        get => this.isInEditModeValue;
        private set
        {
            this.isInEditModeValue = value;
            this.NotifyPropertyChanged(
                this.isInEditModeChangedEventArgs ?? (this.isInEditModeChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("IsInEditMode")));
        }
    }

    private bool isChangingPasswordValue;

    private System.ComponentModel.PropertyChangedEventArgs isChangingPasswordChangedEventArgs;

    public bool IsChangingPassword
    {
        get => this.isChangingPasswordValue;
        set
        {
            this.isChangingPasswordValue = value;
            this.NotifyPropertyChanged(
                this.isChangingPasswordChangedEventArgs ?? (this.isChangingPasswordChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("IsChangingPassword")));
        }
    }

    private string passwordPolicyInfoValue;

    private System.ComponentModel.PropertyChangedEventArgs passwordPolicyInfoChangedEventArgs;

    public string PasswordPolicyInfo
    {
        get => this.passwordPolicyInfoValue;
        set
        {
            this.passwordPolicyInfoValue = value;
            this.NotifyPropertyChanged(
                this.passwordPolicyInfoChangedEventArgs ?? (this.passwordPolicyInfoChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("PasswordPolicyInfo")));
        }
    }

    private bool isPerformingSsoValue;

    private System.ComponentModel.PropertyChangedEventArgs isPerformingSsoChangedEventArgs;

    public bool IsPerformingSso
    {
        get => this.isPerformingSsoValue;
        set
        {
            this.isPerformingSsoValue = value;
            this.NotifyPropertyChanged(
                this.isPerformingSsoChangedEventArgs ?? (this.isPerformingSsoChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("IsPerformingSso")));
        }
    }

    private bool hasFixedConnectionOnlyValue;

    private System.ComponentModel.PropertyChangedEventArgs hasFixedConnectionOnlyChangedEventArgs;

    /// <summary>
    /// Read here only by CanEditConnections, where true disables connection editing.
    /// </summary>
    public bool HasFixedConnectionOnly
    {
        get => this.hasFixedConnectionOnlyValue;
        set
        {
            this.hasFixedConnectionOnlyValue = value;
            this.NotifyPropertyChanged(
                this.hasFixedConnectionOnlyChangedEventArgs ?? (this.hasFixedConnectionOnlyChangedEventArgs =
                    new System.ComponentModel.PropertyChangedEventArgs("HasFixedConnectionOnly")));
        }
    }

    private bool isTopMostValue;

    /// <summary>
    /// Starts true in the constructor and can be changed while LoginAsync runs by
    /// UpdateLoginProperties events.
    /// </summary>
    public bool IsTopMost
    {
        get => this.isTopMostValue;
        set => this.SetProperty(ref this.isTopMostValue, value);
    }

    #region Commands

    private RelayCommand editConnectionsCommandValue;

    public ICommand EditConnectionsCommand
    {
        get
        {
            // Each command is created on first access and cached in its field, so bindings always
            // receive the same instance.
            return this.editConnectionsCommandValue ??
                   (this.editConnectionsCommandValue = new RelayCommand(param => { this.EditConnections(); }, param =>
                   { return this.CanEditConnections(param); }));
        }
    }

    private RelayCommand changePasswordCommandValue;

    public ICommand ChangePasswordCommand
    {
        get
        {
            // Copies the current Password into oldPasswordForPasswordChange before ChangePassword
            // runs. SaveNewPassword later submits that copy as the old password.
            return this.changePasswordCommandValue ??
                   (this.changePasswordCommandValue = new RelayCommand(param => { this.oldPasswordForPasswordChange = this.Password; this.ChangePassword(); }, param =>
                   { return this.CanChangePassword(param); }));
        }
    }

    private RelayCommand saveServerChangesCommandValue;

    public ICommand SaveServerChangesCommand
    {
        get
        {
            return this.saveServerChangesCommandValue ??
                   (this.saveServerChangesCommandValue = new RelayCommand(param => { this.SaveServerChanges(); }, param => { return this.CanSaveServerChanges(param); }));
        }
    }

    private RelayCommand saveNewPasswordCommandValue;

    public ICommand SaveNewPasswordCommand
    {
        get
        {
            return this.saveNewPasswordCommandValue ??
                   (this.saveNewPasswordCommandValue =
                       new RelayCommand(param => { this.SaveNewPassword(); }, param => { return this.CanSaveNewPassword(param); }));
        }
    }

    private RelayCommand cancelEditModeCommandValue;

    public ICommand CancelEditModeCommand
    {
        get
        {
            return this.cancelEditModeCommandValue ??
                   (this.cancelEditModeCommandValue = new RelayCommand(param => { this.CancelEditMode(); }, param =>
                   { return this.CanCancelEditMode(param); }));
        }
    }

    private RelayCommand cancelPasswordChangeCommandValue;

    public ICommand CancelPasswordChangeCommand
    {
        get
        {
            return this.cancelPasswordChangeCommandValue ??
                   (this.cancelPasswordChangeCommandValue =
                       new RelayCommand(param => { this.CancelPasswordChange(param); }, param => { return this.CanCancelPasswordChange(param); }));
        }
    }

    private RelayCommand repairCommandValue;

    public ICommand RepairCommand
    {
        // Uses the method groups directly. CanRepair returns true, so this command is enabled in
        // every state.
        get { return this.repairCommandValue ?? (this.repairCommandValue = new RelayCommand(Repair, CanRepair)); }
    }

    private RelayCommand loginCommandValue;

    public ICommand LoginCommand
    {
        get
        {
            // The execute delegate is an async lambda. IsPerformingLogin, checked by CanLogin, is
            // what blocks a second start while one login is still running.
            return this.loginCommandValue ??
                   (this.loginCommandValue = new RelayCommand(async param => { await this.LoginAsync(); }, param => { return this.CanLogin(param); }));
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// The generating view model must be a HybridShellMainViewModel; any other type makes the cast
    /// throw InvalidCastException.
    /// </summary>
    public LoginViewModel(object generatingViewModel) : base(generatingViewModel)
    {
        this.hybridShellMainViewModel = (HybridShellMainViewModel)generatingViewModel;
        this.IsTopMost = true;
        // IUpdateService is registered before SetStatusTextToClientVersion, which resolves that
        // service to build the status text.
        this.AddLocalService<IUpdateService>(new UpdateService());

        this.Username = string.Empty;
        this.Password = string.Empty;
        this.IsLoggedIn = false;
        this.SetStatusTextToClientVersion();

        // Clears the cached web server before the connection list is loaded; LoginAsync does the
        // same at its start.
        this.RemoveCachedWebServerForRenbeviaConnection();

        this.AvailableConnections = ConnectionManager.GetConnectionList();
        // When the previous connection is still in the list it is preselected, otherwise the first
        // entry is. A null or empty list leaves nothing selected, which keeps CanLogin false.
        if (this.AvailableConnections != null && this.AvailableConnections.Count > 0)
        {
            ServerConnection previousServerConnection = ConnectionManager.GetPreviousConnectionIfInList(this.AvailableConnections);

            this.SelectedConnection = previousServerConnection ?? this.AvailableConnections.First();
        }
        else
        {
            this.SelectedConnection = null;
        }

        this.AvailablePorts = this.GetAvailablePorts();


        this.GetService<ILoggingService>().Log("LoginViewModel Completed");
    }

    private void RemoveCachedWebServerForRenbeviaConnection()
    {
        CacheWebserviceHelpers.InvalidateWebserverCache();
    }

    /// <summary>
    /// Builds the port list from the ten ports 1972 through 1981, then an optional extra port from
    /// the AdditionalRenbeviaPort registry value, then 1999 on developer machines. A registry value
    /// of 2000 yields 1972 to 1981 and then 2000. A non-numeric or out-of-range value such as 70000
    /// fails ushort.TryParse and is skipped. Duplicates are not removed, so a value of 1975 appears
    /// twice.
    /// </summary>
    private List<ushort> GetAvailablePorts()
    {
        List<ushort> portsToAssign = new List<ushort>();

        for (ushort port = 1972; port < 1982; port++)
        {
            portsToAssign.Add(port);
        }

        ushort result;
        var additionalPort = RegistryAccess.GetWinnerValue("AdditionalRenbeviaPort");
        if (ushort.TryParse(additionalPort, out result))
        {
            portsToAssign.Add(result);
        }

        if (Helpers.IsDeveloperMachine())
        {
            portsToAssign.Add(1999);
        }

        return portsToAssign;
    }

    /// <summary>
    /// Makes sure the module context holds a working connection to server and returns whether it
    /// does. An existing connection that passes CheckExistingConnectionAsync is kept as it is.
    /// Otherwise the old one is disposed, a COM factory is created and its web service port is
    /// probed over SOAP. Only when both steps succeed is the context written and the callback
    /// service connected. Each failure path shows its own message or dialog and returns false, so
    /// callers only have to reset their own state.
    /// </summary>
    private async Task<bool> EnsureServerConnectionAsync(
        ServerConnection server)
    {
        if (server == null)
        {
            throw new ArgumentNullException("server");
        }

        IMessageService msgService = this.GetService<IMessageService>();
        IModuleContext moduleContext = this.GetService<IModuleService>().GetModuleContext(this);

        // Exceptions thrown while probing the existing factory, for example by the dynamic call on
        // an invalid connection, are not caught here and reach the caller.
        var alreadyConnected = await this.CheckExistingConnectionAsync(moduleContext)
            .ConfigureAwait(false);
        if (alreadyConnected)
        {
            // Already connected - nothing to do.
            return true;
        }

        // The previous connection is disposed before a new factory is created, so the context does
        // not keep a stale one.
        NetworkHelper.DisposeServerConnection(moduleContext);

        Factory cacheFactory = ConnectionManager.EstablishCacheObjectConnection(server);

        // A null factory means the COM connection failed. The message uses the endpoint with the
        // port actually tried: a configured port of 1972 becomes 61972, which is above 60000 and
        // so enters the extra diagnostics.
        if (cacheFactory == null)
        {
            ServerInfo tryEndpoint = GetEndpointWithActualUsedPort(server);
            var connectionFailedText = string.Format(ExceptionTexts.CacheLegacyConnectionFailed, tryEndpoint.Uri);
            if (tryEndpoint.Port > 60000)
            {
                // Only a local server gets service handling. For a remote host, the host and port
                // details are appended to the message instead.
                if (NetworkHelper.IsLocalHost(tryEndpoint.Host))
                {
                    // If both the server service and the IRIS service already run, the user is
                    // only offered a restart of the server service. The method returns false
                    // either way, so the login has to be started again.
                    if (IsWindowsServiceStartedOnLocalhost(ShellConstants.RenbeviaServerName) ==
                        ServiceStates.Running && IsWindowsServiceStartedOnLocalhost(this.GetIrisServiceName()) ==
                        ServiceStates.Running)
                    {
                        if (msgService.GetBlockingOkCancelFeedback(
                            this,
                            ShellTexts.RestartRenbeviaServiceQuestionText,
                            FeedbackMessageIntention.Warning,
                            DefaultButton.None))
                        {
                            this.RestartWindowsService(
                                ShellConstants.RenbeviaServerName);
                        }

                        return false;
                    }

                    // Otherwise the server service may be started after a question. The &&
                    // short-circuits: AssureAnnualUpdateIsInstalled runs only for a running server
                    // service, and only when it also agrees is the IRIS service handled.
                    if (this.HandleWindowsServiceState(ShellConstants.RenbeviaServerName) ==
                        ServiceStates.Running && UpdateService.AssureAnnualUpdateIsInstalled(this, ClientVersionInfoFactory.GetClientVersionInfoLocal()))
                    {
                        this.HandleWindowsServiceState(this.GetIrisServiceName());
                    }

                    return false;
                }

                // Adds the host and port that were actually tried to the message shown below.
                connectionFailedText = connectionFailedText + Environment.NewLine +
                                       string.Format(ExceptionTexts.CacheConnectionFailed, tryEndpoint.Host, tryEndpoint.Port);
            }

            msgService.ShowBlockingMessage(this, connectionFailedText, MessageIntention.Error);
            return false;
        }

        // The SOAP probe uses the host of SelectedConnection rather than server; every call shown
        // here passes SelectedConnection as server.
        var webServerPort = NetworkHelper.GetCacheWebServicePort(cacheFactory);
        if (!await this.CheckSoapConnectionAsync(
                this.SelectedConnection.Endpoint.Host,
                webServerPort)
            .ConfigureAwait(false))
        {
            // The COM factory is released at once, since it is not kept after a failed probe.
            if (Marshal.IsComObject(cacheFactory))
            {
                Marshal.FinalReleaseComObject(cacheFactory);
            }

            // For a local server, the key file mgr\iris.key under GetIrisDirectory is checked. The
            // text after the first '=' on the line containing ExpirationDate is trimmed and parsed
            // with en-US rules, and a value that cannot be parsed throws FormatException here. If
            // such a line exists, the method returns false at this point and shows the key error
            // only when the date has passed. The generic SOAP failure message below is then
            // skipped.
            if (NetworkHelper.IsLocalHost(this.SelectedConnection.Endpoint.Host))
            {
                string irisDirectory = this.GetIrisDirectory();
                if (Directory.Exists(irisDirectory))
                {
                    string pathOfKeyFile = Path.Combine(irisDirectory, "mgr", "iris.key");
                    if (File.Exists(pathOfKeyFile))
                    {
                        string expirationLine = File.ReadAllLines(pathOfKeyFile).FirstOrDefault(x => x.Contains("ExpirationDate"));
                        if (expirationLine != null)
                        {
                            expirationLine = expirationLine.Substring(expirationLine.IndexOf('=') + 1).Trim();
                            DateTime expirationDate = DateTime.Parse(expirationLine, new CultureInfo("en-US"));

                            if (expirationDate < DateTime.Now)
                            {
                                msgService.ShowBlockingErrorMessage(
                                    this,
                                    string.Format(ExceptionTexts.OldIrisKey, Path.GetDirectoryName(pathOfKeyFile)),
                                    ErrorSeverity.Error);
                            }

                            return false;
                        }
                    }
                }
            }

            var cannotEstablishWebConnectionMsgText = string.Format(
                ExceptionTexts.CacheSoapConnectionFailed, string.Format(ShellConstants.CacheSoapConnectionString,
                    server.Endpoint.Host, webServerPort));
            msgService.ShowBlockingMessage(this, cannotEstablishWebConnectionMsgText, MessageIntention.Error);
            return false;
        }

        // Failing to store the port in the registry does not stop the connection; the exception is
        // only passed to ShowExceptionIfNoCustomer.
        try
        {
            RegistryAccess.SetCurrentUserValue(ShellRegistrySettings.CacheWebServicePort, webServerPort.ToString());
        }
        catch (Exception ex)
        {
            Helpers.ShowExceptionIfNoCustomer(ex);
        }

        // Writes the factory and the endpoint of SelectedConnection into the module context; the
        // later legacy calls in this class read JId, host and ports from there.
        StartupHelper.WriteConnectionInfoToModuleContext(
            moduleContext,
            cacheFactory,
            this.SelectedConnection.Endpoint.Host,
            this.SelectedConnection.Endpoint.Port,
            this.SelectedConnection.ConnectionName);

        // From now on server calls will be routed to this server.
        this.EstablishServerAndLocalConnections(server);

        return true;
    }

    /// <summary>
    /// Reads the installation directory from the local machine registry. Any exception falls back
    /// to the fixed default path.
    /// </summary>
    private string GetIrisDirectory()
    {
        try
        {
            return RegistryAccess.GetLocalMachineStringValue("SOFTWARE\\InterSystems\\IRIS\\Configurations\\CACHE\\Directory\\", true);
        }
        catch (Exception)
        {
            //ignored
        }

        return @"C:\InterSystems\Cache";
    }

    /// <summary>
    /// Builds the service name from the installation directory by replacing ':' with '-' and
    /// backslashes with '_', then prefixing IRIS_, so D:\Db\ becomes IRIS_D-_Db_. If the read
    /// fails, including a null directory that makes Replace throw, an info message is shown and
    /// ShellConstants.DefaultIrisServiceName is returned.
    /// </summary>
    private string GetIrisServiceName()
    {
        try
        {
            string irisDirectory = RegistryAccess.GetLocalMachineStringValue("SOFTWARE\\InterSystems\\IRIS\\Configurations\\CACHE\\Directory\\", false);
            return $"IRIS_{irisDirectory.Replace(':', '-').Replace('\\', '_')}";
        }
        catch (Exception)
        {
            this.GetService<IMessageService>().ShowBlockingMessage(
                this,
                "Der Dienstname der Iris Datenbank konnte nicht ermittelt werden. Eventuell fehlen hier Berechtigungen für den Zugriff auf die Registry oder Iris ist nicht korrekt installiert. Als Fallback wird der Wert " +
                ShellConstants.DefaultIrisServiceName + " verwendet.",
                MessageIntention.Info);
        }

        return ShellConstants.DefaultIrisServiceName;
    }

    /// <summary>
    /// Brings a local service to the running state, stopping it first if it already runs, and
    /// reports the outcome in a message. It returns Running after a successful start. NotFound and
    /// Unknown come back unchanged.
    /// </summary>
    private ServiceStates RestartWindowsService(string serviceName)
    {
        IMessageService msgService = this.GetService<IMessageService>();

        ServiceStates state = IsWindowsServiceStartedOnLocalhost(serviceName);

        switch (state)
        {
            case ServiceStates.NotFound:
                msgService.ShowBlockingMessage(
                    this,
                    string.Format(ExceptionTexts.ServiceIsNotInstalled, serviceName),
                    MessageIntention.Info);
                break;
            case ServiceStates.NotStarted:

                if (StartWindowsService(serviceName))
                {
                    msgService.ShowBlockingMessage(
                        this,
                        string.Format(ShellTexts.StartedServiceMessageText, serviceName),
                        MessageIntention.Info);
                    return ServiceStates.Running;
                }
                else
                {
                    msgService.ShowBlockingMessage(
                        this,
                        string.Format(ShellTexts.FailedToStartServiceMessageText, serviceName),
                        MessageIntention.Info);
                }

                break;
            case ServiceStates.Running:

                // The state read right after the stop is what the method returns if the following
                // start fails.
                StopWindowsService(serviceName);
                state = IsWindowsServiceStartedOnLocalhost(serviceName);

                if (StartWindowsService(serviceName))
                {
                    msgService.ShowBlockingMessage(
                        this,
                        string.Format(ShellTexts.StartedServiceMessageText, serviceName),
                        MessageIntention.Info);
                    return ServiceStates.Running;
                }
                else
                {
                    msgService.ShowBlockingMessage(
                        this,
                        string.Format(ShellTexts.FailedToStartServiceMessageText, serviceName),
                        MessageIntention.Info);
                }

                break;
            case ServiceStates.Unknown:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return state;
    }

    /// <summary>
    /// Unlike RestartWindowsService, this leaves a running service alone and asks before starting a
    /// stopped one; a No answer returns NotStarted. NotFound shows the not-installed message, and
    /// Unknown is returned without any message.
    /// </summary>
    private ServiceStates HandleWindowsServiceState(string serviceName)
    {
        IMessageService msgService = this.GetService<IMessageService>();

        ServiceStates state = IsWindowsServiceStartedOnLocalhost(serviceName);

        switch (state)
        {
            case ServiceStates.NotFound:
                msgService.ShowBlockingMessage(
                    this,
                    string.Format(ExceptionTexts.ServiceIsNotInstalled, serviceName),
                    MessageIntention.Info);
                break;
            case ServiceStates.NotStarted:

                var questionText = string.Format(
                    ShellTexts.StartServiceQuestionText, serviceName);
                if (!msgService.GetBlockingYesNoFeedback(
                    this,
                    questionText,
                    FeedbackMessageIntention.Question,
                    DefaultButton.Yes))
                {
                    break;
                }

                if (StartWindowsService(serviceName))
                {
                    msgService.ShowBlockingMessage(
                        this,
                        string.Format(ShellTexts.StartedServiceMessageText, serviceName),
                        MessageIntention.Info);
                    return ServiceStates.Running;
                }
                else
                {
                    msgService.ShowBlockingMessage(
                        this,
                        string.Format(ShellTexts.FailedToStartServiceMessageText, serviceName),
                        MessageIntention.Info);
                }

                break;
            case ServiceStates.Unknown:
                break;
            case ServiceStates.Running:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return state;
    }

    /// <summary>
    /// Maps ServiceControllerStatus onto ServiceStates. Paused, pause-pending, stop-pending and
    /// stopped count as NotStarted, while start-pending, continue-pending and running count as
    /// Running. A missing service gives NotFound, and a Win32Exception while listing services gives
    /// Unknown.
    /// </summary>
    private static ServiceStates IsWindowsServiceStartedOnLocalhost(
        string serviceName)
    {
        try
        {
            // The name is matched case-insensitively against every service on the local machine.
            var service = ServiceController.GetServices(
                    "localhost").FirstOrDefault(
                x => x.ServiceName.Equals(
                    serviceName, StringComparison.InvariantCultureIgnoreCase));
            if (service == null)
            {
                return ServiceStates.NotFound;
            }

            switch (service.Status)
            {
                case ServiceControllerStatus.Paused:
                case ServiceControllerStatus.PausePending:
                case ServiceControllerStatus.StopPending:
                case ServiceControllerStatus.Stopped:
                    return ServiceStates.NotStarted;
                case ServiceControllerStatus.StartPending:
                case ServiceControllerStatus.ContinuePending:
                case ServiceControllerStatus.Running:
                    return ServiceStates.Running;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        //In case the service is installed but the user has no right to scan the services
        catch (System.ComponentModel.Win32Exception)
        {
            return ServiceStates.Unknown;
        }
    }

    private static bool StartWindowsService(string serviceName)
    {
        return ChangeWindowsServiceState(serviceName, "start");
    }

    private static bool StopWindowsService(string serviceName)
    {
        return ChangeWindowsServiceState(serviceName, "stop");
    }

    /// <summary>
    /// Runs net.exe with the command and the quoted service name, for example start "IRIS_D-_Db_",
    /// through the shell with the runas verb so the system asks for elevation. The call blocks
    /// until net.exe exits, and only exit code 0 counts as success. Any exception, such as a
    /// refused elevation prompt, yields false. Double quotes are stripped from the name so it stays
    /// a single quoted argument.
    /// </summary>
    private static bool ChangeWindowsServiceState(string serviceName, string command)
    {
        //No need to use full path. 64bit net.exe lies in Windows/System32 dir
        try
        {
            using var process = new System.Diagnostics.Process
            {
                StartInfo = new ProcessStartInfo("net.exe")
                {
                    UseShellExecute = true,
                    Arguments = command + " \"" + serviceName?.Replace("\"", string.Empty) + "\"",
                    Verb = "runas"
                }
            };

            process.Start();
            process.WaitForExit();
            return (process.ExitCode == 0);
        }
        catch (Exception)
        {
        }

        return false;
    }

    /// <summary>
    /// Returns a copy of the endpoint with the port shifted to the one the COM connection uses.
    /// Ports below 5535 get 60000 added, so 1972 becomes 61972, while 5535 and above stay as they
    /// are. The server argument itself is not changed.
    /// </summary>
    private static ServerInfo GetEndpointWithActualUsedPort(ServerConnection server)
    {
        var endpoint = new ServerInfo(
            server.Endpoint.Protocol,
            server.Endpoint.Host,
            server.Endpoint.Port);

        try
        {
            var connStr = string.Format(Constants.CacheLegacyConnectionString,
                server.Endpoint.Host,
                server.Endpoint.Port);

            var portAfterWebUpdate = endpoint.Port;

            //port must be lower than 5535
            if (portAfterWebUpdate < 5535)
            {
                portAfterWebUpdate += 60000;
            }

            endpoint.Port = portAfterWebUpdate;
        }
        catch (CommunicationException)
        {
        }

        return endpoint;
    }

    /// <summary>
    ///     Gets called after a successful login to the PrimaryServer.
    /// </summary>
    /// <param name="server">The PrimaryServer.</param>
    private void EstablishServerAndLocalConnections(ServerConnection server)
    {
        // Connects the callback service with the server's host and port and the JId of the current
        // legacy context.
        IModuleContext moduleContext = this.GetService<IModuleService>()
            .GetModuleContext(this);

        this.GetService<IServerCallbackService>().Connect(
            this,
            server.Endpoint.Host,
            server.Endpoint.Port,
            moduleContext.LegacyContext.JId);
    }

    /// <summary>
    /// A connection already in the context counts as usable when its factory is connected and
    /// either IsArchivLizenz on a fresh handle returns "1" or the SOAP probe against the context's
    /// host and web service port succeeds. A missing or disconnected factory returns false at once.
    /// </summary>
    private async Task<bool> CheckExistingConnectionAsync(
        IModuleContext moduleContext)
    {
        var factory = moduleContext.LegacyContext.CacheFactory as Factory;
        if (factory == null || !factory.IsConnected())
        {
            return false;
        }

        dynamic handle = factory.New("SYS.START.RenbeviaStart");
        object isArchivLizenz = handle.IsArchivLizenz(); // If this call fails we have an invalid connection.
        // The handle is closed before the result is compared, so neither branch below keeps it
        // open.
        handle.sys_close();
        if (string.Equals("1", (dynamic)isArchivLizenz))
        {
            return true;
        }

        return await this.CheckSoapConnectionAsync(
                moduleContext.LegacyContext.CacheHost,
                moduleContext.LegacyContext.CacheWebServicePort)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Probes the web service by calling ChkWebServiceCallAsync with the current JId. An empty host
    /// or port 0 returns false without a request. The binding bypasses the default proxy and stops
    /// sending after 10 seconds. Communication errors and timeouts abort the client and return
    /// false; other exceptions propagate.
    /// </summary>
    private async Task<bool> CheckSoapConnectionAsync(
        string host,
        ushort port)
    {
        IModuleContext moduleContext = this.GetService<IModuleService>()
            .GetModuleContext(this);

        if (string.IsNullOrWhiteSpace(host) || port == 0)
        {
            return false;
        }

        Binding binding = new BasicHttpBinding
        {
            UseDefaultWebProxy = false,
            SendTimeout = new TimeSpan(0, 0, 10)
        };
        Uri address;
        try
        {
            // A host and port that do not form a valid URI return false instead of throwing.
            address = new Uri(
                string.Format(
                    ShellConstants.CacheSoapEndpointString,
                    host,
                    port,
                    ShellConstants.SoapConnectionTestClass));
        }
        catch (UriFormatException)
        {
            return false;
        }

        EndpointAddress endpoint = new EndpointAddress(
            address);
        RenbeviaStartSoapClient soapClient = new RenbeviaStartSoapClient(
            binding,
            endpoint);

        try
        {
            await soapClient.ChkWebServiceCallAsync(moduleContext.LegacyContext.JId)
                .ConfigureAwait(false);
            // Close is called only after a successful call; the failure paths use Abort, which
            // drops the channel without a graceful shutdown.
            soapClient.Close();

            return true;
        }
        catch (CommunicationException)
        {
            // Make sure we really close the connection. "Cannot connect to .DefaultConnection." should no longer appear.
            soapClient.Abort();
            return false;
        }
        catch (System.TimeoutException)
        {
            soapClient.Abort();
            return false;
        }
    }

    public bool CanEditConnections(
        object parameter)
    {
        // Editing is blocked while either mode is active, while a login runs, or when only a fixed
        // connection is allowed.
        return (!this.IsInEditMode) && (!this.IsChangingPassword) && (!this.HasFixedConnectionOnly) &&
               (!this.IsPerformingLogin);
    }

    public void EditConnections()
    {
        // The clone must exist before the selection is mapped, because
        // SelectSameConnectionForEditAsForLogin indexes into AvailableConnectionsForEdit.
        this.CloneAvailableConnectionsForEdit();

        this.SelectSameConnectionForEditAsForLogin();

        this.IsInEditMode = true;
    }

    public bool CanChangePassword(
        object parameter)
    {
        return !this.IsChangingPassword && !this.IsInEditMode;
    }

    /// <summary>
    /// Loads the password policy text for Username through the current legacy context and turns on
    /// password change mode. If the result has no POLICYTEXT member, the dynamic access throws
    /// RuntimeBinderException, an error is shown and the mode stays off. Nothing happens while
    /// connections are being edited.
    /// </summary>
    public void ChangePassword()
    {
        if (!this.IsInEditMode)
        {
            IMessageService msgService = this.GetService<IMessageService>();
            IModuleContext moduleContext = this.GetService<IModuleService>()
                .GetModuleContext(this);

            dynamic policyData = CacheLegacyAccessHelpers.PerformCacheCommonResultCall(
                CacheLegacyCalls.GetPasswordPolicy,
                moduleContext.LegacyContext.JId,
                this.Username);
            try
            {
                this.PasswordPolicyInfo = policyData.POLICYTEXT;
            }
            catch (RuntimeBinderException)
            {
                msgService.ShowBlockingMessage(
                    this,
                    ExceptionTexts.CouldNotReadPasswordPolicy,
                    MessageIntention.Error);

                return;
            }

            this.IsChangingPassword = true;
        }
    }

    public bool CanSaveServerChanges(
        object parameter)
    {
        // Reuses the binding converter directly, passing the edit list as its only value. The
        // result is cast to bool, so the converter has to return a boolean even for a null list.
        ValidateAllConnectionsConverter converter = new ValidateAllConnectionsConverter();

        return (bool)converter.Convert(
            new object[] { this.AvailableConnectionsForEdit },
            null,
            null,
            null);
    }

    /// <summary>
    /// Adopts the edited list and its selection and leaves edit mode. If there are at least two
    /// entries, it then stores the second one as a connection string in the user registry. With
    /// fewer than two entries it returns before touching the registry, so any earlier stored value
    /// stays.
    /// </summary>
    public void SaveServerChanges()
    {
        IMessageService msgService = this.GetService<IMessageService>();

        this.AvailableConnections = this.AvailableConnectionsForEdit;
        this.SelectedConnection = this.SelectedConnectionForEdit;

        this.IsInEditMode = false;
        this.AvailableConnectionsForEdit = null;

        if (this.AvailableConnections == null ||
            this.AvailableConnections.Count < 2)
        {
            return;
        }

        // Index 1 is the second entry. Its host and port are formatted with
        // Constants.CacheLegacyConnectionString, the same format LoginAsync stores for the
        // selected connection.
        ServerConnection secondaryConnection = this.AvailableConnections[1];
        string newSecondaryValueForRegistry =
            string.Format(
                Constants.CacheLegacyConnectionString,
                secondaryConnection.Endpoint.Host,
                secondaryConnection.Endpoint.Port);

        try
        {
            RegistryAccess.SetCurrentUserValue(
                ShellRegistrySettings.ChangedPrimaryServerConnectionStringSetting,
                newSecondaryValueForRegistry);
        }
        catch (RegistryAccessFailedException)
        {
            msgService.ShowBlockingMessage(
                this,
                ExceptionTexts.CouldNotWritePrimaryServerChanges,
                MessageIntention.Error);
        }
    }

    public bool CanSaveNewPassword(
        object parameter)
    {
        // Make sure the new passwords are identical and there are no illegal characters.
        if (this.IsChangingPassword &&
            this.NewPassword != null && this.RepeatedNewPassword != null &&
            this.NewPassword == this.RepeatedNewPassword &&
            this.oldPasswordForPasswordChange != null &&
            !(this.NewPassword.Contains((char)22) || this.NewPassword.Contains((char)35)) &&
            this.NewPassword.Length > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Submits the change with the captured old password after reconnecting through
    /// EnsureServerConnectionAsync. A failed connection resets the whole form, including the
    /// password. A server error keeps change mode on and clears only the new entries. On success
    /// IsLoggedIn and HasExited are set to false, leaving a fresh login with the new password to
    /// the user.
    /// </summary>
    public async void SaveNewPassword()
    {
        IMessageService msgService = this.GetService<IMessageService>();
        IModuleContext moduleContext = this.GetService<IModuleService>()
            .GetModuleContext(this);

        // Rechecks the guard because the method is public and can run without the command's
        // CanExecute check.
        if (!this.CanSaveNewPassword(null))
        {
            return;
        }

        // The values are copied before the await, so later edits of the bound properties do not
        // change what is sent.
        string newPw = this.NewPassword;
        string oldPw = this.oldPasswordForPasswordChange;

        bool success = await this.EnsureServerConnectionAsync(this.SelectedConnection)
            .ConfigureAwait(false);
        if (!success)
        {
            this.IsLoggedIn = false;
            this.Password = string.Empty;
            this.IsChangingPassword = false;
            this.NewPassword = string.Empty;
            this.RepeatedNewPassword = string.Empty;
            return;
        }

        CacheContainerBase commonReturnValue;
        try
        {
            commonReturnValue =
                await CacheLegacyAccessHelpers.PerformCacheCommonResultCallAsync(
                        CacheLegacyCalls.ChangePassword,
                        moduleContext.LegacyContext.JId,

                        this.Username,
                        oldPw,
                        newPw)
                    .ConfigureAwait(false);

            // ErrorCode.Value throws if the response carries no error code. A non-zero code is
            // shown with the server's text, and the user can retry with new entries.
            if (commonReturnValue.ErrorCode.Value != 0)
            {
                msgService.ShowBlockingMessage(
                    this,
                    commonReturnValue.ErrorText,
                    MessageIntention.Warning);

                this.NewPassword = string.Empty;
                this.RepeatedNewPassword = string.Empty;

                this.IsChangingPassword = true;

                return;
            }
        }
        finally
        {
            // The connection is disposed after both the error and the success path, so a new login
            // has to connect again.
            NetworkHelper.DisposeServerConnection(moduleContext);
        }

        this.IsLoggedIn = false;
        this.HasExited = false;

        this.IsChangingPassword = false;
        this.NewPassword = string.Empty;
        this.RepeatedNewPassword = string.Empty;
    }

    public bool CanCancelEditMode(
        object parameter)
    {
        if (this.IsInEditMode)
        {
            return true;
        }

        return false;
    }

    public void CancelEditMode()
    {
        // Discards the working copy. AvailableConnections and SelectedConnection were not touched
        // while editing, so nothing else needs restoring.
        this.IsInEditMode = false;
        this.AvailableConnectionsForEdit = null;
    }

    public bool CanCancelPasswordChange(
        object parameter)
    {
        if (this.IsChangingPassword)
        {
            return true;
        }

        return false;
    }

    public void CancelPasswordChange(
        object parameter)
    {
        // oldPasswordForPasswordChange is left as it is; the next ChangePasswordCommand overwrites
        // it.
        this.NewPassword = string.Empty;
        this.RepeatedNewPassword = string.Empty;

        this.IsChangingPassword = false;
    }

    public void SetStatusTextToClientVersion()
    {
        // Shows the marketing version. When client version checking is disabled, a suffix saying
        // so is appended.
        this.StatusText = "Version " + ( this.GetService<IUpdateService>().IsClientVersionCheckingEnabled() ? ClientVersionInfoFactory.GetClientVersionInfoLocal().DisplayMarketingVersion() : (ClientVersionInfoFactory.GetClientVersionInfoLocal ().DisplayMarketingVersion() + " kein Client-Version-Check"));
    }

    public bool CanRepair(object parameter)
    {
        return true;
    }

    /// <summary>
    /// Asks for confirmation with No as the default button, then repairs through IUpdateService. On
    /// success the attempt is marked finished without a login, which makes CanLogin false. On
    /// failure the message includes the inner exception messages and the state stays unchanged.
    /// </summary>
    public void Repair(object parameter)
    {
        if (!this.GetService<IMessageService>().GetBlockingYesNoFeedback(this,
                "Möchten Sie wirklich eine Reparatur des Renbevia Clients ausführen?",
                FeedbackMessageIntention.Warning,
                DefaultButton.No))
        {
            return;
        }

        try
        {
            this.GetService<IUpdateService>().RepairClient(this);
        }
        catch (Exception ex)
        {
            this.GetService<IMessageService>().ShowBlockingErrorMessage(this,
                "Die Reparatur konnte nicht durchgeführt werden, da ein Fehler aufgetreten ist:" +
                Environment.NewLine + CommonHelpers.GetExceptionMessageIncludingInnerExceptions(ex));

            return;
        }

        this.IsLoggedIn = false;
        this.HasExited = true;
    }

    public bool CanLogin(
        object parameter)
    {
        // Needs a selected connection and no finished or running attempt.
        return this.SelectedConnection != null && !this.HasExited && !this.IsPerformingLogin;
    }

    /// <summary>
    /// Runs the full login sequence and records the outcome in IsLoggedIn and HasExited. Success
    /// sets both to true. Update failures set HasExited to true without a login. Connection, check
    /// or credential failures clear the password and leave HasExited unchanged. An unexpected
    /// exception clears the password, shows the error and sets HasExited to false so another
    /// attempt is possible.
    /// </summary>
    public async Task LoginAsync()
    {
        IMessageService msgService = this.GetService<IMessageService>();
        IModuleContext moduleContext = this.GetService<IModuleService>()
            .GetModuleContext(this);
        IUpdateService updateService = this.GetService<IUpdateService>();

        // Drops cached web server data so this attempt does not start with data from a previously
        // used server.
        this.RemoveCachedWebServerForRenbeviaConnection();

        // UpdateLoginProperties events can change StatusText and IsTopMost during the login.
        // ObserveOn with the synchronization context captured here runs those updates on the
        // thread that started the login. The subscription is disposed in the finally block.
        var statusTextSubscriber = this.GetService<IEventAggregatorService>().WhenChanged<UpdateLoginProperties>()
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                this.StatusText = x.StatusText;
                this.IsTopMost = x.IsTopMost;
            });

        // Captured before connecting, so RestrictRenbeviaMenu in the finally block has a JId even
        // when the login fails early. It is refreshed once the connection exists.
        var jId = moduleContext.LegacyContext.JId; //Diese JId benutzen wir wenn wir vor der Anmeldung schon RenbeviaAufrüfe machen müssen. Wird z.B. benötigt wen uns ein Fehler passiert ist wir dann aber noch nicht angemeldet sind, um das LogFile lokalisieren zu können, .
        try
        {
            this.IsPerformingLogin = true;

            // The selected endpoint is stored as the primary connection string before any
            // connection is made. A registry failure is rethrown as ShellException and is shown by
            // the general handler below.
            string primaryConnectionString = string.Format(
                Constants.CacheLegacyConnectionString,
                this.SelectedConnection.Endpoint.Host,
                this.SelectedConnection.Endpoint.Port);
            try
            {
                RegistryAccess.SetCurrentUserValue(
                    ShellRegistrySettings.PrimaryServerConnectionStringSetting,
                    primaryConnectionString);
            }
            catch (RegistryAccessFailedException registryException)
            {
                throw new ShellException(registryException.Message, registryException);
            }

            try
            {
                // The temporary connection serves only the client update check; the inner finally
                // destroys it whether the check passes, declines or throws.
                ConnectionManager.CreateTemporaryConnection(this, this.SelectedConnection, true);
                this.StatusText = "Überprüfe aktuelle Version...";

                // A false result ends the login without changing IsLoggedIn or HasExited; the
                // outer finally still runs.
                if (!await updateService.HandleClientUpdate(this).ConfigureAwait(true))
                {
                    return;
                }
            }
            catch (UpdateFailedException)
            {
                // On a local server, this reconnect attempt lets EnsureServerConnectionAsync show
                // its service and key dialogs, and then the attempt is marked finished.
                await this.WorkAroundToShowDbNotStartedMessage();
                this.IsLoggedIn = false;
                this.HasExited = true;
                return;
            }
            finally
            {
                ConnectionManager.DestroyTemporaryConnection(this);
            }

            this.StatusText = "Verbindung wird getestet...";
            // ConfigureAwait(true) keeps the continuation on the captured context, because the
            // lines that follow set bound properties.
            var success = this.EnsureServerConnectionAsync(this.SelectedConnection).ConfigureAwait(true);
            if (!await success)
            {
                this.IsLoggedIn = false;
                this.Password = string.Empty;
                return;
            }

            jId = moduleContext.LegacyContext.JId; // On a first start the context has its JId from the connection only.

            //Check if cache environment is set - now the connection is open as CCDB is needed to check the environment
            var cacheEnvSuccess = await this.CheckCacheEnvironment(jId);
            // The checks run in order and stop at the first false: environment, installation code,
            // license, then LoginUser. Any failure clears the password and disposes the
            // connection; LoginUser is reached only when every earlier check passed.
            if (!(cacheEnvSuccess &&
                  (await this.HandleInstallationCodeAsync()
                      .ConfigureAwait(false)) &&
                  (await this.CheckLicenseIfRequired()
                      .ConfigureAwait(false)) &&
                  this.LoginUser()))
            {
                this.Password = string.Empty;
                NetworkHelper.DisposeServerConnection(moduleContext);
                return;
            }

            // The user logged in. We can now retrieve the system information from the database.
            if (!this.GetSystemInformationFromDatabase())
            {
                this.Password = string.Empty;
                // The user is already logged in on the server at this point, so the session is
                // logged out before the connection is disposed.
                this.LogoutUser();
                NetworkHelper.DisposeServerConnection(moduleContext);
                return;
            }

            //Checks for a new Client-Version in the database
            try
            {
                // Runs after the login. An UpdateFailedException logs the user out and marks the
                // attempt finished, so CanLogin allows no retry.
                this.GetService<IUpdateService>().HandleServerUpdate(this);
            }
            catch (UpdateFailedException)
            {
                this.LogoutUser();

                this.IsLoggedIn = false;
                this.HasExited = true;
                return;
            }

            // The login is complete, and with HasExited true CanLogin now stays false.
            this.IsLoggedIn = true;
            this.HasExited = true;
        }
        catch (Exception ex)
        {
            // Any exception not handled above lands here: the connection is disposed and HasExited
            // is set to false, which lets the user try again.
            this.Password = string.Empty;
            NetworkHelper.DisposeServerConnection(moduleContext);

            msgService.ShowException(this, "Folgender Fehler ist beim Anmelden aufgetreten:", ex);
            this.IsLoggedIn = false;
            this.HasExited = false;
        }
        finally
        {
            this.IsPerformingLogin = false;

            // Runs on every outcome, but RestrictRenbeviaMenu returns at once unless IsLoggedIn is
            // true.
            this.RestrictRenbeviaMenu(jId);

            statusTextSubscriber?.Dispose();

            this.SetStatusTextToClientVersion();
        }
    }

    /// <summary>
    /// Only a local server is retried. The result is not used; what remains are the dialogs
    /// EnsureServerConnectionAsync shows on failure.
    /// </summary>
    private async Task WorkAroundToShowDbNotStartedMessage()
    {
        if (NetworkHelper.IsLocalHost(this.SelectedConnection.Endpoint.Host))
        {
            await this.EnsureServerConnectionAsync(this.SelectedConnection).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Fetches the allowed menu entries for jId and publishes them as a RestrictRenbeviaMenu event.
    /// If IsErcZero reports true for the response, nothing is published. Otherwise the result text
    /// is split on '#' and each piece is parsed as int, so "3#7#12" publishes 3, 7 and 12. A
    /// non-numeric piece makes Int32Converter throw.
    /// </summary>
    private void RestrictRenbeviaMenu(string jId)
    {
        if (!this.IsLoggedIn)
        {
            return;
        }

        var response = CacheLegacyAccessHelpers.PerformCacheCall("SYS.START.RenbeviaStart.GetRenbeviaMenu", jId);

        if (CacheLegacyAccessHelpers.IsErcZero(response))
        {
            return;
        }

        var hashTagSeparatedResult =
            CacheLegacyAccessHelpers.GetPieces(
                    CacheLegacyAccessHelpers.GetResultWithoutErrorInfo(response),
                    '#')
                .ToList();

        var intConverter = new System.ComponentModel.Int32Converter();
        var renbeviaModalList = hashTagSeparatedResult
            .Select(x => (int)intConverter.ConvertFromString(x)).ToList();
            
           this.GetService<IEventAggregatorService>().Publish(new Renbevia.Core.RestrictRenbeviaMenu{AllowedMenuEntries = renbeviaModalList});
    }

    /// <summary>
    /// Over a temporary connection to the previously used server, fetches an SSO one-time token and
    /// the patch version. It then destroys that connection and only afterwards tries SSO. Any
    /// exception is logged and leaves the token null, which makes HandleSsoAsync skip the SSO
    /// login.
    /// </summary>
    public async Task HandleJobsWhichRequireTemporaryConnections()
    {
        string oneTimeToken = null;

        try
        {
            var serverConnection = ConnectionManager.GetPreviousConnectionIfInList(this.AvailableConnections);

            // A false result skips both jobs and leaves the token null.
            if (ConnectionManager.CreateTemporaryConnection(this, serverConnection, false))
            {
                string currentUserSid =
                    GetCurrentUserSid();
                oneTimeToken =
                    await this.GetSsoOneTimeTokenAsync(
                            currentUserSid)
                        ;

                this.HandleUpdatePatchVersion();
            }
        }
        catch (Exception ex)
        {
            this.GetService<ILoggingService>().Log($"Fehler beim Aufruf von HandleJobsWhichRequireTemporaryConnections: {ex.Message}");
        }
        finally
        {
            ConnectionManager.DestroyTemporaryConnection(this);
        }

        // SSO identity validation must be done when temporary connection is destroyed
        await this.HandleSsoAsync(oneTimeToken);
    }

    /// <summary>
    /// Stores the patch version from the database server in the static
    /// ClientVersionInfoFactory.PatchVersion. Errors are only logged, and the property keeps its
    /// previous value.
    /// </summary>
    private void HandleUpdatePatchVersion()
    {
        try
        {
            ClientVersionInfoFactory.PatchVersion =
                this.GetService<IPatchService>().GetPatchVersionFromDbServer(this);
        }
        catch (Exception ex)
        {
            this.GetService<ILoggingService>().Log($"Fehler beim holen der Patchinfo. {ex.Message}");
        }
    }

    /// <summary>
    /// With a token, builds the SSO login token as the uppercase MD5 hex of the SID, the one-time
    /// token and the JId joined in that order. It sets IsPerformingSso so LoginUser takes the SSO
    /// path, and runs LoginAsync if CanLogin allows. Both SSO fields are reset afterwards. A null
    /// token only clears IsPerformingSso.
    /// </summary>
    public async Task HandleSsoAsync(string oneTimeToken)
    {
        ILoggingService logger = this.GetService<ILoggingService>();

        logger.Log("Handle SSO");

        if (oneTimeToken != null)
        {
            IModuleContext moduleContext = this.GetService<IModuleService>()
                .GetModuleContext(this);

            string currentUserSid = GetCurrentUserSid();
            var jId = moduleContext.LegacyContext.JId;

            logger.Log("Perform SSO login");
            this.IsPerformingSso = true;
            this.SsoLoginToken = this.GetMd5HashValue(currentUserSid + oneTimeToken + jId);
            if (this.CanLogin(null))
            {
                await this.LoginAsync()
                    .ConfigureAwait(false);
            }

            this.SsoLoginToken = null;
            this.IsPerformingSso = false;
        }
        else
        {
            logger.Log("No SSO login");
            this.IsPerformingSso = false;
        }
    }

    /// <summary>
    /// Returns the SID string of the Windows account running the process. Password logins send it,
    /// and both SSO hashes include it.
    /// </summary>
    private static string GetCurrentUserSid()
    {
        using (WindowsIdentity currentUserIdentity = WindowsIdentity.GetCurrent())
        {
            return currentUserIdentity.User.Value;
        }
    }

    /// <summary>
    /// Holding Ctrl while this runs skips SSO by returning null. Otherwise it sends an MD5 request
    /// token built from the SID, a fixed string and the JId to CheckSSO. It returns TOKEN only when
    /// ErrorCode is 0 and SSO trims to "1". A CacheLegacyCallException also yields null; other
    /// exceptions reach the caller, which logs them.
    /// </summary>
    private async Task<string> GetSsoOneTimeTokenAsync(
        string userSid)
    {
        try
        {
            // checking if CTRL or Strg key is pressed while login starts
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                return null;
            }

            IModuleContext moduleContext = this.GetService<IModuleService>()
                .GetModuleContext(this);

            var requestToken =
                this.GetMd5HashValue(userSid + "<SSO_REQUEST_SECRET>" + moduleContext.LegacyContext.JId);

            var apiResponse =
                await CacheLegacyAccessHelpers.PerformCacheCommonResultCallAsync(
                    "SYS.START.RenbeviaStart.CheckSSO",
                    moduleContext.LegacyContext.JId,
                    requestToken);

            if (apiResponse.ErrorCode.HasValue &&
                apiResponse.ErrorCode.Value == 0)
            {
                string sso = ((dynamic)apiResponse).SSO;
                if (sso != null &&
                    sso.Trim() == "1")
                {
                    return ((dynamic)apiResponse).TOKEN;
                }
            }
        }
        catch (CacheLegacyCallException)
        {
            // ignored
        }

        return null;
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of input and writes each of the 16 hash bytes as two uppercase hex
    /// digits, giving a 32-character string; a byte 0x0A becomes "0A". Null input throws
    /// ArgumentNullException.
    /// </summary>
    private string GetMd5HashValue(
        string input)
    {
        if (input == null)
        {
            throw new ArgumentNullException(
                "input");
        }

        using (MD5 md5Hash = MD5.Create())
        {
            byte[] data =
                md5Hash.ComputeHash(
                    Encoding.UTF8.GetBytes(
                        input));

            StringBuilder stringBuilder = new StringBuilder();

            for (var i = 0; i < data.Length; i++)
            {
                stringBuilder.Append(
                    data[i].ToString(
                        "X2"));
            }

            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Logs out the other session named by SIGNEDINJID in the login response. For the logout call
    /// it switches the context's JId to that session, and the finally block restores the own JId
    /// even if the call throws. A user log entry then records both JIds.
    /// </summary>
    private void LogoutForeignUser(CacheContainerBase commonReturnValue)
    {
        ILegacyContext legacyContext = this.GetService<IModuleService>().GetModuleContext(this)
            .LegacyContext;

        // A response without SIGNEDINJID throws RuntimeBinderException here, before the context is
        // changed.
        object userLoggedInUserId = ((dynamic)commonReturnValue).SIGNEDINJID;
        var currentJid = legacyContext.JId;
        try
        {
            legacyContext.JId = (dynamic)userLoggedInUserId;
            this.HandleLogoutUserCacheCall();
        }
        finally
        {
            legacyContext.JId = currentJid;
        }

        this.GetService<IUserLogService>().Log(
            this,
            "System",
            "Renbevia Anmeldung",
            $"Die bestehende Renbevia Benutzeranmeldung \"{this.Username}\" mit der Kennung [{userLoggedInUserId}] wurde durch den Anwender mit der Kennung [{currentJid}] abgemeldet.",
            0);
    }

    /// <summary>
    /// Clears the login values in the context and in the main view model only when the server
    /// logout succeeded; a failed logout shows its message and leaves them set.
    /// </summary>
    private void LogoutUser()
    {
        if (!this.HandleLogoutUserCacheCall())
        {
            return;
        }

        IModuleContext moduleContext = this.GetService<IModuleService>()
            .GetModuleContext(this);

        // All legacy context variables which may have been set on login must be cleared. Otherwise we might fail another login
        // to another server.
        moduleContext.LegacyContext.RenbeviaUserName = null;
        moduleContext.LegacyContext.CacheHost = null;
        moduleContext.LegacyContext.CacheLegacyPort = 0;
        moduleContext.LegacyContext.Licensee = null;
        moduleContext.LegacyContext.LicenseKey = null;
        moduleContext.LegacyContext.ConnectionName = null;

        // All shell variables which may have been set on login must be cleared. Otherwise we might fail another login
        // to another server.
        this.hybridShellMainViewModel.RenbeviaUserName = null;
        this.hybridShellMainViewModel.ServerName = null;
        this.hybridShellMainViewModel.ServerPort = 0;
        this.hybridShellMainViewModel.Licensee = null;
        this.hybridShellMainViewModel.LicenseKey = null;
        this.hybridShellMainViewModel.ConnectionName = null;
    }

    /// <summary>
    /// Sends the logout for the context's JId and reports whether it succeeded. A non-zero
    /// ErrorCode or a CacheLegacyCallException shows an error and returns false.
    /// </summary>
    private bool HandleLogoutUserCacheCall()
    {
        IMessageService msgService = this.GetService<IMessageService>();
        IModuleContext moduleContext = this.GetService<IModuleService>()
            .GetModuleContext(this);

        try
        {
            // Clients with user sessions are being logged out.
            CacheContainerBase commonReturnValue =
                CacheLegacyAccessHelpers.PerformCacheCommonResultCall(
                    CacheLegacyCalls.LogoutUser,
                    moduleContext.LegacyContext.JId,

                    string.Empty);
            if (commonReturnValue.ErrorCode.Value != 0)
            {
                msgService.ShowBlockingMessage(
                    this,
                    commonReturnValue.ErrorText,
                    MessageIntention.Error);

                return false;
            }
        }
        catch (CacheLegacyCallException)
        {
            msgService.ShowBlockingMessage(
                this,
                ExceptionTexts.ErrorLogginOutUser,
                MessageIntention.Error);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true only when the environment check passes, after applying the available GUI hot
    /// fixes. LaterClientVersion shows instructions and, if a new patch is available, lets the
    /// administrator apply it and check again recursively. Any other result, no patch, a
    /// non-administrator or a declined question returns false. The recursion goes on only while
    /// each new check still reports LaterClientVersion and the administrator keeps accepting a
    /// patch.
    /// </summary>
    private async Task<bool> CheckCacheEnvironment(string jId)
    {
        var updateService = this.GetService<IUpdateService>();
        var patchService = this.GetService<IPatchService>();

        var cacheEnvCheckState =
            await updateService.CheckCacheEnvironmentAsync(this, jId);

        if (cacheEnvCheckState == CacheEnvironmentResult.Passed)
        {
            updateService.HandleAvailableGuiHotFixes(this, patchService.GetInstalledHotFixes(this));
            return true;
        }

        if (cacheEnvCheckState != CacheEnvironmentResult.LaterClientVersion)
        {
            return false;
        }

        this.GetService<IMessageService>().ShowBlockingMessage(
               this,
               ExceptionTexts.ClientHasLaterVersionInstructions,
               MessageIntention.Info);

        bool patchOriginDefined = await patchService.IsNewPatchAvailableAsync(this) == true;

        if (!patchOriginDefined)
        {
            return false;
        }

        // The name comparison is ordinal and case-sensitive. For the administrator, LoginUser runs
        // before the question, so the user is already logged in on the server when asked. A
        // non-administrator or a failed login gets the info text instead.
        if (string.Equals(Username, ShellConstants.AdministratorUsername) && LoginUser())
        {
            if (this.GetService<IMessageService>().GetBlockingYesNoFeedback(this,
                ShellTexts.NewPatchAvailableText + ShellTexts.ChoiceApplyPatch,
                FeedbackMessageIntention.Question,
                DefaultButton.No))
            {
                // After the patch, the whole check repeats with the same jId.
                await patchService.ApplyOnlinePatchAndCheckForDllPatchAsync(this, "", false);
                return await CheckCacheEnvironment(jId);
            }
        }
        else
        {
            this.GetService<IMessageService>().ShowBlockingMessage(this,
                ShellTexts.NewPatchAvailableText + ShellTexts.LoginAsAdminToApplyPatchText,
                MessageIntention.Info);
        }

        return false;
    }

    /// <summary>
    /// Reads licensee, license key, modal window count and the VSSB flag from the system parameters
    /// and stores them in the context and the main view model. It starts the modal window launcher
    /// with the parsed count and saves the license key in the registry. A missing member throws
    /// RuntimeBinderException, which is shown as an error and returns false. A non-numeric window
    /// count throws FormatException from int.Parse, which propagates to LoginAsync's general
    /// handler.
    /// </summary>
    private bool GetSystemInformationFromDatabase()
    {
        IMessageService msgService = this.GetService<IMessageService>();
        IModuleContext moduleContext = this.GetService<IModuleService>()
            .GetModuleContext(this);

        CacheContainerBase commonReturnValue = CacheLegacyAccessHelpers.PerformCacheCommonResultCall(
            CacheLegacyCalls.GetCacheSystemParameters,
            moduleContext.LegacyContext.JId);
        if (commonReturnValue.ErrorCode.Value != 0)
        {
            msgService.ShowBlockingMessage(
                this,
                commonReturnValue.ErrorText,
                MessageIntention.Error);

            return false;
        }

        try
        {
            dynamic systemParameters = commonReturnValue;
            moduleContext.LegacyContext.Licensee = systemParameters.LIZENZNAME;
            moduleContext.LegacyContext.LicenseKey = systemParameters.LIZENZNUMMER;
            this.GetService<IModuleLifecycleSupervisorService>().AssureModalWindowLauncherIsRunning(
                int.Parse(systemParameters.NUMBEROFMODALWINDOWS));
            // Only the text "1" sets the flag; ToString makes numeric and string results compare
            // the same way.
            moduleContext.LegacyContext.IsRunWithVssbSpecificFeatures =
                systemParameters.VSSB.ToString() == "1"; // VSSB

            this.hybridShellMainViewModel.Licensee = moduleContext.LegacyContext.Licensee;
            this.hybridShellMainViewModel.LicenseKey = moduleContext.LegacyContext.LicenseKey;
        }
        catch (RuntimeBinderException)
        {
            msgService.ShowBlockingMessage(
                this,
                ExceptionTexts.CouldNotLoginBecauseCouldNotGetReadParameters,
                MessageIntention.Error);

            return false;
        }

        // Runs only after every parameter was read; exceptions from this registry write are not
        // caught in this method.
        RegistryAccess.SetWinnerValue(
            ShellRegistrySettings.LicenseNumberSetting,
            moduleContext.LegacyContext.LicenseKey);

        return true;
    }

    /// <summary>
    /// The demo extension user, compared case-insensitively, skips the check. Return code
    /// 1000000039 only shows the server's warning and lets the login continue. Any other non-zero
    /// ErrorCode shows an error and stops the login.
    /// </summary>
    private async Task<bool> CheckLicenseIfRequired()
    {
        // The demo extension users don't need a license.
        if (this.Username != null && this.Username.Equals(ShellConstants.DemoExtensionUser, StringComparison.InvariantCultureIgnoreCase))
        {
            return true;
        }

        IMessageService msgService = this.GetService<IMessageService>();
        IModuleContext moduleContext = this.GetService<IModuleService>()
            .GetModuleContext(this);

        CacheContainerBase commonReturnValue = await CacheLegacyAccessHelpers.PerformCacheCommonResultCallAsync(
                CacheLegacyCalls.CheckLicense,
                moduleContext.LegacyContext.JId)
            .ConfigureAwait(false);

        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000000039)
        {
            // License has expired.
            msgService.ShowBlockingMessage(
                this,
                commonReturnValue.ErrorText,
                MessageIntention.Warning);

            return true;
        }

        if (commonReturnValue.ErrorCode.Value != 0)
        {
            msgService.ShowBlockingMessage(
                this,
                commonReturnValue.ErrorText,
                MessageIntention.Error);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks the installation code without passing a JId. Return code 1000000003 hands the
    /// decision to ISetInstallCodeService, whose result becomes the return value. Otherwise a
    /// non-zero ErrorCode shows the server's text and returns false.
    /// </summary>
    private async Task<bool> HandleInstallationCodeAsync()
    {
        IMessageService msgService = this.GetService<IMessageService>();
        CacheContainerBase commonReturnValue = await CacheLegacyAccessHelpers.PerformCacheCommonResultCallAsync(
                "SYS.START.RenbeviaStart.ChkInstallCode")
            .ConfigureAwait(false);

        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000000003)
        {
            return this.GetService<ISetInstallCodeService>().SetInstallCode(this);
        }

        if (commonReturnValue.ErrorCode.Value != 0)
        {
            msgService.ShowBlockingMessage(
                this,
                commonReturnValue.ErrorText,
                MessageIntention.Error);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Logs in with username, password and Windows SID, or with the SSO token when IsPerformingSso
    /// is true, and lets HandleLoginReturnValue decide on the result. After success it fetches the
    /// operator name; an empty name only shows an error and the login continues. Host, port and
    /// connection name come from the context that EnsureServerConnectionAsync wrote.
    /// </summary>
    private bool LoginUser()
    {
        var username = this.Username;
        var password = this.Password;
        var ssoLoginToken = this.SsoLoginToken;

        IMessageService msgService = this.GetService<IMessageService>();
        IModuleContext moduleContext = this.GetService<IModuleService>()
            .GetModuleContext(this);

        string currentUserSid = GetCurrentUserSid();

        CacheContainerBase commonReturnValue = null;

        if (!this.IsPerformingSso)
        {
            this.GetService<ILoggingService>()
                .Log($"Login user {moduleContext.LegacyContext.JId}");

            commonReturnValue = CacheLegacyAccessHelpers.PerformCacheCommonResultCall(
                CacheLegacyCalls.LoginUser,
                moduleContext.LegacyContext.JId,

                username,
                password,
                string.Empty, // Not used
                currentUserSid);
        }
        else
        {
            this.GetService<ILoggingService>()
                .Log($"Login user {moduleContext.LegacyContext.JId} using SSO");

            commonReturnValue = CacheLegacyAccessHelpers.PerformCacheCommonResultCall(
                CacheLegacyCalls.LoginUserViaSso,
                moduleContext.LegacyContext.JId,

                ssoLoginToken);
        }

        if (!this.HandleLoginReturnValue(
                commonReturnValue,
                this.IsPerformingSso))
        {
            return false;
        }

        // The user logged in. We now retrieve general user information.

        var operatorSelectName = StartupHelper.GetNameOfLoggedInUser(this);
        if (string.IsNullOrWhiteSpace(operatorSelectName))
        {
            msgService.ShowBlockingMessage(
                this,
                ShellTexts.LoggedInWithoutUserMessage,
                MessageIntention.Error);
        }

        moduleContext.LegacyContext.RenbeviaUserName = operatorSelectName;
        this.hybridShellMainViewModel.RenbeviaUserName = moduleContext.LegacyContext.RenbeviaUserName;
        this.hybridShellMainViewModel.ServerName = moduleContext.LegacyContext.CacheHost;
        this.hybridShellMainViewModel.ServerPort = moduleContext.LegacyContext.CacheLegacyPort;
        this.hybridShellMainViewModel.ConnectionName = moduleContext.LegacyContext.ConnectionName;

        return true;
    }

    /// <summary>
    /// Maps the login return code to continue (true) or stop (false). Codes are checked in order,
    /// and some only warn and fall through to the final ErrorCode check. For example, 1000100030
    /// shows a warning and the result then depends on ErrorCode alone. Code 1000000063 can log out
    /// the other session and repeat the whole login through LoginUser.
    /// </summary>
    private bool HandleLoginReturnValue(
        CacheContainerBase commonReturnValue,
        bool isPerformingSso)
    {
        IMessageService msgService = this.GetService<IMessageService>();
        // Stops with the generic invalid-login text rather than the server's own text.
        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000000015)
        {
            // Invalid login?

            msgService.ShowBlockingMessage(
                this,
                ExceptionTexts.InvalidLogin,
                MessageIntention.Warning);

            return false;
        }

        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000000030)
        {
            // Invalid user?

            msgService.ShowBlockingMessage(
                this,
                commonReturnValue.ErrorText,
                MessageIntention.Warning);

            // Clears Username in addition to stopping the login.
            this.Username = string.Empty;

            return false;
        }

        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000000039)
        {
            // License has expired!

            msgService.ShowBlockingMessage(
                this,
                commonReturnValue.ErrorText,
                MessageIntention.Warning);
        }

        // Stops without any message.
        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000000059)
        {
            return false;
        }

        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000000061)
        {
            // The user already has a session in this server environment.

            if (isPerformingSso)
            {
                // This may happen when the user has performed a clean boot of windows.
                // Since sso can't assume user logoff he has to be logged off manually.
                return false;
            }

            // Without SSO the existing session is only reported, and the login counts as
            // successful without reaching the ErrorCode check below.
            msgService.ShowBlockingMessage(
                this,
                commonReturnValue.ErrorText,
                MessageIntention.Warning);

            return true;
        }

        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000000063)
        {
            // This user is logged in on another client.
            if (isPerformingSso)
            {
                // Should only happen in rare cases after a windows clean boot.
                // Other login fails of this kind will be handled elsewhere.
                return false;
            }

            // Show a Yes/No messagebox if the user logged in on another client
            bool buttonResult = msgService.GetBlockingYesNoFeedback(
                this,
                commonReturnValue.ErrorText,
                FeedbackMessageIntention.Warning,
                DefaultButton.No);

            if (!buttonResult)
            {
                return false;
            }

            // The repeated LoginUser makes the server call again and passes its result back here.
            // If the server answers 1000000063 again, the question is asked again.
            this.LogoutForeignUser(commonReturnValue); // logout the other user

            return this.LoginUser(); // login this user
        }

        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000100029)
        {
            //Password has expired.

            msgService.ShowBlockingMessage(
                this,
                ShellTexts.PasswordExpiredText,
                MessageIntention.Warning);

            return false;
        }

        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000100030)
        {
            //Password will expire soon.

            msgService.ShowBlockingMessage(
                this,
                ShellTexts.PasswordAboutToExpireText,
                MessageIntention.Warning);
        }

        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000100031)
        {
            //Password has expired or will expire soon. We are going to change the password.

            if (!isPerformingSso)
            {
                // A Yes answer starts a password change through ChangePassword. Both answers
                // return false, so the current login attempt ends either way.
                if (msgService.GetBlockingYesNoFeedback(
                    this,
                    ShellTexts.PasswordExpiredWantToChangeQuestionText,
                    FeedbackMessageIntention.Question,
                    DefaultButton.Yes))
                {
                    this.oldPasswordForPasswordChange = this.Password; // Storing this is required by the change password use case.

                    // Change password
                    this.ChangePassword();
                    return false;
                }

                // User has either changed his password or decided against it.
                return false;
            }

            msgService.ShowBlockingMessage(
                this,
                ShellTexts.CannotPerformSsoBecausePasswordExpiredText,
                MessageIntention.Warning);

            return false;
        }

        if (commonReturnValue.ReturnCode.HasValue && commonReturnValue.ReturnCode == 1000100032)
        {
            //Password will expire soon. We are giving the user the possibility to change the password.

            if (!isPerformingSso)
            {
                // Here only a Yes answer stops the login. A No answer, or SSO after its warning,
                // falls through to the ErrorCode check.
                if (msgService.GetBlockingYesNoFeedback(
                    this,
                    ShellTexts.PasswordAboutToExpireWantToChangeQuestionText,
                    FeedbackMessageIntention.Question,
                    DefaultButton.Yes))
                {
                    this.oldPasswordForPasswordChange = this.Password; // Storing this is required by the change password use case.

                    // Change password
                    this.ChangePassword();
                    return false;
                }
            }
            else
            {
                msgService.ShowBlockingMessage(
                    this,
                    ShellTexts.PasswordAboutToExpireText,
                    MessageIntention.Warning);
            }
        }

        // ErrorCode.Value throws InvalidOperationException if the response carries no error code.
        if (commonReturnValue.ErrorCode.Value != 0)
        {
            msgService.ShowBlockingMessage(
                this,
                commonReturnValue.ErrorText,
                MessageIntention.Warning);

            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds separate copies so edits do not touch AvailableConnections until SaveServerChanges.
    /// The copies keep the original order, which SelectSameConnectionForEditAsForLogin depends on.
    /// </summary>
    private void CloneAvailableConnectionsForEdit()
    {
        if (this.AvailableConnections != null)
        {
            var clonedConnections = new List<ServerConnection>();

            foreach (ServerConnection t in this.AvailableConnections)
            {
                var clonedConnection = this.CloneConnection(
                    t);

                clonedConnections.Add(
                        clonedConnection);
            }

            this.AvailableConnectionsForEdit = clonedConnections;
        }
        else
        {
            this.AvailableConnectionsForEdit = null;
        }
    }

    /// <summary>
    /// Copies name, protocol, host, port and IsEditable into new ServerConnection and ServerInfo
    /// objects, so edits to the copy leave the original endpoint unchanged.
    /// </summary>
    private ServerConnection CloneConnection(
        ServerConnection server)
    {
        ServerConnection clonedConnection = new ServerConnection(
            server.ConnectionName,
            new ServerInfo(
                server.Endpoint.Protocol,
                server.Endpoint.Host,
                server.Endpoint.Port),
            server.IsEditable);

        return clonedConnection;
    }

    /// <summary>
    /// Finds the login selection's index in AvailableConnections and selects the clone at the same
    /// index in the edit list. An index of -1, meaning not found, leaves nothing selected.
    /// AvailableConnections must not be null here.
    /// </summary>
    private void SelectSameConnectionForEditAsForLogin()
    {
        int loginIndex = this.AvailableConnections.IndexOf(
            this.SelectedConnection);
        if (loginIndex >= 0)
        {
            this.SelectedConnectionForEdit = this.AvailableConnectionsForEdit[
                loginIndex];
        }
        else
        {
            this.SelectedConnectionForEdit = null;
        }
    }
}
}
