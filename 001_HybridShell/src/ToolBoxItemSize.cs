/*
 * Tool box item sizes in steps of five; zero, the default, is Invalid.
 */
namespace HybridShell
{
    public enum ToolBoxItemSize
    {
        Invalid = 0,
        Normal = 10,
        SlightlyIncreased = 15,
        Increased = 20,
        FurtherIncreased = 25
    }
}
