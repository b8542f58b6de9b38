/*
 * An items control that lays out one star-sized grid column per item, with a GridSplitter on each
 * boundary between neighbours. Column sizes come from ColumnProportions, which are percentages
 * that the control rescales toward a sum of 100. Columns are rebuilt by SetColumns, which only
 * runs once the template has supplied the grid and the first DataContext change has been handled
 * on the dispatcher. Dragging a splitter snaps the boundary to multiples of
 * SnapIncrementProportion unless Ctrl is held, and writes rounded percentages back to
 * ColumnProportions. Selection flows from item events into SelectedItem and SelectedItems, and
 * from their property callbacks back to the items; detaching handlers and the updatingSelection
 * flag keep these paths from feeding each other.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;

namespace Renbevia.ModuleBase.Controls
{
    [TemplatePart(Name = partGridName, Type = typeof(Grid))]
    public class ResizableColumns : ItemsControl
    {
        public static readonly DependencyProperty ShowsPreviewProperty = DependencyProperty.Register(nameof(ShowsPreview), typeof(bool), typeof(ResizableColumns), new PropertyMetadata(false));
        public static readonly DependencyProperty SnapIncrementProportionProperty = DependencyProperty.Register(nameof(SnapIncrementProportion), typeof(int), typeof(ResizableColumns), new PropertyMetadata(5));
        public static readonly DependencyProperty SplitterSizeProperty = DependencyProperty.Register(nameof(SplitterSize), typeof(double), typeof(ResizableColumns), new PropertyMetadata(5d, SplitterSizePropertyChanged));
        /// <summary>
        /// The default is an empty array, and changes flow back to a two-way binding, including the
        /// values written after a splitter drag.
        /// </summary>
        public static readonly DependencyProperty ColumnProportionsProperty = DependencyProperty.Register(nameof(ColumnProportions), typeof(IList<int>), typeof(ResizableColumns), new FrameworkPropertyMetadata(new int[0], FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ColumnProportionsChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(ResizableColumns), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedItemPropertyChanged));
        /// <summary>
        /// The default is an empty array. It is rewritten from the column items whenever an item's
        /// selection changes.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList<object>), typeof(ResizableColumns), new FrameworkPropertyMetadata(new object[0], FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, SelectedItemsPropertyChanged));

        private const string partGridName = "PART_Grid";

        private Grid grid;
        /// <summary>
        /// Set while this control writes ColumnProportions itself or applies them to the columns,
        /// so the change callback does not push the values back onto the grid.
        /// </summary>
        private bool suppressColumnWidthChange = false;
        /// <summary>
        /// Stays false until the first DataContext change has been processed. Until then SetColumns
        /// does nothing, so no columns are built if the DataContext never changes.
        /// </summary>
        private bool bindingCompleted;
        /// <summary>
        /// Set while an item click writes SelectedItem, so that callback does not overwrite
        /// SelectedItems with just that one item.
        /// </summary>
        private bool updatingSelection = false;

        static ResizableColumns()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizableColumns), new FrameworkPropertyMetadata(typeof(ResizableColumns)));
        }

        public ResizableColumns()
        {
            DataContextChanged += ResizableColumns_DataContextChanged;
        }

        private void ResizableColumns_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler removes itself, so only the first DataContext change counts.
            DataContextChanged -= ResizableColumns_DataContextChanged;

            // Background priority lets pending binding updates run before the columns are built
            // from ItemsSource and ColumnProportions.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                bindingCompleted = true;
                SetColumns();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }



        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A template without PART_Grid leaves grid null, so SetColumns does nothing.
            grid = (Grid)GetTemplateChild(partGridName);
            SetColumns();
        }

        public bool ShowsPreview
        {
            get => (bool)GetValue(ShowsPreviewProperty);
            set => SetValue(ShowsPreviewProperty, value);
        }

        public int SnapIncrementProportion
        {
            get => (int)GetValue(SnapIncrementProportionProperty);
            set => SetValue(SnapIncrementProportionProperty, value);
        }

        public double SplitterSize
        {
            get => (double)GetValue(SplitterSizeProperty);
            set => SetValue(SplitterSizeProperty, value);
        }

        private static void SplitterSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (ResizableColumns)d;

            if (instance.grid is null)
            {
                return;
            }

            // Only existing splitters are resized. Each column's MinWidth keeps the value it had
            // when the columns were built.
            foreach (var splitter in instance.GetSplitters())
            {
                splitter.Width = instance.SplitterSize;
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            SetColumns();
        }

        public IList<int> ColumnProportions
        {
            get => (IList<int>)GetValue(ColumnProportionsProperty);
            set => SetValue(ColumnProportionsProperty, value);
        }

        private static void ColumnProportionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (ResizableColumns)d;

            // Normalization runs before the grid check, so a list that does not sum to 100 is
            // replaced even before columns exist. SetCurrentValue re-enters this callback with the
            // rescaled list.
            instance.NormalizeColumnProportionsTo100();

            // While Snap writes its rounded values, the flag is set, so the columns keep the
            // widths the splitter left them at.
            if (instance.grid == null || instance.suppressColumnWidthChange)
            {
                return;
            }

            instance.suppressColumnWidthChange = true;
            try
            {
                int columnIndex = -1;
                foreach (var column in instance.grid.ColumnDefinitions)
                {
                    columnIndex++;
                    double? proportion = columnIndex < instance.ColumnProportions?.Count
                        ? (double?)instance.ColumnProportions[columnIndex]
                        : null;
                    if (proportion is null)
                    {
                        // Stops at the first column that has no proportion and leaves later
                        // columns unchanged. The finally block still clears the flag.
                        return;
                    }
                    // Star widths are relative, so the percentages set only the ratio between
                    // columns.
                    column.Width = new GridLength(proportion.Value, GridUnitType.Star);
                }
            }
            finally
            {
                instance.suppressColumnWidthChange = false;
            }

        }

        private void NormalizeColumnProportionsTo100()
        {
            // Counts of zero or null are left alone, so NormalizeTo100 is only reached with at
            // least one element.
            if (ColumnProportions?.Count > 0 && ColumnProportions.Sum() != 100)
            {
                SetCurrentValue(ColumnProportionsProperty, NormalizeTo100(ColumnProportions.ToArray()));
            }
        }

        /// <summary>
        /// Rescales each value to a rounded percentage of the sum. For example, [1,1,2] becomes
        /// [25,25,50], and [1,1,1] becomes 33 and 33 with the last value set to 100 − 66 = 34.
        /// </summary>
        private static int[] NormalizeTo100(int[] proportions)
        {
            var sum = proportions.Sum();
            if (sum == 100 || !proportions.Any())
            {
                return proportions;
            }
            var result = proportions
                .Select(prop => (int)Math.Round((double)prop / sum * 100))
                .ToArray();
            // The last column takes the rounding remainder, clamped at 0 if the earlier values
            // already reach 100.
            result[result.Length - 1] = Math.Max(100 - result.Take(result.Length - 1).Sum(), 0);
            return result;
        }




        private void SetColumns()
        {
            // i) If grid does not exist yet, (yet) nothing to do.
            // ii) Setting columns should be delayed until binding has completed, because some bindings may influence which columns are necessary.
            if (grid is null || !bindingCompleted)
            {
                return;
            }

            // The grid is rebuilt from scratch, so any splitter positions the user set survive
            // only through ColumnProportions.
            grid.ColumnDefinitions.Clear();
            grid.Children.Clear();
            DeregisterColumnItems();

            if (ItemsSource is null)
            {
                return;
            }

            var itemCount = ItemsSource.Cast<object>().Count();

            // A null ItemsSource leaves the grid empty, but an empty one, a null ColumnProportions
            // or a count mismatch throws.
            if (itemCount == 0)
            {
                throw new InvalidOperationException($"{nameof(ItemsSource)} muss mindestens ein Element enthalten.");
            }
            if (ColumnProportions is null)
            {
                throw new InvalidOperationException($"{nameof(ColumnProportions)} darf nicht null sein.");
            }
            if (ColumnProportions.Count != itemCount)
            {
                throw new InvalidOperationException($"{nameof(ItemsSource)} und {nameof(ColumnProportions)} müssen dieselbe Anzahl an Elementen haben ({nameof(ItemsSource)}: {itemCount}; {nameof(ColumnProportions)}: {ColumnProportions.Count}.");
            }

            foreach (var item in ItemsSource)
            {
                // The index equals the number of columns already added, giving 0, 1, 2 and so on
                // in ItemsSource order.
                int columnIndex = grid.ColumnDefinitions.Count;

                grid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(GetColumnProportion(columnIndex), GridUnitType.Star),
                    MinWidth = SplitterSize,
                });

                // The splitter goes into the previous column. With CurrentAndNext it resizes that
                // column and the one just added, so n items get n − 1 splitters.
                if (columnIndex > 0)
                {
                    AddSplitter(columnIndex - 1);
                }

                AddVisualItem(item, columnIndex);
            }
        }

        private void DeregisterColumnItems()
        {
            foreach (var colItem in GetColumnItems())
            {
                colItem.IsSelectedChanged -= ColumnItem_IsSelectedChanged;
            }
        }

        private void RegisterColumnItems()
        {
            foreach (var colItem in GetColumnItems())
            {
                colItem.IsSelectedChanged += ColumnItem_IsSelectedChanged;
            }
        }

        /// <summary>
        /// Splitters are filtered out and children keep insertion order, so position k in this
        /// array is the item for column k. The index mapping of GetItemFromColumnItem relies on
        /// this.
        /// </summary>
        private ResizableColumnItem[] GetColumnItems() => grid.Children.Cast<object>().OfType<ResizableColumnItem>().ToArray();

        private GridSplitter[] GetSplitters() => grid.Children.Cast<object>().OfType<GridSplitter>().ToArray();

        private void AddVisualItem(object item, int columnIndex)
        {
            // ItemTemplate must be set. If its root is not a FrameworkElement, no column item is
            // added for that column.
            if (ItemTemplate.LoadContent() is FrameworkElement itemControl)
            {
                itemControl.DataContext = item;

                var columnItem = new ResizableColumnItem()
                {
                    Content = itemControl,
                };
                columnItem.IsSelectedChanged += ColumnItem_IsSelectedChanged;

                Grid.SetColumn(columnItem, columnIndex);

                grid.Children.Add(columnItem);
            }
        }

        private void AddSplitter(int columnIndex)
        {
            var splitter = CreateSplitter();
            // The lambdas capture the index of the column left of this boundary, which Snap
            // adjusts together with the next column.
            splitter.DragDelta += (s, e) => Splitter_DragDelta(columnIndex);
            splitter.DragCompleted += (s, e) => Splitter_DragCompleted(columnIndex);

            Grid.SetColumn(splitter, columnIndex);

            grid.Children.Add(splitter);
        }

        private void Splitter_DragDelta(int columnIndex)
        {
            Snap(columnIndex, false);
        }

        private void Splitter_DragCompleted(int columnIndex)
        {
            Snap(columnIndex, true);
        }

        private void Snap(int columnIndex, bool completed)
        {
            // The work is queued at Background priority, so it reads the column widths after work
            // of higher priority has been processed.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each star value is converted into a percentage of the total.
                var totalRelativeWidths = grid.ColumnDefinitions
                  .Select(colDef => colDef.Width.Value)
                  .Sum();
                var snappedWidths = grid.ColumnDefinitions
                    .Select(cd => cd.Width.Value / totalRelativeWidths * 100)
                    .ToArray();

                // Snapping is skipped while Ctrl is held, or when the left column's rendered width
                // is at most SplitterSize.
                if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl) && !IsWidthZero(grid.ColumnDefinitions[columnIndex].ActualWidth))
                {
                    // The boundary position is the running sum up to this column, rounded to the
                    // snap step. For example, with step 5 and widths [23,40,37] at index 0, 23
                    // rounds to 25, so left = 25 and right = 40 + 23 − 25 = 38, giving [25,38,37].
                    var left = Math.Max(Math.Round(snappedWidths.Take(columnIndex + 1).Sum() / SnapIncrementProportion) * SnapIncrementProportion - snappedWidths.Take(columnIndex).Sum(), 0);
                    var right = Math.Max(snappedWidths[columnIndex + 1] + snappedWidths[columnIndex] - left, 0);
                    snappedWidths[columnIndex] = left;
                    snappedWidths[columnIndex + 1] = right;
                }

                // Only when the drag completes are the snapped values written to the
                // ColumnDefinitions. During the drag, ColumnProportions already shows the snapped
                // values while the grid keeps the splitter's own widths.
                if (completed)
                {
                    // On all columns, set proportional width to the calculated sizes.
                    int index = -1;
                    foreach (var colDefinition in grid.ColumnDefinitions)
                    {
                        index++;
                        colDefinition.Width = new GridLength(snappedWidths[index], colDefinition.Width.GridUnitType);
                    }
                }

                // Sizes of columns that shrink to zero width (satisfying IsWidthZero() above) should also be zero,
                // so the width of the previous columns must be added up and added to the current column.
                var cleanedUpWidths = snappedWidths
                    .Select((width, index) => (IsWidthZero(width)
                        ? 0
                        : GetPreviousZeroWidths(snappedWidths, index) + width));

                // For example, with SplitterSize 5, widths [3,47,50] become [0,50,50]: the
                // collapsed 3 is zeroed and added to the next column that is not collapsed.
                var totalCleanedUpWidths = cleanedUpWidths.Sum();

                var normalizedWidths = cleanedUpWidths
                    .Select(width => (int)Math.Round(width / totalCleanedUpWidths * 100))
                    .ToArray();
                // As in NormalizeTo100, the last column takes the rounding remainder so the
                // integers aim at a sum of 100.
                normalizedWidths[normalizedWidths.Length - 1] = Math.Max(100 - normalizedWidths.Take(normalizedWidths.Length - 1).Sum(), 0);

                // The flag stops ColumnProportionsChanged from writing these rounded integers back
                // onto the column widths.
                suppressColumnWidthChange = true;
                try
                {
                    SetCurrentValue(ColumnProportionsProperty, normalizedWidths);
                }
                finally
                {
                    suppressColumnWidthChange = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Sums the run of collapsed widths that lies directly before the index. For [3,4,47] at
        /// index 2 with SplitterSize 5, that is 3 + 4 = 7. A width above the threshold ends the
        /// run.
        /// </summary>
        private double GetPreviousZeroWidths(double[] widths, int columnIndex)
        {
            return widths
                .Take(columnIndex) // Take all width values until the current column.
                .Reverse() // Reverse widths, to be able to only consider the last, zero width values.
                .TakeWhile(IsWidthZero) // Only consider the last, zero width values.
                .Sum();
        }

        /// <summary>
        /// A column counts as collapsed when its width is no larger than the splitter.
        /// </summary>
        private bool IsWidthZero(double width) => width <= SplitterSize;

        private GridSplitter CreateSplitter() => new GridSplitter()
        {
            Focusable = false,
            ResizeDirection = GridResizeDirection.Columns,
            ResizeBehavior = GridResizeBehavior.CurrentAndNext,
            ShowsPreview = ShowsPreview,
            Width = SplitterSize,
            Background = new SolidColorBrush(Colors.Black),
        };

        /// <summary>
        /// SetColumns has already checked that ColumnProportions has one entry per item, so the
        /// index is in range.
        /// </summary>
        private double GetColumnProportion(int index) => ColumnProportions[index];

        private void ColumnItem_IsSelectedChanged(object sender, ResizableColumnItemIsSelectedChangedEventArgs e)
        {
            var columnItem = (ResizableColumnItem)sender;

            // A plain selection clears every other item. Handlers are detached first, so those
            // deselections do not re-enter this method.
            if (columnItem.IsSelected && !e.Multiselect)
            {
                try
                {
                    DeregisterColumnItems();

                    foreach (var colItem in GetColumnItems().Except(new[] { columnItem }))
                    {
                        colItem.SetValue(ResizableColumnItem.IsSelectedProperty, false);
                    }
                }
                finally
                {
                    RegisterColumnItems();
                }
            }

            // Deselecting an item leaves SelectedItem unchanged; only SelectedItems reflects it.
            if (columnItem.IsSelected)
            {
                try
                {
                    updatingSelection = true;
                    SetCurrentValue(SelectedItemProperty, GetItemFromColumnItem(columnItem));
                }
                finally
                {
                    updatingSelection = false;
                }
            }

            // SelectedItems is rebuilt from all selected items in column order. Its callback then
            // also keeps SelectedItem inside this set.
            SetCurrentValue(SelectedItemsProperty, GetColumnItems().Where(colItem => colItem.IsSelected).Select(GetItemFromColumnItem).ToArray());
        }

        private object GetItemFromColumnItem(ResizableColumnItem columnItem)
        {
            if (columnItem == null)
            {
                return null;
            }
            // The index relies on there being exactly one column item per entry of Items, in the
            // same order.
            var itemIndex = Array.IndexOf(GetColumnItems(), columnItem);
            return Items[itemIndex];
        }

        private ResizableColumnItem GetColumnItemFromItem(object item)
        {
            if (item == null)
            {
                return null;
            }
            var itemIndex = Items.IndexOf(item);
            // Returns null when the item is not in Items or has no column yet.
            var columnItem = itemIndex >= 0 && itemIndex < GetColumnItems().Length ? GetColumnItems()[itemIndex] : null;
            return columnItem;
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private static void SelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (ResizableColumns)d;

            if (instance.grid is null)
            {
                return;
            }

            if (e.NewValue != null)
            {
                // Selecting the item raises its IsSelectedChanged with Multiselect true, so the
                // other items keep their state until SelectedItems is set below.
                instance.GetColumnItemFromItem(e.NewValue)?.SetValue(ResizableColumnItem.IsSelectedProperty, true);
            }
            else if (e.OldValue != null)
            {
                // A null new value deselects only the previous item's column.
                instance.GetColumnItemFromItem(e.OldValue)?.SetValue(ResizableColumnItem.IsSelectedProperty, false);
            }

            if (!instance.updatingSelection)
            {
                // When the change comes from a click, the click handler writes the full
                // multi-selection itself. Otherwise SelectedItems collapses to just the new item,
                // and its callback deselects the rest.
                instance.SetCurrentValue(SelectedItemsProperty, e.NewValue == null ? new object[0] : new object[] { e.NewValue });
            }
        }

        public IList<object> SelectedItems
        {
            get => (IList<object>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        private static void SelectedItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (ResizableColumns)d;

            var newSelectedItems = (IList<object>)e.NewValue;
            var oldSelectedItems = (IList<object>)e.OldValue;

            // Skips when there is no ItemsSource, when null replaces null or an empty list, or
            // when old and new hold the same items in the same order.
            if (instance.ItemsSource == null || (newSelectedItems is null && (oldSelectedItems is null || oldSelectedItems.Count == 0) || newSelectedItems != null && oldSelectedItems != null && oldSelectedItems.Cast<object>().SequenceEqual(newSelectedItems)))
            {
                return;
            }


            try
            {
                instance.DeregisterColumnItems();

                foreach (var colItem in instance.GetColumnItems())
                {
                    var item = instance.GetItemFromColumnItem(colItem);
                    // Handlers are detached, so setting IsSelected here does not run the
                    // item-click logic. A null list deselects every item.
                    colItem.IsSelected = item != null && newSelectedItems != null && newSelectedItems.Contains(item);
                }
            }
            finally
            {
                instance.RegisterColumnItems();
            }

            // Keeps SelectedItem within the selection: if it is missing, it moves to the first
            // selected entry, or to null when the list is null or empty.
            if (newSelectedItems is null || !(newSelectedItems.Contains(instance.SelectedItem)))
            {
                instance.SetCurrentValue(SelectedItemProperty, newSelectedItems?.FirstOrDefault());
            }
        }

    }
}
