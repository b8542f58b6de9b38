/*
 * Code-behind for the header view; it loads its XAML and takes a new activation key for beta modules.
 */
using System.Windows;
using System.Windows.Controls;
using HybridShell.Resources;
using Renbevia.Core;
using Renbevia.ShellInfrastructure;

namespace HybridShell;

public partial class HybridShellHeaderView : UserControl
{
    public HybridShellHeaderView() =>
        InitializeComponent();

    private void AddActivationKey_Click(object sender, RoutedEventArgs e)
    {
        var activationCode = ClientServiceManager.Current.GetService<IMessageService>().GetBlockingInput(DataContext, ShellTexts.AddNewActivationKeyLabel, ShellTexts.AddNewActivationKeyTitle, string.Empty);
        ClientServiceManager.Current.GetService<IBetaModuleActivationService>().SetActivationCode(DataContext, activationCode);
    }
}
