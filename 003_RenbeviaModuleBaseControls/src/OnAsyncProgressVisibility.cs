/*
 * Three states; Visible, with implicit value zero, is the default member.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum OnAsyncProgressVisibility
    {
        Visible,
        Hidden,
        Disabled
    }
}
