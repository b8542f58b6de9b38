/*
 * Two modifier modes; None, value zero, is the default member.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum ZoomViewModifierMode
    {
        None,
        Pan
    }
}
