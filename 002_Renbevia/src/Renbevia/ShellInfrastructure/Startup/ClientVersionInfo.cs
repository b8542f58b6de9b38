using System.Globalization;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// The version of a client and the database version it requires. Versions are numbered
    /// year * 100 + release (202601 is the first release of 2026, shown as 2026.1); the patches of a
    /// release count up by one.
    /// </summary>
    public class ClientVersionInfo
    {
        public ClientVersionInfo(int clientVersion, int requiredDbVersion)
        {
            this.ClientVersion = clientVersion;
            this.RequiredDbVersion = requiredDbVersion;
        }

        public int ClientVersion { get; }

        public int RequiredDbVersion { get; }

        /// <summary>
        /// The client version as the user knows it, with the patch level of the database server when it is known (2026.1.3).
        /// </summary>
        public string DisplayMarketingVersion()
        {
            var patchVersion = ClientVersionInfoFactory.PatchVersion;
            return string.IsNullOrWhiteSpace(patchVersion) ? Display(this.ClientVersion) : Display(this.ClientVersion) + "." + patchVersion.Trim();
        }

        /// <summary>
        /// The required database version as year and release (2026.1).
        /// </summary>
        public string DisplayRequiredDbVersion()
        {
            return Display(this.RequiredDbVersion);
        }

        private static string Display(int version)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", version / 100, version % 100);
        }
    }
}
