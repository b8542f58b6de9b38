using Renbevia.Core;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// Keeps which modules are launched when the shell starts, and launches them.
    /// </summary>
    public interface ILaunchModulesOnStartupService : IClientService
    {
        /// <summary>Launches the modules marked for start-up.</summary>
        void Initialize(object callingViewModel);

        bool GetStartupState(object callingViewModel, UniqueStartupId uniqueStartupId);

        void SetStartupState(object callingViewModel, UniqueStartupId uniqueStartupId, bool isLaunchedOnStartup);
    }
}
