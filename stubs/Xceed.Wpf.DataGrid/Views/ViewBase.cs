// Stand-in for the views of the Xceed WPF DataGrid (Xceed.Wpf.DataGrid.Views): how a
// DataGridControl lays out its rows, set through DataGridControl.View.
using System.Windows;

namespace Xceed.Wpf.DataGrid.Views
{
    public abstract class ViewBase : DependencyObject
    {
        public static readonly DependencyProperty ShowColumnHeadersProperty =
            DependencyProperty.Register("ShowColumnHeaders", typeof(bool), typeof(ViewBase), new PropertyMetadata(true));

        /// <summary>
        /// Whether the grid shows the row of column titles above its rows (default true).
        /// </summary>
        public bool ShowColumnHeaders
        {
            get => (bool)this.GetValue(ShowColumnHeadersProperty);
            set => this.SetValue(ShowColumnHeadersProperty, value);
        }
    }

    /// <summary>
    /// Rows one below the other, cells side by side at their column widths.
    /// </summary>
    public class TableView : ViewBase
    {
    }
}
