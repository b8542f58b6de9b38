/*
 * Stand-in for the modules of the larger program, which are not part of this installation. The shell's module
 * supervisor loads this view for every module it launches (by the name "Renbevia.ModuleStandIn.ModuleStandInView,
 * ModuleStandIn") and shows it as a tab or a window; it shows which module was started, with which parameters and
 * for which mandator.
 */
namespace Renbevia.ModuleStandIn
{
    using System.Windows;
    using System.Windows.Controls;
    using Newtonsoft.Json;
    using Renbevia.Core;
    using Renbevia.ModuleCore;
    using Renbevia.ShellInfrastructure;

    public class ModuleStandInView : StandardViewControl
    {
        public ModuleStandInView(IModuleLifecycleInfo lifecycleInfo, object parameters, IModuleContext moduleContext)
        {
            var viewModel = new ModuleStandInViewModel(lifecycleInfo, parameters, moduleContext);
            ClientServiceManager.Current.GetService<IModuleService>().RegisterViewModel(viewModel, moduleContext);
            this.DataContext = viewModel;

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = viewModel.ModuleFullName, FontSize = 16, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 8) });
            panel.Children.Add(new TextBlock { Text = "Modulkennung: " + viewModel.ModuleId });
            panel.Children.Add(new TextBlock { Text = "Mandant: " + viewModel.MandatorNumber });
            panel.Children.Add(new TextBlock { Text = "Startparameter:", Margin = new Thickness(0, 8, 0, 0) });
            panel.Children.Add(new TextBox { Text = viewModel.Parameters, IsReadOnly = true, TextWrapping = TextWrapping.Wrap, MinWidth = 300 });
            this.Content = panel;
        }
    }

    /// <summary>What the stand-in shows of the launched module.</summary>
    public class ModuleStandInViewModel : ViewModelBase
    {
        public ModuleStandInViewModel(IModuleLifecycleInfo lifecycleInfo, object parameters, IModuleContext moduleContext)
        {
            this.ModuleFullName = lifecycleInfo.ModuleFullName;
            this.ModuleId = lifecycleInfo.UniqueStartupId + " (" + ((int)lifecycleInfo.UniqueStartupId).ToString("X4") + ")";
            this.MandatorNumber = moduleContext.LegacyContext?.MandatorNumber ?? 0;
            this.Parameters = parameters == null ? "(keine)" : parameters as string ?? JsonConvert.SerializeObject(parameters, Formatting.Indented);
        }

        public string ModuleFullName { get; }

        public string ModuleId { get; }

        public long MandatorNumber { get; }

        public string Parameters { get; }
    }
}
