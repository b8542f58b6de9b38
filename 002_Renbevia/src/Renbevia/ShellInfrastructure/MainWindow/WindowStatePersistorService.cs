using System.Windows;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Keeps the window states in the user settings (context "WindowStates", one entry per window id).
    /// </summary>
    public class WindowStatePersistorService : IWindowStatePersistorService
    {
        private const string SettingsContext = "WindowStates";

        public void RestoreWindowState(object callingViewModel, Window window, string windowId, WindowState defaultWindowState)
        {
            if (window == null)
            {
                return;
            }

            var userSettings = ClientServiceManager.Current.GetService<IUserSettingsService>();
            var placement = userSettings.GetUserSettings<WindowPlacement>(callingViewModel, windowId, SettingsContext);
            if (placement == null)
            {
                window.WindowState = defaultWindowState;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = placement.Left;
                window.Top = placement.Top;
                window.Width = placement.Width;
                window.Height = placement.Height;
                window.WindowState = placement.IsMaximized ? WindowState.Maximized : WindowState.Normal;
            }

            window.Closing += (sender, args) =>
            {
                if (args.Cancel)
                {
                    return;
                }

                var bounds = window.RestoreBounds;
                if (bounds.IsEmpty)
                {
                    return;
                }

                userSettings.SetUserSettings(callingViewModel, windowId, new WindowPlacement
                {
                    Left = bounds.Left,
                    Top = bounds.Top,
                    Width = bounds.Width,
                    Height = bounds.Height,
                    IsMaximized = window.WindowState == WindowState.Maximized,
                }, SettingsContext);
            };
        }

        private class WindowPlacement
        {
            public double Left { get; set; }

            public double Top { get; set; }

            public double Width { get; set; }

            public double Height { get; set; }

            public bool IsMaximized { get; set; }
        }
    }
}
