/*
 * Code-behind for the install code window; it only loads its XAML.
 */
using System.Windows;

namespace HybridShell;

public partial class InstallCodeView : Window
{
    public InstallCodeView() =>
        InitializeComponent();
}
