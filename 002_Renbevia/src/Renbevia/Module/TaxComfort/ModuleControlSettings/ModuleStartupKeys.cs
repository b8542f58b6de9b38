namespace Renbevia.Module.TaxComfort.ModuleControlSettings
{
    /// <summary>
    /// Start keys of the modules the tax module starts; the values are those of Renbevia.ModuleCore.UniqueStartupId.
    /// </summary>
    public enum ModuleStartupKeys
    {
        MandatorMasterData = 18,
        AllocationProcedureStartup = 19,
    }
}
