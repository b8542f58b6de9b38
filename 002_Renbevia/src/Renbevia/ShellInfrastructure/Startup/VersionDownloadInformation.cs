using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// A renbevia.json: the version of an installation bundle, where to download it and its SHA-256
    /// checksum. Beside a downloaded bundle (UpdateHelper\Updates) or on the update server.
    /// </summary>
    public class VersionDownloadInformation
    {
        private string preferedDownloadLocation;

        public string VersionNumber { get; set; }

        public string DownloadLocation { get; set; }

        /// <summary>The mirror to download from; the download location when there is none.</summary>
        public string PreferedDownloadLocation
        {
            get => string.IsNullOrWhiteSpace(this.preferedDownloadLocation) ? this.DownloadLocation : this.preferedDownloadLocation;
            set => this.preferedDownloadLocation = value;
        }

        /// <summary>SHA-256 of the bundle file, hexadecimal.</summary>
        public string Sha256 { get; set; }

        /// <exception cref="IOException">The file cannot be read.</exception>
        /// <exception cref="JsonException">The file is no version information.</exception>
        public static VersionDownloadInformation FromJsonFile(string jsonPath)
        {
            return JsonConvert.DeserializeObject<VersionDownloadInformation>(File.ReadAllText(jsonPath));
        }

        /// <summary>
        /// Whether the renbevia.json names a version newer than <paramref name="versionNumber"/> whose bundle lies
        /// valid beside it.
        /// </summary>
        /// <param name="bundleFilename">The bundle's full path when it is valid, else null.</param>
        public static bool IsValidUpdateAvailable(string jsonPath, string versionNumber, out string bundleFilename)
        {
            bundleFilename = null;
            VersionDownloadInformation information;
            try
            {
                if (!File.Exists(jsonPath))
                {
                    return false;
                }

                information = FromJsonFile(jsonPath);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is JsonException)
            {
                return false;
            }

            if (information == null || string.IsNullOrWhiteSpace(information.DownloadLocation)
                || !long.TryParse(information.VersionNumber, NumberStyles.None, CultureInfo.InvariantCulture, out var offeredVersion)
                || !long.TryParse(versionNumber, NumberStyles.None, CultureInfo.InvariantCulture, out var currentVersion)
                || offeredVersion <= currentVersion)
            {
                return false;
            }

            var candidate = Path.Combine(Path.GetDirectoryName(jsonPath), Path.GetFileName(information.DownloadLocation.Replace('\\', '/').TrimEnd('/')));
            if (!information.IsFileValid(candidate))
            {
                return false;
            }

            bundleFilename = candidate;
            return true;
        }

        /// <summary>Whether this is the information of the given version.</summary>
        public bool Equals(string versionNumber)
        {
            return versionNumber != null && string.Equals(this.VersionNumber?.Trim(), versionNumber.Trim(), StringComparison.Ordinal);
        }

        /// <summary>Whether the file is the bundle described here: it exists and has the checksum.</summary>
        public bool IsFileValid(string filename)
        {
            if (string.IsNullOrWhiteSpace(this.Sha256) || !File.Exists(filename))
            {
                return false;
            }

            using (var sha256 = SHA256.Create())
            using (var stream = File.OpenRead(filename))
            {
                var hash = BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", string.Empty);
                return string.Equals(hash, this.Sha256.Trim(), StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
