namespace Renbevia.ModuleCore
{
    /// <summary>
    /// Start parameters of the banking module: the mandator and the view it opens with.
    /// </summary>
    public class RenbeviaBankingStartupParameters
    {
        public long MandatorNumber { get; set; }

        public string ViewName { get; set; }

        /// <summary>
        /// Starts the banking module for the mandator with the named view (e.g. "Payments").
        /// </summary>
        public static RenbeviaBankingStartupParameters CreateShowViewStartup(long mandatorNumber, string viewName)
        {
            return new RenbeviaBankingStartupParameters { MandatorNumber = mandatorNumber, ViewName = viewName };
        }
    }
}
