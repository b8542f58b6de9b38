/*
 * Three chooser kinds with implicit values zero to two; OpenFile is the default.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum FileChooserResourceType
    {
        OpenFile,
        SaveFile,
        Directory
    }
}
