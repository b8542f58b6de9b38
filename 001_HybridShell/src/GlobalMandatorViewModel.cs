/*
 * Holds the shell's view of the current global mandator. UpdateGlobalMandator copies master data
 * from the module's legacy context into bindable properties. It then asks the legacy cache for the
 * sum of vouchers towards the accountant office and formats the result into a display string. Each
 * property setter raises PropertyChanged with a cached event-args instance. Three lazily created
 * commands open the master-data module, open the allocation-procedure module, or close the
 * mandator, and their can-execute checks read GlobalMandatorNumber and the voucher text.
 */
using Renbevia.Core;
using Renbevia.ShellInfrastructure;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using HybridShell.Resources;
using Renbevia.LegacyInfrastructure;
using Renbevia.ModuleCore;
using Renbevia.Module.TaxComfort.ModuleControlSettings;

namespace HybridShell
{
    /// <summary>
    /// All state comes from UpdateGlobalMandator and is cleared by Reset; the commands depend on
    /// that state only through their can-execute predicates.
    /// </summary>
    public class GlobalMandatorViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns the task of the voucher-sum lookup, so a caller that awaits it sees the voucher
        /// text settled; the master-data properties are set synchronously before that lookup's
        /// first await.
        /// </summary>
        public Task UpdateGlobalMandator()
        {
            // The context is resolved through the base class's GetService with this view model as
            // key, and the same instance is handed to the voucher lookup, so both parts read one
            // mandator.
            var legacyContext = GetService<IModuleService>().GetModuleContext(this).LegacyContext;

            // Each assignment fires its own PropertyChanged, so bindings update field by field; no
            // equality check suppresses a notification when a value is unchanged.
            GlobalMandatorNumber = legacyContext.MandatorNumber;
            GlobalMandatorDescription = legacyContext.MandatorDescription;
            GlobalMandatorTyp = legacyContext.MandatorTypDescription;
            GlobalMandatorStreetAndNumber = legacyContext.MandatorStreet;
            GlobalMandatorPostalCode = legacyContext.MandatorPostalCode;
            GlobalMandatorCity = legacyContext.MandatorCity;
            GlobalMandatorBusinessYearStartMonth = legacyContext.BusinessYearStartMonth;
            GlobalMandatorBusinessYearEndMonth = legacyContext.BusinessYearEndMonth;
            GlobalMandatorMaxCustomerVendorAccountNumber = legacyContext.MaxPersonalAccountNumber;
            GlobalMandatorStandardChartOfAccounts = legacyContext.StandardChartOfAccounts;
            GlobalMandatorIsWriteProtected = legacyContext.IsWriteProtectedMandator;


            // Until this lookup completes, GlobalMandatorSumOfVoucherTowardsAccountantOffice keeps
            // whatever text it held before, which may belong to the previously loaded mandator.
            return UpdateGlobalMandatorInformationSumOfVoucher(legacyContext);
        }

        /// <summary>
        /// Null means no mandator is loaded, and it is what Reset restores.
        /// </summary>
        private long? globalMandatorNumberValue;
        /// <summary>
        /// Built on the first set and reused for every later notification, so no new args object is
        /// allocated per change; every property below follows the same pattern.
        /// </summary>
        private PropertyChangedEventArgs globalMandatorNumberChangedEventArgs;
        public long? GlobalMandatorNumber
        {
            get { return globalMandatorNumberValue; }
            set
            {
                globalMandatorNumberValue = value;
                if (globalMandatorNumberChangedEventArgs == null)
                {
                    globalMandatorNumberChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorNumber");
                }
                // Raised on every assignment, even when the new value equals the old one.
                NotifyPropertyChanged(globalMandatorNumberChangedEventArgs);
            }
        }

