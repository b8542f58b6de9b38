using System.Windows;
using Renbevia.Core;
using Renbevia.Win32;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Keeps the login of the shell in the Winner values the other processes read: LoggedInUserName and
    /// LoggedInJId while a user is logged in, empty after the logout.
    /// </summary>
    public class OutOfProcessUserLoginStatePropagatorService : IOutOfProcessUserLoginStatePropagatorService
    {
        private const string UserNameSetting = "LoggedInUserName";

        private const string JIdSetting = "LoggedInJId";

        public void Login()
        {
            var legacyContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(Application.Current).LegacyContext;
            Write(legacyContext.RenbeviaUserName, legacyContext.JId);
        }

        public void Logout()
        {
            Write(string.Empty, string.Empty);
        }

        private static void Write(string userName, string jId)
        {
            try
            {
                RegistryAccess.SetWinnerValue(UserNameSetting, userName);
                RegistryAccess.SetWinnerValue(JIdSetting, jId);
            }
            catch (RegistryAccessFailedException exception)
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log(exception.Message, ErrorSeverity.Warning);
            }
        }
    }
}
