using System.Windows;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Knows the hub windows, the windows that show tabbed modules (the main window and e.g. the document hub).
    /// </summary>
    public interface IHubWindowManager : IClientService
    {
        void RegisterHubWindow(string hubId, Window window);

        /// <summary>The hub window with the id, or null.</summary>
        Window GetHubWindow(string hubId);
    }
}
