using Renbevia.Core;
using HybridShell.Resources;
using Renbevia.LegacyInfrastructure;
using Renbevia.ShellInfrastructure;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace HybridShell
{
    /// <summary>
    /// Provides the login service.
    /// </summary>
    public class LoginService : ILoginService
    {
        /// <summary>
        /// Perfrom a automatic login.
        /// If this is not possible, asks the user for login information.
        /// </summary>
        /// <param name="callingViewModel">Calling view model.</param>
        /// <returns>Task with login state.</returns>
        async Task<bool> ILoginService.LoginAsync(object callingViewModel)
        {
            if (callingViewModel == null)
            {
                throw new ArgumentNullException(nameof(callingViewModel));
            }

            var viewModel = new LoginViewModel(callingViewModel);

            if (!viewModel.HasExited)
            {
                // register current view model in splashscreen for preventing {Binding} issues in WPF.
                SplashScreen.Current.SetValue(MvvmHelperService.RegisterDataContextAsViewModelProperty, true);
                SplashScreen.Current.DataContext = viewModel;

                ClientServiceManager.Current.GetService<ILoggingService>().Log("HandleJobsWhichRequireTemporaryConnections", ErrorSeverity.DebugMessage);
                await viewModel.HandleJobsWhichRequireTemporaryConnections();
                ClientServiceManager.Current.GetService<ILoggingService>().Log("Finished HandleJobsWhichRequireTemporaryConnections", ErrorSeverity.DebugMessage);

                viewModel.SetStatusTextToClientVersion();

                if (viewModel.IsLoggedIn)
                {
                    SplashScreen.Current.DataContext = null;
                    return true;
                }

                // silent login has not worked, so show login window
                PerformInteractiveLogin(viewModel);
            }

            return viewModel.IsLoggedIn;
        }

        /// <summary>
        /// Performs the login interactively by showing the login view as an modal dialog to the user.
        /// </summary>
        /// <param name="viewModel">The view model to use for the login view.</param>
        private static void PerformInteractiveLogin(LoginViewModel viewModel)
        {
            var loginView = new LoginView();
            loginView.DataContext = viewModel;
            try
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log("Show LoginDialog", ErrorSeverity.DebugMessage);

                Helpers.ClearDispatcherQueue(DispatcherPriority.Normal);
                loginView.ShowDialog();
            }
            catch (InvalidOperationException ile)
            {
                throw new ShellException(string.Format(ExceptionTexts.CouldNotShowDialog, typeof(LoginView).Name), ile);
            }

            // reset owner as window should be "free" after closing the dialog
            loginView.Owner = null;
        }

        /// <summary>
        /// Disallow sso and perfroms a login.
        /// </summary>
        /// <param name="callingViewModel">Calling view model.</param>
        /// <returns>Login state.</returns>
        bool ILoginService.LoginPreventingSso(object callingViewModel)
        {
            if (callingViewModel == null)
            {
                throw new ArgumentNullException(nameof(callingViewModel));
            }

            var viewModel = new LoginViewModel(callingViewModel);
            if (!viewModel.HasExited)
            {
                PerformInteractiveLogin(viewModel);
            }

            return viewModel.IsLoggedIn;
        }

        /// <summary>
        /// Performs a login using the given endpoint and credtinals.
        /// </summary>
        /// <param name="callingViewModel">The calling view model.</param>
        /// <param name="host">The host to use.</param>
        /// <param name="port">The port to use.</param>
        /// <param name="username">The username to use.</param>
        /// <param name="password">The password to use.</param>
        /// <returns>Login state.</returns>
        async Task<bool> ILoginService.LoginWithGivenEndpointAndCredentialsAsync(object callingViewModel, string host, ushort port, string username, string password)
        {
            if (callingViewModel == null)
            {
                throw new ArgumentNullException(nameof(callingViewModel));
            }

            var viewModel = new LoginViewModel(callingViewModel);

            if (!viewModel.HasExited)
            {
                // register current view model in splashscreen for preventing {Binding} issues in WPF.
                SplashScreen.Current.SetValue(MvvmHelperService.RegisterDataContextAsViewModelProperty, true);
                SplashScreen.Current.DataContext = viewModel;

                viewModel.Username = username;
                viewModel.Password = password;
                viewModel.SelectedConnection = new ServerConnection(string.Format(ShellConstants.HostAndPortPattern, host, port), new ServerInfo(host, port), false);

                await viewModel.LoginAsync();
                SplashScreen.Current.DataContext = null;
            }

            return viewModel.IsLoggedIn;
        }

        /// <summary>
        /// Performs a login with the given endpoint.
        /// Then displays the login view as an modal dialog to the user.
        /// </summary>
        /// <param name="callingViewModel">The calling view model.</param>
        /// <param name="host">The host to use.</param>
        /// <param name="port">The port to use.</param>
        /// <returns>Login state.</returns>
        bool ILoginService.LoginWithGivenEndpoint(object callingViewModel, string host, ushort port)
        {
            if (callingViewModel == null)
            {
                throw new ArgumentNullException(nameof(callingViewModel));
            }

            var viewModel = new LoginViewModel(callingViewModel);

            if (!viewModel.HasExited)
            {
                var selectedConnection = new ServerConnection(string.Format(ShellConstants.HostAndPortPattern, host, port), new ServerInfo(host, port), false);
                viewModel.HasFixedConnectionOnly = true;
                viewModel.SelectedConnection = selectedConnection;
                viewModel.AvailableConnections.Clear();
                viewModel.AvailableConnections.Add(selectedConnection);

                PerformInteractiveLogin(viewModel);
            }

            return viewModel.IsLoggedIn;
        }

        /// <summary>
        /// Performs logout procedure.
        /// </summary>
        /// <param name="callingViewModel">View Model that calls this method.</param>
        /// <param name="isShutDown">True if the user wants to shut down. False if the user only wants to logout.</param>
        /// <returns>True if the module service is available, else false.</returns>
        bool ILoginService.Logout(object callingViewModel, bool isShutDown)
        {
            ClientServiceManager.Current.TryGetService<IModuleService>(out var moduleService);
            if (moduleService != null)
            {
                try
                {
                    LogoutUser(callingViewModel, isShutDown);
                }
                finally
                {
                    NetworkHelper.DisposeServerConnection(moduleService.GetModuleContext(callingViewModel));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Logout the actual user and cleans up all services and user infos.
        /// </summary>
        /// <param name="callingViewModel">The calling view model.</param>
        /// <param name="isShutDown">True if the user wants to shut down. False if the user only wants to logout.</param>
        /// <returns>Returns true if successfull otherwise false.</returns>
        private bool LogoutUser(object callingViewModel, bool isShutDown)
        {
            var moduleContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(System.Windows.Application.Current);
            if (moduleContext.LegacyContext.CacheFactory == null)
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log("Logout not possible no connection", ErrorSeverity.DebugMessage);
                return false;
            }

            // Logout process inclusive shutdown
            ClientServiceManager.Current.GetService<IEventAggregatorService>().PublishProcessIndependent(new UserLogsOut() { IsShutDown = isShutDown });

            // stop periodical checks for new news
            ClientServiceManager.Current.GetService<INewsService>().DisablePeriodicalCheckForNewNews(callingViewModel);
            ClientServiceManager.Current.GetService<IWebinarInfoService>().DisablePeriodicalCheckForNewNews(callingViewModel);
            ClientServiceManager.Current.GetService<IUserLogService>().DisablePeriodicalCheckForUnreadMessages(callingViewModel);
            ClientServiceManager.Current.GetService<IModuleLauncherHintsService>().DisablePeriodicalCheckForUpdate(callingViewModel);
            ClientServiceManager.Current.GetService<ICustomerFeedbackService>().DisablePeriodicalCheckForUpdate(callingViewModel);

            try
            {
                ClientServiceManager.Current.GetService<IOutOfProcessUserLoginStatePropagatorService>().Logout();

                ClientServiceManager.Current.GetService<ILoggingService>().Log("Logout user " + moduleContext.LegacyContext.JId, ErrorSeverity.DebugMessage);
                var result = CacheLegacyAccessHelpers.PerformCacheCommonResultCall(
                    CacheLegacyCalls.LogoutUser,
                    new object[] { moduleContext.LegacyContext.JId, string.Empty });

                if (result.ErrorCode.Value != 0)
                {
                    throw new ShellException(result.ErrorText, null);
                }
            }
            catch (CacheLegacyCallException lce)
            {
                throw new ShellException(ExceptionTexts.ErrorLogginOutUser, lce);
            }

            moduleContext.LegacyContext.RenbeviaUserName = null;

            ClientServiceManager.Current.GetService<IServerCallbackService>().Disconnect(callingViewModel);

            return true;
        }
    }
}
