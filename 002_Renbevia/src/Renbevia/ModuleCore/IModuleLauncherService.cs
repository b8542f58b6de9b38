using Renbevia.Core;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// Launches modules on request of other parts of the program (links, jump list, other processes).
    /// </summary>
    public interface IModuleLauncherService : IClientService
    {
        void TriggerModuleLaunch(object callingViewModel, UniqueStartupId uniqueStartupId, object parameters = null);

        void TriggerModuleLaunch(object callingViewModel, PersistedModuleParameters persistedModuleParameters);
    }
}
