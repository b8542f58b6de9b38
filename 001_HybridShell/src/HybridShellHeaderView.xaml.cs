/*
 * Code-behind for the header view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace HybridShell;

public partial class HybridShellHeaderView : UserControl
{
    public HybridShellHeaderView() =>
        InitializeComponent();
}
