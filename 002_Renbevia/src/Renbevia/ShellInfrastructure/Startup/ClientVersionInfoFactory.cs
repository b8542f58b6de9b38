using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Reads client version files (version.xml: &lt;ClientVersion&gt;, &lt;RequiredDbVersion&gt;): the installed
    /// client's beside the program, the server's in the Update folder of its SBCache directory, or a given
    /// one; and asks the database server for its version.
    /// </summary>
    public static class ClientVersionInfoFactory
    {
        private const string VersionFileName = "version.xml";

        private const string UpdateFolder = "Update";

        private const string ServerParameterRoutine = "Allgemein.Ausgabe.duplexPAR";

        /// <summary>
        /// The patch level of the database server (set after it was asked at login); empty while unknown.
        /// </summary>
        public static string PatchVersion { get; set; }

        /// <param name="versionFile">The version file to read; empty for the installed client's.</param>
        /// <exception cref="FileNotFoundException">The file is missing.</exception>
        /// <exception cref="IOException">The file cannot be read or holds no version.</exception>
        public static ClientVersionInfo GetClientVersionInfoLocal(string versionFile = "")
        {
            return Read(string.IsNullOrEmpty(versionFile) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, VersionFileName) : versionFile);
        }

        /// <summary>
        /// The version of the client the server offers: version.xml in the Update folder of its SBCache directory.
        /// </summary>
        public static ClientVersionInfo GetClientVersionInfoOnServer(string cachePath)
        {
            return Read(Path.Combine(cachePath, UpdateFolder, VersionFileName));
        }

        /// <summary>
        /// The version of the database of the connected server (server parameter CTRL/VERSION/DbVersion).
        /// </summary>
        /// <exception cref="BaseException">The server names no version.</exception>
        public static int GetServerVersion()
        {
            var answer = CacheLegacyAccessHelpers.PerformCacheCall(ServerParameterRoutine, "CTRL", "VERSION", "DbVersion");
            if (!int.TryParse(answer?.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var version))
            {
                throw new BaseException("Die Datenbankversion des Servers konnte nicht ermittelt werden (" + answer + ").");
            }

            return version;
        }

        /// <summary>
        /// Whether the installed client's version (with the server's patch level) lies between the two dotted versions (both included).
        /// </summary>
        public static bool IsCurrentVersionInRange(string lowestVersion, string highestVersion)
        {
            if (!Version.TryParse(GetClientVersionInfoLocal().DisplayMarketingVersion(), out var current)
                || !Version.TryParse(lowestVersion, out var lowest) || !Version.TryParse(highestVersion, out var highest))
            {
                return false;
            }

            return current >= lowest && current <= highest;
        }

        private static ClientVersionInfo Read(string versionFile)
        {
            XElement root;
            try
            {
                root = XDocument.Load(versionFile).Root;
            }
            catch (XmlException exception)
            {
                throw new IOException("Die Versionsdatei " + versionFile + " ist nicht lesbar: " + exception.Message, exception);
            }

            if (!int.TryParse((string)root?.Element("ClientVersion"), NumberStyles.None, CultureInfo.InvariantCulture, out var clientVersion)
                || !int.TryParse((string)root.Element("RequiredDbVersion"), NumberStyles.None, CultureInfo.InvariantCulture, out var requiredDbVersion))
            {
                throw new IOException("Die Versionsdatei " + versionFile + " enthält keine gültige Version.");
            }

            return new ClientVersionInfo(clientVersion, requiredDbVersion);
        }
    }
}