        private string globalMandatorDescriptionValue;
        private PropertyChangedEventArgs globalMandatorDescriptionChangedEventArgs;
        public string GlobalMandatorDescription
        {
            get { return globalMandatorDescriptionValue; }
            set
            {
                globalMandatorDescriptionValue = value;
                if (globalMandatorDescriptionChangedEventArgs == null)
                {
                    globalMandatorDescriptionChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorDescription");
                }
                NotifyPropertyChanged(globalMandatorDescriptionChangedEventArgs);
            }
        }

        private string globalMandatorStreetAndNumberValue;
        private PropertyChangedEventArgs globalMandatorStreetAndNumberChangedEventArgs;
        public string GlobalMandatorStreetAndNumber
        {
            get { return globalMandatorStreetAndNumberValue; }
            set
            {
                globalMandatorStreetAndNumberValue = value;
                if (globalMandatorStreetAndNumberChangedEventArgs == null)
                {
                    globalMandatorStreetAndNumberChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorStreetAndNumber");
                }
                NotifyPropertyChanged(globalMandatorStreetAndNumberChangedEventArgs);
            }
        }


        private string globalMandatorPostalCodeValue;
        private PropertyChangedEventArgs globalMandatorPostalCodeChangedEventArgs;
        public string GlobalMandatorPostalCode
        {
            get { return globalMandatorPostalCodeValue; }
            set
            {
                globalMandatorPostalCodeValue = value;
                if (globalMandatorPostalCodeChangedEventArgs == null)
                {
                    globalMandatorPostalCodeChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorPostalCode");
                }
                NotifyPropertyChanged(globalMandatorPostalCodeChangedEventArgs);
            }
        }
        /// <summary>
        /// Reset puts this back to 0, which is default(int) rather than a calendar month, since an
        /// int cannot hold null.
        /// </summary>
        private int globalMandatorBusinessYearStartMonthValue;
        private PropertyChangedEventArgs globalMandatorBusinessYearStartMonthChangedEventArgs;
        public int GlobalMandatorBusinessYearStartMonth
        {
            get { return globalMandatorBusinessYearStartMonthValue; }
            set
            {
                globalMandatorBusinessYearStartMonthValue = value;
                if (globalMandatorBusinessYearStartMonthChangedEventArgs == null)
                {
                    globalMandatorBusinessYearStartMonthChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorBusinessYearStartMonth");
                }
                NotifyPropertyChanged(globalMandatorBusinessYearStartMonthChangedEventArgs);
            }
        }
        private int globalMandatorBusinessYearEndMonthValue;
        private PropertyChangedEventArgs globalMandatorBusinessYearEndMonthChangedEventArgs;
        public int GlobalMandatorBusinessYearEndMonth
        {
            get { return globalMandatorBusinessYearEndMonthValue; }
            set
            {
                globalMandatorBusinessYearEndMonthValue = value;
                if (globalMandatorBusinessYearEndMonthChangedEventArgs == null)
                {
                    globalMandatorBusinessYearEndMonthChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorBusinessYearEndMonth");
                }
                NotifyPropertyChanged(globalMandatorBusinessYearEndMonthChangedEventArgs);
            }
        }
        private long? globalMandatorStandardChartOfAccountsValue;
        private PropertyChangedEventArgs globalMandatorStandardChartOfAccountsChangedEventArgs;
        public long? GlobalMandatorStandardChartOfAccounts
        {
            get { return globalMandatorStandardChartOfAccountsValue; }
            set
            {
                globalMandatorStandardChartOfAccountsValue = value;
                if (globalMandatorStandardChartOfAccountsChangedEventArgs == null)
                {
                    globalMandatorStandardChartOfAccountsChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorStandardChartOfAccounts");
                }
                NotifyPropertyChanged(globalMandatorStandardChartOfAccountsChangedEventArgs);
            }
        }
        private long? globalMandatorMaxCustomerVendorAccountNumberValue;
        private PropertyChangedEventArgs globalMandatorMaxCustomerVendorAccountNumberChangedEventArgs;
        public long? GlobalMandatorMaxCustomerVendorAccountNumber
        {
            get { return globalMandatorMaxCustomerVendorAccountNumberValue; }
            set
            {
                globalMandatorMaxCustomerVendorAccountNumberValue = value;
                if (globalMandatorMaxCustomerVendorAccountNumberChangedEventArgs == null)
                {
                    globalMandatorMaxCustomerVendorAccountNumberChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorMaxCustomerVendorAccountNumber");
                }
                NotifyPropertyChanged(globalMandatorMaxCustomerVendorAccountNumberChangedEventArgs);
            }
        }
        private string globalMandatorCityValue;
        private PropertyChangedEventArgs globalMandatorCityChangedEventArgs;
        public string GlobalMandatorCity
        {
            get { return globalMandatorCityValue; }
            set
            {
                globalMandatorCityValue = value;
                if (globalMandatorCityChangedEventArgs == null)
                {
                    globalMandatorCityChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorCity");
                }
                NotifyPropertyChanged(globalMandatorCityChangedEventArgs);
            }
        }
        private string globalMandatorTypValue;
        private PropertyChangedEventArgs globalMandatorTypChangedEventArgs;
        public string GlobalMandatorTyp
        {
            get { return globalMandatorTypValue; }
            set
            {
                globalMandatorTypValue = value;
                if (globalMandatorTypChangedEventArgs == null)
                {
                    globalMandatorTypChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorTyp");
                }
                NotifyPropertyChanged(globalMandatorTypChangedEventArgs);
            }
        }
        /// <summary>
        /// Reset restores false, so a cleared view model reports not write-protected.
        /// </summary>
        private bool globalMandatorIsWriteProtectedValue;
        private PropertyChangedEventArgs globalMandatorIsWriteProtectedChangedEventArgs;
        public bool GlobalMandatorIsWriteProtected
        {
            get { return globalMandatorIsWriteProtectedValue; }
            set
            {
                globalMandatorIsWriteProtectedValue = value;
                if (globalMandatorIsWriteProtectedChangedEventArgs == null)
                {
                    globalMandatorIsWriteProtectedChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorIsWriteProtected");
                }
                NotifyPropertyChanged(globalMandatorIsWriteProtectedChangedEventArgs);
            }
        }
        /// <summary>
        /// Created on first read of the property and reused afterwards, so every binding receives
        /// the same command instance.
        /// </summary>
        private RelayCommand showMandatorMasterDataCommandValue;
        public ICommand ShowMandatorMasterDataCommand
        {
            get
            {
                // The execute action ignores the command parameter; the can-execute delegate
                // passes it on but CanShowMandatorMasterData does not read it.
                return showMandatorMasterDataCommandValue ?? (showMandatorMasterDataCommandValue = new RelayCommand(param => this.ShowMandatorMasterData(),
                    param => CanShowMandatorMasterData(param)));
            }
        }

