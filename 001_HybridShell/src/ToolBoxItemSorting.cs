/*
 * Tool box items are either grouped by category, the default, or freely ordered.
 */
namespace HybridShell
{
    public enum ToolBoxItemSorting
    {
        GroupedByCategory = 0,
        FreeOrder = 1
    }
}
