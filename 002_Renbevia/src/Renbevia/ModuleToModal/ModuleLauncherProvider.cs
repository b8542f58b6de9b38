using System;
using System.Windows;
using System.Windows.Interop;
using Renbevia.Core;
using Renbevia.ModuleCore;
using Renbevia.ShellInfrastructure;

namespace Renbevia.ModuleToModal
{
    /// <summary>
    /// Shows a module's view in a window of its own, e.g. a dialog of the document server for a program outside the
    /// shell. The window is prepared first, so that the caller can give it an owner, then shown with the view.
    /// </summary>
    public class ModuleLauncherProvider
    {
        private readonly object generatingViewModel;

        private readonly long mandatorNumber;

        public ModuleLauncherProvider(object generatingViewModel, long mandatorNumber, UniqueStartupId uniqueStartupId)
        {
            this.generatingViewModel = generatingViewModel;
            this.mandatorNumber = mandatorNumber;
            this.ClonedLifecycleInfo = ClientServiceManager.Current.GetService<IModuleLifecycleInfoFactoryService>().CreateLifecycleInfoForStartupId(uniqueStartupId);
            this.ModuleKey = uniqueStartupId.ToString();
        }

        /// <summary>
        /// The window belongs to another one: the <see cref="WindowOwner"/>, an owner the caller set by its handle, or
        /// else the active window of the application.
        /// </summary>
        public bool HasWindowOwner { get; set; }

        /// <summary>
        /// Names the view; the window keeps its position and size under it.
        /// </summary>
        public string ModuleKey { get; set; }

        public Window WindowOwner { get; set; }

        /// <summary>
        /// The module's description from the catalogue, for this launch alone.
        /// </summary>
        public IModuleLifecycleInfo ClonedLifecycleInfo { get; }

        public Window PrepareView()
        {
            return new Window
            {
                Title = this.ClonedLifecycleInfo.ModuleFullName + (this.mandatorNumber > 0 ? " - Mandant " + this.mandatorNumber : string.Empty),
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };
        }

        /// <summary>
        /// Shows the view with its view model in the window; a modal window returns when it is closed.
        /// </summary>
        public void ShowView(Window window, FrameworkElement view, object viewModel, bool isModal)
        {
            if (this.WindowOwner != null)
            {
                window.Owner = this.WindowOwner;
            }
            else if (this.HasWindowOwner && new WindowInteropHelper(window).Owner == IntPtr.Zero)
            {
                // The first window of a host process is its main window, the fallback owner: a window cannot own itself.
                var owner = MvvmHelperService.DetermineViewModelOwnerWindow(this.generatingViewModel ?? viewModel, true);
                if (owner != window)
                {
                    window.Owner = owner;
                }
            }

            window.ShowInTaskbar = !this.HasWindowOwner;
            ClientServiceManager.Current.GetService<IWindowStatePersistorService>().RestoreWindowState(viewModel, window, this.ModuleKey, WindowState.Normal);
            view.DataContext = viewModel;
            window.Content = view;
            this.ClonedLifecycleInfo.ModuleView = view;
            if (isModal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        }
    }
}
