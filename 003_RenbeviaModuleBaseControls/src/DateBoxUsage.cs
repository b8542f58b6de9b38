namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// Kind of DateBox Visibility
    /// Standard has visibility of normal gaps depending on Service
    /// FromDate has gaps not visible
    /// UntilDate has visibility of normal gaps depending on Service
    /// </summary>
    public enum DateBoxUsage : short
    {
        /// <summary>
        /// Visibility of normal gaps depending on Service
        /// </summary>
        Standard = 0,
        /// <summary>
        /// Gaps not visible
        /// </summary>
        FromDate = 1,
        /// <summary>
        /// Visibility of normal gaps depending on Service
        /// </summary>
        UntilDate = 2
    }
}
