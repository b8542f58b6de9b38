// Stand-in for the document server's file service (see DmsStore): files of the local store, downloaded, opened,
// locked and chosen in the plain selection dialog.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Renbevia.Core;
using Renbevia.Dms.Core;
using Renbevia.Dms.Library;
using Renbevia.ModuleBase;
using Renbevia.ModuleBase.Resources;

namespace Renbevia.Module.Dms
{
    public class DmsFileService : IDmsFileService
    {
        public bool IsWebDavActivated(object callingViewModel)
        {
            return DmsStore.IsWebDavActive();
        }

        /// <summary>
        /// The store needs no WebDAV client; it runs when its folder is there, and is started by creating it.
        /// </summary>
        public bool CheckWebClientIsRunning(object callingViewModel, bool startIfStopped)
        {
            var root = new DmsStore().Root;
            if (startIfStopped)
            {
                Directory.CreateDirectory(root);
            }

            return Directory.Exists(root);
        }

        public bool IsDocumentServerReachable(object callingViewModel)
        {
            return Directory.Exists(new DmsStore().Root);
        }

        public bool FileExists(object callingViewModel, IDmsFileId fileId)
        {
            return new DmsStore().FindFile(fileId) != null;
        }

        /// <summary>
        /// True when the user holds the lock, false when nobody does.
        /// </summary>
        /// <exception cref="DmsLockedException">Another user holds it.</exception>
        public bool IsLocked(object callingViewModel, IDmsFileId fileId)
        {
            var fileLock = new DmsStore().GetLock(fileId);
            if (fileLock != null && fileLock.Owner != DmsStore.OwnerOf(callingViewModel))
            {
                throw new DmsLockedException(fileLock.Owner);
            }

            return fileLock != null;
        }

        /// <summary>
        /// Opens a file given by its path, or by its path in the store.
        /// </summary>
        public void OpenFile(object callingViewModel, string fileName)
        {
            var path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(new DmsStore().Root, fileName.Replace('#', Path.DirectorySeparatorChar));
            if (!File.Exists(path))
            {
                throw new DmsFileNotFoundException(string.Format(Texts.FileDoesNotExist, fileName));
            }

            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// With WebDAV the file is opened in the store under the user's lock, or as a read-only copy while another
        /// user holds it; without WebDAV a downloaded copy is opened.
        /// </summary>
        public void Open(object callingViewModel, IDmsLongPath longPath, IDmsFileId fileId, string fileName)
        {
            var store = new DmsStore();
            var fileLock = store.GetLock(fileId);
            var owner = DmsStore.OwnerOf(callingViewModel);
            string path;
            if (!DmsStore.IsWebDavActive() || (fileLock != null && fileLock.Owner != owner))
            {
                path = this.GetPath(callingViewModel, longPath, fileId, fileLock != null, string.Empty, fileName);
            }
            else
            {
                path = store.GetFile(fileId);
                store.Lock(fileId, owner);
            }

            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// Downloads the file to the local folder (the temporary DMS folder when empty) under the local name (its name
        /// in the store when empty).
        /// </summary>
        public string GetPath(object callingObject, IDmsLongPath longPath, IDmsFileId fileId, bool readOnly, string localFolder, string localFileName)
        {
            var store = new DmsStore();
            var source = store.GetFile(fileId);
            var folder = string.IsNullOrEmpty(localFolder) ? Path.Combine(Path.GetTempPath(), Constants.DmsTempFolderName) : localFolder;
            var target = Path.Combine(folder, string.IsNullOrEmpty(localFileName) ? store.GetModel(fileId).NameWithFileType : localFileName);
            Directory.CreateDirectory(folder);
            if (File.Exists(target))
            {
                File.SetAttributes(target, FileAttributes.Normal);
            }

            File.Copy(source, target, true);
            File.SetAttributes(target, readOnly ? FileAttributes.ReadOnly : FileAttributes.Normal);
            return target;
        }

        public string ToDisplayName(IDmsLongPath longPath)
        {
            return longPath.Value.Replace('#', '\\');
        }

        public IDmsFileModel SelectFile(object callingViewModel, SelectFileType selectFileType, List<IDmsLongPath> preSelectedFolders, IDmsFileId preSelectedFile, MandatorFilterOptions mandatorFilterOptions)
        {
            var viewModel = new SelectFileViewModel(callingViewModel, selectFileType, "SelectFileView", preSelectedFolders, preSelectedFile == null ? null : new DmsFileId(preSelectedFile.Value));
            var window = new Window
            {
                Title = "Datei auswählen",
                // The view's heading is the module's name, which the office helper's paths put into its resources.
                Content = new SelectFileDialogView { DataContext = viewModel, RequestExitViaBackButton = false, Resources = { ["ModuleFullName"] = "Dokumentenverwaltung" } },
                Owner = MvvmHelperService.DetermineViewModelOwnerWindow(callingViewModel, true),
                SizeToContent = SizeToContent.WidthAndHeight,
            };
            window.ShowDialog();
            return viewModel.SelectedFile;
        }

        public DmsFileModel GetDmsFileModel(object callingViewModel, string longPath, string fileId)
        {
            return new DmsStore().GetModel(new DmsFileId(fileId));
        }

        public List<DmsFileModel> GetFiles(object callingViewModel, IDmsLongPath longPath)
        {
            return new DmsStore().GetFiles(longPath);
        }
    }
}
