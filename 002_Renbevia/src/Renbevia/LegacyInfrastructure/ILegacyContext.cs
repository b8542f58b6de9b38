namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// What the legacy server and the legacy program need to know of a module: connection, login,
    /// licence and the open mandator.
    /// </summary>
    public interface ILegacyContext
    {
        /// <summary>
        /// The session (job) id of the login at the legacy server.
        /// </summary>
        string JId { get; set; }

        /// <summary>
        /// The connection to the legacy server (a CacheObjectSubstitute.Factory); null while not connected.
        /// </summary>
        object CacheFactory { get; set; }

        string RenbeviaUserName { get; set; }

        string CacheHost { get; set; }

        ushort CacheLegacyPort { get; set; }

        ushort CacheWebServicePort { get; set; }

        string ConnectionName { get; set; }

        string CachePath { get; set; }

        string RenbeviaApplicationPath { get; set; }

        string Licensee { get; set; }

        string LicenseKey { get; set; }

        bool IsRunWithVssbSpecificFeatures { get; set; }

        /// <summary>
        /// The number of the global mandator (client); 0 when none is open.
        /// </summary>
        long MandatorNumber { get; set; }

        string MandatorDescription { get; set; }

        string MandatorTypDescription { get; set; }

        string MandatorStreet { get; set; }

        string MandatorPostalCode { get; set; }

        string MandatorCity { get; set; }

        int BusinessYearStartMonth { get; set; }

        int BusinessYearEndMonth { get; set; }

        long MaxPersonalAccountNumber { get; set; }

        long StandardChartOfAccounts { get; set; }

        string BaseCurrencyCode { get; set; }

        bool IsWriteProtectedMandator { get; set; }
    }
}
