using Renbevia.Core;
using Renbevia.ModuleCore;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Keeps the tabs of the hubs (<see cref="TabbedModulesHubView"/>): which running modules each hub shows and which of
    /// them is selected.
    /// </summary>
    public interface ITabbedModuleService : IClientService
    {
        /// <summary>Creates the view model of the hub with the id, or returns the one it has.</summary>
        TabbedModulesHubViewModel CreateTabbedModulesHubViewModel(string hubId);

        /// <summary>Selects in every hub that shows modules but none selected its first tab.</summary>
        void Initialize();

        void ActivateTabbedModule(IModuleLifecycleInfo module);

        void RemoveRunningModule(IModuleLifecycleInfo module);
    }
}
