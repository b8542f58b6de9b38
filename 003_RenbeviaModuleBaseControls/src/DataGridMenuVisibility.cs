/*
 * Explicit values zero to two; Collapsed, the zero member, is the default.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum DataGridMenuVisibility
    {
        Collapsed = 0,
        VisibleInMainMenu = 1,
        VisibleInSubMenu = 2
    }
}
