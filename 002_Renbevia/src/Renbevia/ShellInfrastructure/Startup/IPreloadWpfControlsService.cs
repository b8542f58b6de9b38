using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    public interface IPreloadWpfControlsService : IClientService
    {
        /// <summary>
        /// Creates the common controls once while the program is idle, so that the first window that shows them opens fast.
        /// </summary>
        void Preload();
    }
}