        /// <summary>
        /// Null and zero both count as no mandator, so the command is disabled after Reset and for
        /// a context whose number is 0.
        /// </summary>
        public bool CanShowMandatorMasterData(object parameter)
        {
            return GlobalMandatorNumber != null && GlobalMandatorNumber != 0;
        }

        public void ShowMandatorMasterData()
        {
            // Launched through the lifecycle supervisor with this view model as owner; unlike the
            // details command, no exception is caught here.
            ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>().LaunchModule(this, (UniqueStartupId)ModuleStartupKeys.MandatorMasterData);
        }


        /// <summary>
        /// The calling view model is passed unchanged to ViewModelBase.
        /// </summary>
        public GlobalMandatorViewModel(object callingViewModel) : base(callingViewModel)
        {
        }

        private string globalMandatorSumOfVoucherTowardsAccountantOfficeValue;
        private PropertyChangedEventArgs globalMandatorSumOfVoucherTowardsAccountantOfficeChangedEventArgs;
        private RelayCommand showMandatorDetailsOfVoucherTowardsAccountantOfficeCommandValue;
        private RelayCommand closeGlobalMandatorCommandValue;

        /// <summary>
        /// Empty or null text also disables the details command through its can-execute check.
        /// </summary>
        public string GlobalMandatorSumOfVoucherTowardsAccountantOffice
        {
            get { return globalMandatorSumOfVoucherTowardsAccountantOfficeValue; }
            set
            {
                globalMandatorSumOfVoucherTowardsAccountantOfficeValue = value;
                if (globalMandatorSumOfVoucherTowardsAccountantOfficeChangedEventArgs == null)
                {
                    globalMandatorSumOfVoucherTowardsAccountantOfficeChangedEventArgs = new PropertyChangedEventArgs("GlobalMandatorSumOfVoucherTowardsAccountantOffice");
                }
                NotifyPropertyChanged(globalMandatorSumOfVoucherTowardsAccountantOfficeChangedEventArgs);
            }
        }
        public ICommand ShowMandatorDetailsOfVoucherTowardsAccountantOfficeCommand
        {
            get
            {
                return showMandatorDetailsOfVoucherTowardsAccountantOfficeCommandValue ?? (showMandatorDetailsOfVoucherTowardsAccountantOfficeCommandValue = new RelayCommand(param => this.ShowMandatorDetailsOfVoucherTowardsAccountantOffice(param),
                    param => this.CanShowMandatorDetailsOfVoucherTowardsAccountantOffice(param)));
            }
        }

