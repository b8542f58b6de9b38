using Renbevia.Core;

namespace Renbevia.LegacyInfrastructure
{
    public class LegacyContext : ILegacyContext
    {
        private static volatile LegacyContext connected;

        private long mandatorNumber;

        private object cacheFactory;

        /// <summary>
        /// The context whose connection was set last; the static call helpers
        /// (<see cref="CacheLegacyAccessHelpers"/>, Renbevia.Connection.CacheWebserviceHelpers) use its connection.
        /// </summary>
        internal static LegacyContext Connected => connected;

        public string JId { get; set; }

        public object CacheFactory
        {
            get => this.cacheFactory;
            set
            {
                this.cacheFactory = value;
                if (value != null)
                {
                    connected = this;
                }
                else if (connected == this)
                {
                    connected = null;
                }
            }
        }

        public string RenbeviaUserName { get; set; }

        public string CacheHost { get; set; }

        public ushort CacheLegacyPort { get; set; }

        public ushort CacheWebServicePort { get; set; }

        public string ConnectionName { get; set; }

        public string CachePath { get; set; }

        public string RenbeviaApplicationPath { get; set; }

        public string Licensee { get; set; }

        public string LicenseKey { get; set; }

        public bool IsRunWithVssbSpecificFeatures { get; set; }

        public long MandatorNumber
        {
            get => this.mandatorNumber;
            set
            {
                if (this.NotifyOnAccessIfDeveloper && Helpers.IsDeveloperMachine())
                {
                    ClientServiceManager.Current.TryGetService(out ILoggingService logging);
                    logging?.Log("Mandantennummer direkt im LegacyContext gesetzt: " + value, ErrorSeverity.Warning);
                }

                this.mandatorNumber = value;
            }
        }

        public string MandatorDescription { get; set; }

        public string MandatorTypDescription { get; set; }

        public string MandatorStreet { get; set; }

        public string MandatorPostalCode { get; set; }

        public string MandatorCity { get; set; }

        public int BusinessYearStartMonth { get; set; }

        public int BusinessYearEndMonth { get; set; }

        public long MaxPersonalAccountNumber { get; set; }

        public long StandardChartOfAccounts { get; set; }

        public string BaseCurrencyCode { get; set; }

        public bool IsWriteProtectedMandator { get; set; }

        /// <summary>
        /// While true, a change of the mandator number outside the global mandator service is logged
        /// as a warning on developer machines.
        /// </summary>
        public bool NotifyOnAccessIfDeveloper { get; set; } = true;
    }
}
