/*
 * Enumerates column kinds; implicit values follow declaration order, Text being zero.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum ColumnType
    {
        Text,
        Boolean,
        Template,
        Unknown
    }
}
