/*
 * Two display choices for a chosen file; Name, value zero, is the default.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum FileChooserDisplayInfoType
    {
        Name,
        Fullname
    }
}
