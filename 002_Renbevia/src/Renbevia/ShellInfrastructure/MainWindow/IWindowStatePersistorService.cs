using System.Windows;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Keeps the position, size and state of windows between sessions.
    /// </summary>
    public interface IWindowStatePersistorService : IClientService
    {
        /// <summary>
        /// Gives the window the position, size and state it had when it closed last; a window without a stored state
        /// gets the default state. The state is stored again when the window closes.
        /// </summary>
        void RestoreWindowState(object callingViewModel, Window window, string windowId, WindowState defaultWindowState);
    }
}
