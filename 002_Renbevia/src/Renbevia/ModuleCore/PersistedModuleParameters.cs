namespace Renbevia.ModuleCore
{
    /// <summary>
    /// A module to launch into the hub window with the given id.
    /// </summary>
    public class PersistedModuleParameters
    {
        public string HubId { get; set; }

        public UniqueStartupId UniqueStartupId { get; set; }
    }
}
