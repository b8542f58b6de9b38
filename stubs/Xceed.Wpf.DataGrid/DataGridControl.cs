// Stand-in for Xceed.Wpf.DataGrid.DataGridControl (Xceed WPF DataGrid): an items control that
// shows each item as a row of cells, one per column, with a selected and a current item and
// cell editing.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridControl : Selector
    {
        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register("CurrentItem", typeof(object), typeof(DataGridControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentItemChanged));

        private static readonly DependencyPropertyKey IsBeingEditedPropertyKey =
            DependencyProperty.RegisterReadOnly("IsBeingEdited", typeof(bool), typeof(DataGridControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsBeingEditedProperty = IsBeingEditedPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(ViewBase), typeof(DataGridControl));

        private DataCell editingCell;

        static DataGridControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridControl), new FrameworkPropertyMetadata(typeof(DataGridControl)));
        }

        public DataGridControl()
        {
            this.Columns = new ColumnCollection(this);
        }

        public ColumnCollection Columns { get; }

        /// <summary>
        /// The item of the row that has the keyboard position.
        /// </summary>
        public object CurrentItem
        {
            get => this.GetValue(CurrentItemProperty);
            set => this.SetValue(CurrentItemProperty, value);
        }

        /// <summary>
        /// True while a cell shows its editor.
        /// </summary>
        public bool IsBeingEdited => (bool)this.GetValue(IsBeingEditedProperty);

        public ViewBase View
        {
            get => (ViewBase)this.GetValue(ViewProperty);
            set => this.SetValue(ViewProperty, value);
        }

        internal IEnumerable<DataRow> RealizedRows
        {
            get
            {
                for (int i = 0; i < this.Items.Count; i++)
                {
                    if (this.ItemContainerGenerator.ContainerFromIndex(i) is DataRow row)
                    {
                        yield return row;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the editor of the focused cell, or else of the first editable cell of its row or of
        /// the current (or selected) item's row.
        /// </summary>
        public void BeginEdit()
        {
            var cell = Keyboard.FocusedElement as DataCell;
            if (cell == null || cell.ParentGrid != this || !cell.CanEdit)
            {
                var item = cell != null && cell.ParentGrid == this ? cell.DataContext : this.CurrentItem ?? this.SelectedItem;
                var row = this.ItemContainerGenerator.ContainerFromItem(item) as DataRow;
                cell = row?.Cells.FirstOrDefault(c => c.CanEdit);
            }

            if (cell != null)
            {
                this.BeginEdit(cell);
            }
        }

        /// <summary>
        /// Writes the edited value to the item and closes the editor.
        /// </summary>
        public void EndEdit()
        {
            this.FinishEdit(true);
        }

        internal void BeginEdit(DataCell cell)
        {
            if (this.editingCell == cell)
            {
                return;
            }

            this.FinishEdit(true);
            if (cell.StartEdit())
            {
                this.editingCell = cell;
                this.SetValue(IsBeingEditedPropertyKey, true);
            }
        }

        internal void FinishEdit(bool commit)
        {
            var cell = this.editingCell;
            if (cell == null)
            {
                return;
            }

            this.editingCell = null;
            cell.StopEdit(commit);
            this.SetValue(IsBeingEditedPropertyKey, false);
        }

        internal void OnCellMouseDown(DataCell cell, int clickCount)
        {
            var item = cell.DataContext;
            this.SelectedItem = item;
            this.CurrentItem = item;
            cell.Focus();
            if (clickCount == 2)
            {
                this.BeginEdit(cell);
            }
        }

        internal DataCell GetCell(object item, Column column)
        {
            return (this.ItemContainerGenerator.ContainerFromItem(item) as DataRow)?.GetCell(column);
        }

        internal void RebuildRows()
        {
            foreach (var row in this.RealizedRows)
            {
                row.BuildCells();
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataRow();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DataRow;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is DataRow row)
            {
                if (row != item)
                {
                    row.DataContext = item;
                }

                row.Prepare(this);
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (element is DataRow row)
            {
                row.Prepare(null);
            }

            base.ClearContainerForItemOverride(element, item);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            // Focus given to the grid goes on to the first cell of the current (or selected) row.
            if (e.NewFocus == this)
            {
                this.GetCell(this.CurrentItem ?? this.SelectedItem, this.Columns.FirstOrDefault())?.Focus();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || this.IsBeingEdited)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Up:
                    e.Handled = this.MoveCurrent(-1);
                    break;
                case Key.Down:
                    e.Handled = this.MoveCurrent(1);
                    break;
                case Key.F2:
                    this.BeginEdit();
                    e.Handled = this.IsBeingEdited;
                    break;
            }
        }

        private bool MoveCurrent(int delta)
        {
            int index = this.Items.IndexOf(this.CurrentItem ?? this.SelectedItem) + delta;
            if (index < 0 || index >= this.Items.Count)
            {
                return false;
            }

            var column = (Keyboard.FocusedElement as DataCell)?.ParentColumn ?? this.Columns.FirstOrDefault();
            var item = this.Items[index];
            this.SelectedItem = item;
            this.CurrentItem = item;
            this.GetCell(item, column)?.Focus();
            return true;
        }

        private static void OnCurrentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (DataGridControl)d;
            (grid.ItemContainerGenerator.ContainerFromItem(e.NewValue) as FrameworkElement)?.BringIntoView();

            // Leaving the edited row commits the edit; the keyboard follows to the same column
            // of the new current row.
            var cell = grid.editingCell;
            if (cell != null && cell.DataContext != e.NewValue)
            {
                bool hadFocus = cell.IsKeyboardFocusWithin;
                grid.FinishEdit(true);
                if (hadFocus)
                {
                    grid.GetCell(e.NewValue, cell.ParentColumn)?.Focus();
                }
            }
        }
    }
}
