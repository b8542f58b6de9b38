namespace Renbevia.ModuleCore
{
    /// <summary>
    /// A module and its start parameters, carried JSON-serialised in module links.
    /// </summary>
    public class ModuleStartupParameters
    {
        public UniqueStartupId UniqueStartupId { get; set; }

        public object Parameters { get; set; }
    }
}
