namespace Renbevia.Core
{
    /// <summary>
    /// File and folder dialogs; each returns the chosen path, or null when the user cancels.
    /// </summary>
    public interface IDialogHelperService
    {
        string ChooseFile(object callingViewModel, string initialPath, string filter);

        string ChooseNameOfSaveFile(object callingViewModel, string initialPath, string filter);

        string ChooseFolderWithSelectedPath(object callingViewModel, string selectedPath);
    }
}
