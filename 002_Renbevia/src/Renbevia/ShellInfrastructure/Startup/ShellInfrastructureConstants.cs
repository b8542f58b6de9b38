namespace Renbevia.ShellInfrastructure
{
    public static class ShellInfrastructureConstants
    {
        /// <summary>Command line argument (and jump list command) that changes the global mandator: ChangeGlobalMandator:number.</summary>
        public const string JumpListChangeGlobalMandatorArg = "ChangeGlobalMandator";

        /// <summary>Command line argument (and jump list command) that opens a module: OpenModule:uniqueStartupId.</summary>
        public const string JumpListOpenModuleArg = "OpenModule";

        /// <summary>The hub of the main window.</summary>
        public const string MainHubId = "Main";
    }
}
