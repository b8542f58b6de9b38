// Stand-in for the columns of the Xceed WPF DataGrid (Xceed.Wpf.DataGrid.Column and the
// grid's column collection): which field of an item a column shows, under which title and
// how wide.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Xceed.Wpf.DataGrid
{
    public class Column : DependencyObject
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register("FieldName", typeof(string), typeof(Column), new PropertyMetadata(null, OnFieldNameChanged));

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(Column));

        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(Column), new PropertyMetadata(100d));

        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.Register("ReadOnly", typeof(bool), typeof(Column), new PropertyMetadata(false));

        public static readonly DependencyProperty CellContentTemplateProperty =
            DependencyProperty.Register("CellContentTemplate", typeof(DataTemplate), typeof(Column));

        public static readonly DependencyProperty CellEditorTemplateProperty =
            DependencyProperty.Register("CellEditorTemplate", typeof(DataTemplate), typeof(Column));

        /// <summary>
        /// Property path of the shown value on each item; empty shows the item itself.
        /// </summary>
        public string FieldName
        {
            get => (string)this.GetValue(FieldNameProperty);
            set => this.SetValue(FieldNameProperty, value);
        }

        public object Title
        {
            get => this.GetValue(TitleProperty);
            set => this.SetValue(TitleProperty, value);
        }

        public double Width
        {
            get => (double)this.GetValue(WidthProperty);
            set => this.SetValue(WidthProperty, value);
        }

        /// <summary>
        /// A read-only column's cells cannot be edited.
        /// </summary>
        public bool ReadOnly
        {
            get => (bool)this.GetValue(ReadOnlyProperty);
            set => this.SetValue(ReadOnlyProperty, value);
        }

        /// <summary>
        /// How the cells show their value (the template's data is the value); without it the
        /// value is shown as text.
        /// </summary>
        public DataTemplate CellContentTemplate
        {
            get => (DataTemplate)this.GetValue(CellContentTemplateProperty);
            set => this.SetValue(CellContentTemplateProperty, value);
        }

        /// <summary>
        /// The editor shown in a cell while it is edited (its DataContext is the row's item);
        /// without it a TextBox edits the field.
        /// </summary>
        public DataTemplate CellEditorTemplate
        {
            get => (DataTemplate)this.GetValue(CellEditorTemplateProperty);
            set => this.SetValue(CellEditorTemplateProperty, value);
        }

        internal DataGridControl ParentGrid { get; set; }

        /// <summary>
        /// The width that shows the title and the whole content of every cell of this column the
        /// grid has created, or -1 while the column has no created cells to measure.
        /// </summary>
        public double GetFittedWidth()
        {
            if (this.ParentGrid == null)
            {
                return -1;
            }

            double fitted = -1;
            Cell anyCell = null;
            foreach (var row in this.ParentGrid.RealizedRows)
            {
                var cell = row.GetCell(this);
                if (cell == null)
                {
                    continue;
                }

                anyCell = cell;
                double contentWidth;
                if (cell.Content is UIElement element)
                {
                    // An element already shown in the cell cannot be measured elsewhere.
                    contentWidth = element.DesiredSize.Width;
                }
                else
                {
                    contentWidth = MeasureContent(cell, cell.Content, cell.ContentTemplate);
                }

                fitted = System.Math.Max(fitted, contentWidth + Chrome(cell));
            }

            if (anyCell != null && this.Title != null && !(this.Title is UIElement))
            {
                fitted = System.Math.Max(fitted, MeasureContent(anyCell, this.Title, null) + Chrome(anyCell));
            }

            return fitted;
        }

        private static double Chrome(Cell cell)
        {
            return cell.Padding.Left + cell.Padding.Right + cell.BorderThickness.Left + cell.BorderThickness.Right;
        }

        // Measured on a detached presenter with the cell's font, so the grid's layout is not
        // disturbed (callers fit columns from LayoutUpdated).
        private static double MeasureContent(Cell cell, object content, DataTemplate template)
        {
            var probe = new ContentPresenter
            {
                Content = content,
                ContentTemplate = template,
                ContentStringFormat = cell.ContentStringFormat,
            };
            TextElement.SetFontFamily(probe, cell.FontFamily);
            TextElement.SetFontSize(probe, cell.FontSize);
            TextElement.SetFontStyle(probe, cell.FontStyle);
            TextElement.SetFontWeight(probe, cell.FontWeight);
            TextElement.SetFontStretch(probe, cell.FontStretch);
            probe.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return probe.DesiredSize.Width;
        }

        private static void OnFieldNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Column)d).ParentGrid?.RebuildRows();
        }
    }

    /// <summary>
    /// The columns of one grid; adding or removing one rebuilds the grid's rows.
    /// </summary>
    public class ColumnCollection : ObservableCollection<Column>
    {
        private readonly DataGridControl owner;

        internal ColumnCollection(DataGridControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Column item)
        {
            item.ParentGrid = this.owner;
            base.InsertItem(index, item);
            this.owner.RebuildRows();
        }

        protected override void SetItem(int index, Column item)
        {
            this[index].ParentGrid = null;
            item.ParentGrid = this.owner;
            base.SetItem(index, item);
            this.owner.RebuildRows();
        }

        protected override void RemoveItem(int index)
        {
            this[index].ParentGrid = null;
            base.RemoveItem(index);
            this.owner.RebuildRows();
        }

        protected override void ClearItems()
        {
            foreach (var column in this)
            {
                column.ParentGrid = null;
            }

            base.ClearItems();
            this.owner.RebuildRows();
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            this.owner.RebuildRows();
        }
    }
}
