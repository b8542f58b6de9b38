namespace Renbevia.ModuleCore
{
    // The kinds of lifecycle a module has (IModuleLifecycleInfo.LifecycleServiceType); the shell decides by them
    // how it launches a module and how it ends it on exit.

    /// <summary>A module that runs in the shell's process, as a tab or as a window of it.</summary>
    public class StandardModuleLifecycleService
    {
    }

    /// <summary>The start-up application that runs in its own process.</summary>
    public class RenbeviaTnaAppLifecycleService
    {
    }

    /// <summary>The office manager, which runs in its own process.</summary>
    public class OfficeManagerLifecycleService
    {
    }

    /// <summary>Closing entry accounting, which runs in its own process and keeps its state in the registry.</summary>
    public class ClosingEntryAccountingLifecycleService
    {
    }

    /// <summary>Bank entry allocation, which runs in its own process and keeps its state in the registry.</summary>
    public class BankEntryAllocationLifecycleService
    {
    }
}
