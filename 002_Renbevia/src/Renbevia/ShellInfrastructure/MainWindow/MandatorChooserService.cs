using System.Globalization;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Hands the mandator (client) of a module context to the legacy server and fills the context's mandator fields.
    /// </summary>
    public interface IMandatorChooserService : IClientService
    {
        /// <summary>
        /// Makes the mandator number of the context the global mandator at the legacy server and fills the context's
        /// mandator fields from the server's answer.
        /// </summary>
        /// <exception cref="ShellException">The server does not know the mandator or the call failed.</exception>
        void UpdateModuleContext(IModuleContext moduleContext);

        /// <summary>
        /// Fills the context's mandator fields with the data of its mandator number; needs no login and leaves the
        /// user's global mandator as it is.
        /// </summary>
        /// <exception cref="ShellException">The server does not know the mandator or the call failed.</exception>
        void FillModuleContext(IModuleContext moduleContext);
    }

    public class MandatorChooserService : IMandatorChooserService
    {
        private const string SetGlobalMandatorRoutine = "SYS.START.RenbeviaStart.SetGlobalMandator";

        private const string GetMandatorDataRoutine = "SYS.START.RenbeviaStart.GetMandatorData";

        public void UpdateModuleContext(IModuleContext moduleContext)
        {
            FillModuleContext(moduleContext, SetGlobalMandatorRoutine);
        }

        public void FillModuleContext(IModuleContext moduleContext)
        {
            FillModuleContext(moduleContext, GetMandatorDataRoutine);
        }

        private static void FillModuleContext(IModuleContext moduleContext, string routine)
        {
            var legacyContext = moduleContext.LegacyContext;
            CacheContainerBase result;
            try
            {
                result = CacheLegacyAccessHelpers.PerformCacheCommonResultCall(routine, legacyContext.JId, legacyContext.MandatorNumber);
            }
            catch (CacheLegacyCallException exception)
            {
                throw new ShellException(exception.Message, exception);
            }

            if (result.ErrorCode != 0)
            {
                throw new ShellException(result.ErrorText, null);
            }

            dynamic mandator = result;
            legacyContext.MandatorDescription = mandator.MANDATORDESCRIPTION;
            legacyContext.MandatorTypDescription = mandator.MANDATORTYPDESCRIPTION;
            legacyContext.MandatorStreet = mandator.MANDATORSTREET;
            legacyContext.MandatorPostalCode = mandator.MANDATORPOSTALCODE;
            legacyContext.MandatorCity = mandator.MANDATORCITY;
            legacyContext.BusinessYearStartMonth = (int)ToNumber(mandator.BUSINESSYEARSTARTMONTH);
            legacyContext.BusinessYearEndMonth = (int)ToNumber(mandator.BUSINESSYEARENDMONTH);
            legacyContext.MaxPersonalAccountNumber = ToNumber(mandator.MAXPERSONALACCOUNTNUMBER);
            legacyContext.StandardChartOfAccounts = ToNumber(mandator.STANDARDCHARTOFACCOUNTS);
            legacyContext.BaseCurrencyCode = mandator.BASECURRENCYCODE;
            legacyContext.IsWriteProtectedMandator = mandator.ISWRITEPROTECTEDMANDATOR == "1";
        }

        private static long ToNumber(string value)
        {
            long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number);
            return number;
        }
    }
}
