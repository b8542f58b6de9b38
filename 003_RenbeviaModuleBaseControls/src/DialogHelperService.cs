/*
 * The program's file and folder dialogs (IDialogHelperService): open file, save file name and folder,
 * each starting at the path given and returning the chosen path, or null when the user cancels.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    public class DialogHelperService : IDialogHelperService
    {
        public string ChooseFile(object viewModel, string currentPath, string filter)
        {
            var dialog = new OpenFileDialog { CheckFileExists = true };
            return ShowFileDialog(dialog, viewModel, currentPath, filter);
        }

        public string ChooseNameOfSaveFile(object viewModel, string currentPath, string filter)
        {
            var dialog = new SaveFileDialog { OverwritePrompt = true };
            return ShowFileDialog(dialog, viewModel, currentPath, filter);
        }

        public string ChooseFolderWithSelectedPath(object viewModel, string selectedPath)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { ShowNewFolderButton = true })
            {
                if (!string.IsNullOrEmpty(selectedPath) && Directory.Exists(selectedPath))
                {
                    dialog.SelectedPath = selectedPath;
                }

                var owner = GetOwner(viewModel);
                var result = owner == null
                    ? dialog.ShowDialog()
                    : dialog.ShowDialog(new Win32Window(new WindowInteropHelper(owner).Handle));
                return result == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        private static string ShowFileDialog(FileDialog dialog, object viewModel, string currentPath, string filter)
        {
            if (!string.IsNullOrEmpty(filter))
            {
                dialog.Filter = filter;
            }

            if (!string.IsNullOrEmpty(currentPath))
            {
                var directory = Directory.Exists(currentPath) ? currentPath : Path.GetDirectoryName(currentPath);
                if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
                {
                    dialog.InitialDirectory = directory;
                }

                if (!Directory.Exists(currentPath))
                {
                    dialog.FileName = Path.GetFileName(currentPath);
                }
            }

            var owner = GetOwner(viewModel);
            var result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
            return result == true ? dialog.FileName : null;
        }

        /// <summary>
        /// The window that shows the calling view model, else the active window of the application.
        /// </summary>
        private static Window GetOwner(object viewModel)
        {
            return MvvmHelperService.DetermineViewModelOwnerWindow(viewModel, true);
        }

        private class Win32Window : System.Windows.Forms.IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                this.Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
