/*
 * Two-valued filter choice; EachColumn, value zero, is the default.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum DataGridFilterType
    {
        EachColumn,
        Common
    }
}
