using System;
using System.IO;
using System.Net;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Downloads from the update server through the configured proxy. The file appears under its
    /// name only when it is complete.
    /// </summary>
    public class DownloadFileService : IDownloadFileService
    {
        public void DownloadFile(object callingViewModel, string sourceAddress, string destinationFile)
        {
            var partFile = destinationFile + ".part";
            ClientServiceManager.Current.TryGetService(out ILoggingService logging);
            logging?.Log("Lade " + sourceAddress + " nach " + destinationFile);
            try
            {
                using (var webClient = NetworkHelper.GetWebClientWithConfiguredProxy())
                {
                    webClient.DownloadFile(new Uri(sourceAddress), partFile);
                }

                if (File.Exists(destinationFile))
                {
                    File.Delete(destinationFile);
                }

                File.Move(partFile, destinationFile);
            }
            finally
            {
                if (File.Exists(partFile))
                {
                    File.Delete(partFile);
                }
            }
        }
    }
}
