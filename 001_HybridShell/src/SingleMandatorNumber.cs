namespace HybridShell
{
    /// <summary>
    /// Class with that holds property that defines an mandator number. The mandator number is a long value for alle mandators info.
    /// </summary>
    public class SingleMandatorNumber
    {
        /// <summary>
        /// Gets or sets the mandator number.
        /// </summary>
        public long Von { get; set; }
    }
}
