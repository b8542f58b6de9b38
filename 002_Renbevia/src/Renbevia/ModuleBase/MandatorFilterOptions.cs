namespace Renbevia.ModuleBase
{
    /// <summary>
    /// How the file selection dialog limits the mandators (clients) it shows.
    /// </summary>
    public class MandatorFilterOptions
    {
        /// <summary>
        /// No limit beyond the mandator of the calling view model.
        /// </summary>
        public static MandatorFilterOptions Default()
        {
            return new MandatorFilterOptions();
        }
    }
}
