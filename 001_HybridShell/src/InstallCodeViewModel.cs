/*
 * A view model that collects an install code and an optional license number and license key, then
 * submits them through a legacy cache call. The submit command is enabled only when those values
 * pass the length rules in CanSetInstallCode. Running it shows a blocking error or warning message
 * on failure, and on success sets Successful and then HasExited. The exit command sets HasExited
 * alone, so a listener on HasExited can read Successful to tell a completed submission from a
 * plain exit.
 */
using CacheObjectSubstitute;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;
using Renbevia.ModuleBase;
using System.ComponentModel;

namespace HybridShell
{
    public class InstallCodeViewModel : ViewModelBase
    {

        #region Backing fields

        private string installCodeValue;
        /// <summary>
        /// Created on the first change and reused for every later InstallCode notification. The
        /// setter has no equality check, so assigning the same value still raises PropertyChanged.
        /// </summary>
        private PropertyChangedEventArgs installCodeChangedEventArgs;

        private string mLicenseNumberValue;

        private string mLicenseKeyValue;


        private bool hasExitedValue;
        /// <summary>
        /// HasExited and Successful also use lazily created, reused event args, as InstallCode
        /// does.
        /// </summary>
        private PropertyChangedEventArgs hasExitedChangedEventArgs;
        private bool successfulValue;
        private PropertyChangedEventArgs successfulChangedEventArgs;

        #endregion

        #region Constructors

        public InstallCodeViewModel()
        {

        }

        /// <summary>
        /// Passes the view model that created this one on to the base class.
        /// </summary>
        public InstallCodeViewModel(object generatingViewModel)
            : base(generatingViewModel)
        {

        }

        #endregion

        #region Public properties

        public string InstallCode
        {
            get
            {
                return installCodeValue;
            }
            set
            {
                installCodeValue = value;
                if (installCodeChangedEventArgs == null)
                {
                    installCodeChangedEventArgs = new PropertyChangedEventArgs("InstallCode");
                }
                NotifyPropertyChanged(installCodeChangedEventArgs);
            }
        }

        public string LicenseNumber
        {
            get
            {
                return mLicenseNumberValue;
            }
            set
            {
                // Unlike InstallCode, LicenseNumber and LicenseKey hand storage and notification
                // to the base class SetProperty.
                SetProperty(ref mLicenseNumberValue, value, "LicenseNumber");
            }
        }

        public string LicenseKey
        {
            get
            {
                return mLicenseKeyValue;
            }
            set
            {
                SetProperty(ref mLicenseKeyValue, value, "LicenseKey");
            }
        }


        public bool HasExited
        {
            get
            {
                return hasExitedValue;
            }
            set
            {
                hasExitedValue = value;
                if (hasExitedChangedEventArgs == null)
                {
                    hasExitedChangedEventArgs = new PropertyChangedEventArgs("HasExited");
                }
                NotifyPropertyChanged(hasExitedChangedEventArgs);
            }
        }

        public bool Successful
        {
            get
            {
                return successfulValue;
            }
            set
            {
                successfulValue = value;
                if (successfulChangedEventArgs == null)
                {
                    successfulChangedEventArgs = new PropertyChangedEventArgs("Successful");
                }
                NotifyPropertyChanged(successfulChangedEventArgs);
            }
        }

        #endregion

        #region Commands

        #region SetInstallCodeCommand

        private RelayCommand setInstallcodeCommandValue;

        public System.Windows.Input.ICommand SetInstallCodeCommand
        {
            get
            {
                // The command is built on first access and cached, so every binding shares one
                // instance. Its CanExecute calls CanSetInstallCode.
                if (setInstallcodeCommandValue == null)
                {
                    setInstallcodeCommandValue = new RelayCommand(
                        (param) => SetInstallCode(),
                        (param) => CanSetInstallCode());
                }
                return setInstallcodeCommandValue;
            }
        }

        /// <summary>
        /// The install code is required, while the license fields are optional but must have an
        /// exact length when given. For example, code "ABC" with an empty number and key gives
        /// true, but number "1234" gives false because its length is 4, not 5.
        /// </summary>
        public bool CanSetInstallCode()
        {
            if (string.IsNullOrEmpty(InstallCode))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(LicenseNumber) && LicenseNumber.Length != 5)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(LicenseKey) && LicenseKey.Length != 36)
            {
                return false;
            }
            return true;
        }

        public void SetInstallCode()
        {
            var messageService = ClientServiceManager.Current.GetService<IMessageService>();
            var moduleService = ClientServiceManager.Current.GetService<IModuleService>();

            var context = moduleService.GetModuleContext(this);
            // Passes the current InstallCode, LicenseNumber and LicenseKey in that order,
            // including null or empty license values.
            var cacheResult = CacheLegacyAccessHelpers.PerformCacheCommonResultCall("SYS.START.RenbeviaStart.SetInstallCode", InstallCode, LicenseNumber, LicenseKey);
            if (cacheResult.ReturnCode.HasValue)
            {
                // Only this exact ReturnCode is shown as an error and ends the method. Any other
                // return code, or none, goes on to the ErrorCode check.
                if (cacheResult.ReturnCode == 1000000005)
                {
                    messageService.ShowBlockingMessage(this, cacheResult.ErrorText, MessageIntention.Error);
                    HasExited = false;
                    return;
                }
            }
            // A nonzero ErrorCode is shown as a warning. HasExited is then set to false, which
            // still raises a change notification.
            if (cacheResult.ErrorCode.Value != 0)
            {
                messageService.ShowBlockingMessage(this, cacheResult.ErrorText, MessageIntention.Warning);
                HasExited = false;
                return;
            }
            // Successful is assigned before HasExited, so anything reacting to HasExited already
            // sees Successful as true.
            Successful = true;
            HasExited = true;
        }

        #endregion

        #region RequestExitCommand

        RelayCommand requestExitCommandValue;

        public System.Windows.Input.ICommand RequestExitCommand
        {
            get
            {
                if (requestExitCommandValue == null)
                {
                    requestExitCommandValue = new RelayCommand(
                        (param) => RequestExit()
                        );
                }
                return requestExitCommandValue;
            }
        }

        /// <summary>
        /// Leaves Successful as it is, so an exit without a successful submission reports false
        /// unless a previous call set it.
        /// </summary>
        public void RequestExit()
        {
            HasExited = true;
        }

        #endregion

        #endregion

    }

}
