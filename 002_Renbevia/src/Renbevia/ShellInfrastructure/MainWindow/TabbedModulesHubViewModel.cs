using System.Collections.ObjectModel;
using Renbevia.Core;
using Renbevia.ModuleCore;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// The running modules one hub shows as tabs.
    /// </summary>
    public class TabbedModulesHubViewModel : NotifyPropertyBase
    {
        private IModuleLifecycleInfo selectedModuleValue;

        public TabbedModulesHubViewModel(string hubId)
        {
            this.HubId = hubId;
        }

        public string HubId { get; }

        public ObservableCollection<IModuleLifecycleInfo> Modules { get; } = new ObservableCollection<IModuleLifecycleInfo>();

        public IModuleLifecycleInfo SelectedModule
        {
            get { return this.selectedModuleValue; }
            set { this.SetProperty(ref this.selectedModuleValue, value); }
        }
    }
}
