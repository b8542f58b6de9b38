// Stand-in for Xceed.Wpf.DataGrid.DataRow (Xceed WPF DataGrid): the container of one item of a
// DataGridControl, holding one DataCell per column.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.DataGrid
{
    [TemplatePart(Name = CellsHostName, Type = typeof(Panel))]
    public class DataRow : Control
    {
        public static readonly DependencyProperty IsSelectedProperty = Selector.IsSelectedProperty.AddOwner(typeof(DataRow));

        private const string CellsHostName = "PART_CellsHost";

        private readonly List<DataCell> cells = new List<DataCell>();
        private Panel cellsHost;

        static DataRow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataRow), new FrameworkPropertyMetadata(typeof(DataRow)));
            FocusableProperty.OverrideMetadata(typeof(DataRow), new FrameworkPropertyMetadata(false));
        }

        public bool IsSelected
        {
            get => (bool)this.GetValue(IsSelectedProperty);
            set => this.SetValue(IsSelectedProperty, value);
        }

        internal DataGridControl ParentGrid { get; private set; }

        internal IReadOnlyList<DataCell> Cells => this.cells;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.cellsHost = this.GetTemplateChild(CellsHostName) as Panel;
            this.BuildCells();
        }

        internal DataCell GetCell(Column column)
        {
            return this.cells.FirstOrDefault(c => c.ParentColumn == column);
        }

        internal void Prepare(DataGridControl grid)
        {
            this.ParentGrid = grid;
            this.BuildCells();
        }

        internal void BuildCells()
        {
            if (this.ParentGrid != null && this.cells.Any(c => c.IsBeingEdited))
            {
                this.ParentGrid.FinishEdit(true);
            }

            foreach (var cell in this.cells)
            {
                cell.Detach();
            }

            this.cells.Clear();
            this.cellsHost?.Children.Clear();
            if (this.ParentGrid == null || this.cellsHost == null)
            {
                return;
            }

            foreach (var column in this.ParentGrid.Columns)
            {
                var cell = new DataCell();
                cell.Attach(column);
                this.cells.Add(cell);
                this.cellsHost.Children.Add(cell);
            }
        }
    }
}
