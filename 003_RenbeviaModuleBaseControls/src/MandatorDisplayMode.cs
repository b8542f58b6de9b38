/*
 * Short-backed display choice with implicit values zero to two; NumberOnly is the default.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum MandatorDisplayMode : short
    {
        NumberOnly,
        DescriptionAndNumber,
        DescriptionOnly
    }
}
