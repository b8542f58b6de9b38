namespace Renbevia.ModuleCore
{
    /// <summary>
    /// Startup ids of the modules the shell starts by itself when the global mandator changes.
    /// </summary>
    public static class ModuleStartup
    {
        public const UniqueStartupId CreationFixedMandatorWizard = UniqueStartupId.CreationFixedMandatorWizard;

        public const UniqueStartupId EmployeePersonalInformationTask = UniqueStartupId.EmployeePersonalInformationTask;

        public const UniqueStartupId ClientStartupTimingManagementSystem = UniqueStartupId.ClientStartupTimingManagementSystem;
    }
}
