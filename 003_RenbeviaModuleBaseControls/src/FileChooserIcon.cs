/*
 * Choice of icon for a file chooser; Lupe is the default zero value.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum FileChooserIcon
    {
        Lupe,
        File,
        Folder
    }
}
