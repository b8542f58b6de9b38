/*
 * Shows the install code dialog modally on the UI dispatcher for a calling view model and returns
 * whether that dialog's view model finished successfully.
 */
using Renbevia.Core;
using System;
using System.Windows;
using System.Windows.Threading;

namespace HybridShell
{
    /// <summary>
    /// Service to set the installcode discount.
    /// </summary>
    public class SetInstallCodeService : ISetInstallCodeService
    {
        bool ISetInstallCodeService.SetInstallCode(object callingViewModel)
        {
            var result = false;

            // Invoke runs the lambda synchronously on the dispatcher thread, so result is assigned
            // before it is returned and an exception raised inside reaches the caller.
            Helpers.GetDispatcher().Invoke(() =>
            {
                if (callingViewModel == null)
                {
                    throw new ArgumentNullException(nameof(callingViewModel));
                }

                var owner = MvvmHelperService.DetermineViewModelOwnerWindow(callingViewModel, true);
                Window installCodeView = new InstallCodeView();
                installCodeView.Owner = owner;

                var viewModel = new InstallCodeViewModel(callingViewModel);
                // A view model that has already exited gets no dialog, but its Successful value is
                // still returned.
                if (!viewModel.HasExited)
                {
                    installCodeView.DataContext = viewModel;
                    installCodeView.ShowDialog();
                }

                // reset owner as window should be "free" after closing the dialog
                installCodeView.Owner = null;

                result = viewModel.Successful;
            },
            DispatcherPriority.Normal);
            return result;
        }
    }
}
