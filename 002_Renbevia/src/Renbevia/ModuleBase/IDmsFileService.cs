using System.Collections.Generic;
using Renbevia.Dms.Core;

namespace Renbevia.ModuleBase
{
    /// <summary>
    /// Files of the document server (DMS) for the mandator of the calling view model.
    /// </summary>
    public interface IDmsFileService
    {
        bool IsWebDavActivated(object callingViewModel);

        bool CheckWebClientIsRunning(object callingViewModel, bool startIfStopped);

        bool IsDocumentServerReachable(object callingViewModel);

        bool FileExists(object callingViewModel, IDmsFileId fileId);

        bool IsLocked(object callingViewModel, IDmsFileId fileId);

        /// <summary>
        /// Opens a local file with the program registered for it.
        /// </summary>
        void OpenFile(object callingViewModel, string fileName);

        void Open(object callingViewModel, IDmsLongPath longPath, IDmsFileId fileId, string fileName);

        /// <summary>
        /// Copies the file to a local path and returns that path.
        /// </summary>
        string GetPath(object callingObject, IDmsLongPath longPath, IDmsFileId fileId, bool readOnly, string localFolder, string localFileName);

        /// <summary>
        /// The folder as the user sees it.
        /// </summary>
        string ToDisplayName(IDmsLongPath longPath);

        /// <summary>
        /// Lets the user choose a file; null when the user cancels.
        /// </summary>
        IDmsFileModel SelectFile(object callingViewModel, SelectFileType selectFileType, List<IDmsLongPath> preSelectedFolders, IDmsFileId preSelectedFile, MandatorFilterOptions mandatorFilterOptions);

        /// <summary>
        /// The file with its properties.
        /// </summary>
        /// <exception cref="DmsFileNotFoundException">The server holds no such file.</exception>
        DmsFileModel GetDmsFileModel(object callingViewModel, string longPath, string fileId);

        /// <summary>
        /// The files of the folder with their properties.
        /// </summary>
        List<DmsFileModel> GetFiles(object callingViewModel, IDmsLongPath longPath);
    }
}