        /// <summary>
        /// Handles three outcomes of the cache call. An error code of -1 silently leaves empty
        /// text, a zero code produces the formatted sum, and any other code shows the error text as
        /// a warning. Only CacheLegacyCallException is caught, so other exceptions fault the
        /// returned task.
        /// </summary>
        private async Task UpdateGlobalMandatorInformationSumOfVoucher(ILegacyContext legacyContext)
        {
            try
            {
                // The call is keyed by the context's JId and mandator number.
                string cacheResult = await CacheLegacyAccessHelpers.PerformCacheCallAsync(CacheLegacyCalls.GetAndUpdateSumOfVoucherTowardsAccountantOffice, legacyContext.JId, legacyContext.MandatorNumber);
                // Returns early with empty text and no message, unlike the other failure paths.
                if (CacheLegacyAccessHelpers.GetErc(cacheResult) == -1)
                {
                    GlobalMandatorSumOfVoucherTowardsAccountantOffice = "";
                    return;
                }
                else if (CacheLegacyAccessHelpers.IsErcZero(cacheResult))
                {
                    // The payload left after the error information is split into pieces. The code
                    // reads pieces 0 to 3 by position as balance, currency, debit/credit marker
                    // and partner code, so it expects at least four.
                    var listArgs = CacheLegacyAccessHelpers.GetPieces(CacheLegacyAccessHelpers.GetResultWithoutErrorInfo(cacheResult));

                    // Whitespace-only markers are replaced by an empty string so they do not
                    // appear in the display text.
                    var sumOfVoucherArgs = new
                    {
                        Saldo = listArgs[0],
                        Currency = listArgs[1],
                        SollHabenKennzeichen = !String.IsNullOrWhiteSpace(listArgs[2]) ? listArgs[2] : "",
                        PartnerCode = listArgs[3]
                    };

                    // Example: pieces "120.50", "EUR", "S" produce the prefix text followed by "
                    // 120.50 EUR S". A blank marker gives "… 120.50 EUR " with a trailing space,
                    // because the space before the marker is always appended.
                    GlobalMandatorSumOfVoucherTowardsAccountantOffice = ShellTexts.VoucherTowardsAccountantOfficeText + " " + sumOfVoucherArgs.Saldo + " " + sumOfVoucherArgs.Currency + " " + sumOfVoucherArgs.SollHabenKennzeichen;
                    return;
                }
                else
                {
                    // For any other error code the error text is shown as a blocking warning, and
                    // execution then falls through to the empty assignment after the try block.
                    string errorText = CacheLegacyAccessHelpers.GetErx(cacheResult);
                    ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingErrorMessage(this, errorText, ErrorSeverity.Warning);
                }
            }
            catch (CacheLegacyCallException ex)
            {
                // The user sees the fixed message text plus the exception's message, and the
                // voucher text is cleared below afterwards.
                ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingErrorMessage(this, "Offene Posten gegenüber der Kanzlei können nicht angezeigt werden: " + ex.Message, ErrorSeverity.Warning);
            }
            // Reached only from the non-zero error branch and from the catch; both leave empty
            // text, which disables the details command.
            GlobalMandatorSumOfVoucherTowardsAccountantOffice = "";
        }

