using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Keeps the hub windows by id. A hub window that shows a <see cref="WindowViewModelBase"/> closes through it: closing
    /// asks <see cref="WindowViewModelBase.RequestExit"/> first, and the window closes when the view model has exited.
    /// </summary>
    public class HubWindowManager : IHubWindowManager
    {
        // Values are Windows; kept as objects so that the class loads without the WPF libraries.
        private readonly Dictionary<string, object> hubWindows = new Dictionary<string, object>();

        public void RegisterHubWindow(string hubId, Window window)
        {
            this.hubWindows[hubId] = window;
            window.Closing += OnHubWindowClosing;
            window.Closed += (sender, args) =>
            {
                if (this.hubWindows.TryGetValue(hubId, out var registered) && registered == window)
                {
                    this.hubWindows.Remove(hubId);
                }
            };
            window.DataContextChanged += (sender, args) =>
            {
                if (args.NewValue is WindowViewModelBase viewModel)
                {
                    viewModel.PropertyChanged += (source, change) => CloseWhenExited(window, viewModel, change);
                }
            };
        }

        public Window GetHubWindow(string hubId)
        {
            return this.hubWindows.TryGetValue(hubId, out var window) ? (Window)window : null;
        }

        private static void OnHubWindowClosing(object sender, CancelEventArgs e)
        {
            if (((Window)sender).DataContext is WindowViewModelBase viewModel && !viewModel.HasExited)
            {
                e.Cancel = true;
                if (viewModel.CanRequestExit(null))
                {
                    viewModel.RequestExit();
                }
            }
        }

        private static void CloseWhenExited(Window window, WindowViewModelBase viewModel, PropertyChangedEventArgs change)
        {
            if (change.PropertyName == nameof(WindowViewModelBase.HasExited) && viewModel.HasExited && window.DataContext == viewModel)
            {
                // Later, so that what the view model started on its exit (e.g. a relogin) runs first.
                window.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(window.Close));
            }
        }
    }
}
