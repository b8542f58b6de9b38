/*
 * Short-backed choice with explicit values zero to three; Year is the default.
 */
namespace Renbevia.ModuleBase.Controls
{
    public enum DateInputMode : short
    {
        Year = 0,
        MonthYear = 1,
        DayMonth = 2,
        DayMonthYear = 3
    }
}
