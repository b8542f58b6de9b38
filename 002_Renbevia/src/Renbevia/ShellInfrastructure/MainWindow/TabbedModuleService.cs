using System.Collections.Generic;
using System.Linq;
using Renbevia.ModuleCore;

namespace Renbevia.ShellInfrastructure
{
    public class TabbedModuleService : ITabbedModuleService
    {
        private readonly Dictionary<string, TabbedModulesHubViewModel> hubs = new Dictionary<string, TabbedModulesHubViewModel>();

        public TabbedModulesHubViewModel CreateTabbedModulesHubViewModel(string hubId)
        {
            lock (this.hubs)
            {
                if (!this.hubs.TryGetValue(hubId, out var hub))
                {
                    hub = new TabbedModulesHubViewModel(hubId);
                    this.hubs.Add(hubId, hub);
                }

                return hub;
            }
        }

        public void Initialize()
        {
            foreach (var hub in this.GetHubs())
            {
                if (hub.SelectedModule == null && hub.Modules.Count > 0)
                {
                    hub.SelectedModule = hub.Modules[0];
                }
            }
        }

        /// <summary>Shows the module as the selected tab of the hub.</summary>
        public void AddRunningModule(IModuleLifecycleInfo module, string hubId)
        {
            var hub = this.CreateTabbedModulesHubViewModel(hubId);
            if (!hub.Modules.Contains(module))
            {
                hub.Modules.Add(module);
            }

            hub.SelectedModule = module;
        }

        /// <summary>The id of the hub that shows the module, or null.</summary>
        public string GetHubId(IModuleLifecycleInfo module)
        {
            return this.GetHubs().FirstOrDefault(x => x.Modules.Contains(module))?.HubId;
        }

        public void ActivateTabbedModule(IModuleLifecycleInfo module)
        {
            var hub = this.GetHubs().FirstOrDefault(x => x.Modules.Contains(module));
            if (hub != null)
            {
                hub.SelectedModule = module;
            }
        }

        public void RemoveRunningModule(IModuleLifecycleInfo module)
        {
            foreach (var hub in this.GetHubs().Where(x => x.Modules.Contains(module)))
            {
                int index = hub.Modules.IndexOf(module);
                hub.Modules.RemoveAt(index);
                if (hub.SelectedModule == module)
                {
                    hub.SelectedModule = hub.Modules.Count == 0 ? null : hub.Modules[System.Math.Min(index, hub.Modules.Count - 1)];
                }
            }
        }

        private List<TabbedModulesHubViewModel> GetHubs()
        {
            lock (this.hubs)
            {
                return this.hubs.Values.ToList();
            }
        }
    }
}
