/*
 * Three zoom modes with implicit values zero to two; Fill is the default.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum ZoomControlModes
    {
        Fill,
        Original,
        Custom
    }
}