        /// <summary>
        /// Needs a non-zero mandator and a non-empty voucher text. It therefore stays disabled
        /// after a -1 result, after a failed lookup, and after Reset sets the text to null.
        /// </summary>
        public bool CanShowMandatorDetailsOfVoucherTowardsAccountantOffice(object parameter)
        {
            return GlobalMandatorNumber != null && GlobalMandatorNumber != 0 && !String.IsNullOrEmpty(GlobalMandatorSumOfVoucherTowardsAccountantOffice);
        }

        public void ShowMandatorDetailsOfVoucherTowardsAccountantOffice(object parameter)
        {
            try
            {
                // Opens the allocation procedure module with this view model as owner; the command
                // parameter is not used.
                ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>().LaunchModule(this, (UniqueStartupId)ModuleStartupKeys.AllocationProcedureStartup);
            }
            catch (RecoverableModuleExecutionException ex)
            {
                // Only recoverable module errors are reported as a blocking message; any other
                // exception propagates to whoever executed the command.
                ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingErrorMessage(this, ex.Message);
            }
        }

        public ICommand CloseGlobalMandatorCommand
        {
            get
            {
                return closeGlobalMandatorCommandValue ?? (closeGlobalMandatorCommandValue = new RelayCommand(param => this.CloseGlobalMandator(),
                    param => this.CanCloseGlobalMandator(param)));
            }
        }

        /// <summary>
        /// Only null blocks closing, so a mandator number of 0 still enables this command while the
        /// two show commands are disabled for it.
        /// </summary>
        public bool CanCloseGlobalMandator(object parameter)
        {
            return GlobalMandatorNumber != null;
        }

        public void CloseGlobalMandator()
        {
            // The service decides whether the close succeeded. Local state is cleared only when it
            // returns true; on false every property keeps its value.
            if(ClientServiceManager.Current.GetService<IGlobalMandatorService>().CloseGlobalMandator(this))
            {
                Reset();
            }
        }

        /// <summary>
        /// Sets each property to null, false or 0 and raises PropertyChanged for each. Because the
        /// number becomes null, every command's can-execute check returns false afterwards.
        /// </summary>
        public void Reset()
        {
            GlobalMandatorNumber = null;
            GlobalMandatorDescription = null;
            GlobalMandatorStreetAndNumber = null;
            GlobalMandatorPostalCode = null;
            GlobalMandatorCity = null;
            GlobalMandatorTyp = null;
            GlobalMandatorIsWriteProtected = false;
            GlobalMandatorBusinessYearStartMonth = default(int);
            GlobalMandatorBusinessYearEndMonth = default(int);
            GlobalMandatorMaxCustomerVendorAccountNumber = null;
            GlobalMandatorStandardChartOfAccounts = null;
            // Null here and the empty string set elsewhere both count as absent for
            // CanShowMandatorDetailsOfVoucherTowardsAccountantOffice, which tests with
            // IsNullOrEmpty.
            GlobalMandatorSumOfVoucherTowardsAccountantOffice = null;
        }
    }
}
