using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    public interface IDownloadFileService : IClientService
    {
        /// <summary>
        /// Downloads the file at the address to the destination file; waits until it is there.
        /// </summary>
        /// <exception cref="System.Net.WebException">The file could not be downloaded.</exception>
        void DownloadFile(object callingViewModel, string sourceAddress, string destinationFile);
    }
}
