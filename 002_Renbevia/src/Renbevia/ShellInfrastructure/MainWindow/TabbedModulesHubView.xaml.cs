using System.Windows;
using System.Windows.Controls;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Shows the running modules of one hub (<see cref="HubId"/>, the main hub unless set) as tabs.
    /// </summary>
    public partial class TabbedModulesHubView : UserControl
    {
        public static readonly DependencyProperty HubIdProperty = DependencyProperty.Register(
            nameof(HubId), typeof(string), typeof(TabbedModulesHubView), new PropertyMetadata(ShellInfrastructureConstants.MainHubId));

        public TabbedModulesHubView()
        {
            this.InitializeComponent();
        }

        public string HubId
        {
            get { return (string)this.GetValue(HubIdProperty); }
            set { this.SetValue(HubIdProperty, value); }
        }

        private void TabbedModulesHubView_Loaded(object sender, RoutedEventArgs e)
        {
            this.ModuleTabs.DataContext = ClientServiceManager.Current.GetService<ITabbedModuleService>().CreateTabbedModulesHubViewModel(this.HubId);
        }
    }
}
