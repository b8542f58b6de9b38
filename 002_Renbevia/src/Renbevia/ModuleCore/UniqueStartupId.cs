namespace Renbevia.ModuleCore
{
    /// <summary>
    /// Identifies a module that the shell can launch. The int value is the module id that the menu tree,
    /// the stored toolbox state and the legacy menu hold as a hex number.
    /// </summary>
    public enum UniqueStartupId
    {
        Invalid = -1,
        Undefined = 0,
        CoreStartHybridShell = 1,
        ClientStarter = 2,
        Dashboard = 3,
        ModuleLauncher = 4,
        RotphasenViewer = 5,
        VersionInfo = 6,
        LizenzUcf = 7,
        ChatCenter = 8,
        Dms = 9,
        DmsModal = 10,
        Banking = 11,
        NewMRX = 12,
        NewCommonData = 13,
        DeveloperModule = 14,
        CreationFixedMandatorWizard = 15,
        EmployeePersonalInformationTask = 16,
        ClientStartupTimingManagementSystem = 17,
        MandatorMasterData = 18,
        AllocationProcedureStartup = 19,
        DmsViewer = 10320,

        // The modules of the default toolbox, named after their id in hex.
        Module7E73 = 32371,
        ModuleC0B3 = 49331,
        Module35A9 = 13737,
        Module6664 = 26212,
        ModuleB058 = 45144,
        Module4B7B = 19323,
        Module1E79 = 7801,
        Module7266 = 29286,
        Module6141 = 24897,
        Module3B01 = 15105,
        Module0D61 = 3425,
        Module4C5C = 19548,
        ModuleEFA2 = 61346,
        Module8925 = 35109,
        Module3F5E = 16222,
        ModuleC9BD = 51645,
        ModuleA61B = 42523,
        ModuleA718 = 42776,
        Module8F5E = 36702,
        Module5DCB = 24011,
        ModuleE04C = 57420,
        Module41DE = 16862
    }
}
