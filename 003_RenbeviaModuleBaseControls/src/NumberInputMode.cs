/*
 * Two input modes for numbers; AddOnRightEnd, value zero, is the default.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum NumberInputMode
    {
        AddOnRightEnd,
        NumberAndFractions
    }
}
