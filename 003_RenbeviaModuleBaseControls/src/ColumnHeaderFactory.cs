/*
 * Builds the header object for each column of the grid and keeps the column filter lists in step
 * with the header popups. CreateColumnHeader assembles a Grid from the grid's resources: the
 * caption goes in column 1, an editable boolean column gets a check box in column 0 that writes
 * its value into every item, and other columns on a non-internal grid get a popup button in column
 * 2 and a delete-filter icon in column 3. Opening a popup fills FilterItems with at most 30
 * distinct values, and closing it writes the ticked values back to the column's filter. A
 * one-second delayed size handler re-creates headers whose presenter has content but no visual
 * children.
 */
using Renbevia.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Helpers = Renbevia.Core.Helpers;
namespace Renbevia.ModuleBase.Controls
{
    internal class ColumnHeaderFactory : DependencyObject
    {
        private const string columnHeaderPopupContentName = "columnHeaderPopupContent";
        private const string columnHeaderName = "columnHeader";
        private const string columnHeaderCheckBoxName = "columnHeaderCheckBox";
        private const string columnHeaderPopupButtonName = "columnHeaderPopupButton";
        private const string columnHeaderDeleteFilterIconName = "columnHeaderDeleteFilterIcon";
        private const int maxFilterItems = 30;
        private const string headerContentTag = "headerContent";
        private const string isHeaderGeneratedTag = "generated";

        private readonly DataGrid dataGrid;
        private FrameworkElement columnHeaderPopupContent;
        private DataGridCellsPanel headerCellsPane;
        private readonly Dictionary<DataGridColumnHeader, ContentPresenter> columnHeaderContentPresenters = new Dictionary<DataGridColumnHeader, ContentPresenter>();

        private DispatcherTimer delaySizeChangedEventTimer;

        public ColumnHeaderFactory(DataGrid dataGrid)
        {
            this.dataGrid = dataGrid;
            dataGrid.SizeChanged += DataGrid_SizeChanged;
            // This constructor overload starts the timer at once, so it is stopped on the next
            // line; otherwise DelayedSizeChanged would fire one second after construction without
            // any resize.
            delaySizeChangedEventTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Normal, DelayedSizeChanged, this.dataGrid.Dispatcher);
            delaySizeChangedEventTimer.Stop();
        }
        
        /// <summary>
        /// Starts the timer only when it is idle, so a burst of resizes runs the check once, one
        /// second after the first resize in the burst, not after the last.
        /// </summary>
        private void DataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!delaySizeChangedEventTimer.IsEnabled)
            {
                delaySizeChangedEventTimer.Start();
            }
        }
        
        private void DelayedSizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Only a loaded, non-internal grid with column virtualization enabled has headers
                // that need this repair.
                if (!dataGrid.IsLoaded || !dataGrid.EnableColumnVirtualization || dataGrid.IsInternalDataGrid)
                {
                    return;
                }

                var cellsPanel = GetHeaderCellsPanel();
                if (cellsPanel is null)
                {
                    return;
                }

                foreach (var columnHeader in cellsPanel.Children
                                                        .OfType<DataGridColumnHeader>())
                {
                    var contentPresenter = GetColumnHeaderContentPresenter(columnHeader);

                    // A presenter that holds content but has no visual children has lost its
                    // rendered header. Setting Header to null and then back forces a change
                    // notification, which reassigning the same value alone would not raise.
                    if (contentPresenter is not null &&
                        contentPresenter.Content is not null &&
                        VisualTreeHelper.GetChildrenCount(contentPresenter) == 0)
                    {
                        // reset header content
                        var content = columnHeader.Column.Header;
                        columnHeader.Column.Header = null;
                        columnHeader.Column.Header = content;
                    }
                }
            }
            finally
            {
                // Stopping in finally makes the timer fire once per burst, even after an early
                // return or an exception.
                delaySizeChangedEventTimer.Stop();
            }
        }

        private DataGridCellsPanel GetHeaderCellsPanel()
        {
            // The panel is cached once found. While PartScrollViewer is null, null is returned
            // without caching, so a later call searches again.
            return headerCellsPane ?? 
                (headerCellsPane = dataGrid.PartScrollViewer != null ? 
                Helpers.FindVisualChild<DataGridCellsPanel>(dataGrid.PartScrollViewer) : 
                null);
        }

        private ContentPresenter GetColumnHeaderContentPresenter(DataGridColumnHeader columnHeader)
        {
            // A missing or null entry triggers a fresh visual search, and its result is stored
            // even when it is null, so a later call retries.
            if(!columnHeaderContentPresenters.TryGetValue(columnHeader, out var contentPresenter) || contentPresenter == null)
            {
                contentPresenter = Helpers.FindVisualChild<ContentPresenter>(columnHeader);
                columnHeaderContentPresenters[columnHeader] = contentPresenter;
            }
            return contentPresenter;
        }

        internal static readonly DependencyProperty FilterItemsExceedsMaxSizeProperty =
            DependencyProperty.Register("FilterItemsExceedsMaxSize", typeof(bool),
                typeof(ColumnHeaderFactory), new PropertyMetadata(false));

        /// <summary>
        /// Set by UpdateFilterItems when a column has more distinct values than the 30 that
        /// FilterItems can hold.
        /// </summary>
        internal bool FilterItemsExceedsMaxSize
        {
            get => (bool)GetValue(FilterItemsExceedsMaxSizeProperty);
            set => SetValue(FilterItemsExceedsMaxSizeProperty, value);
        }

        internal static readonly DependencyProperty FilterItemsProperty =
            DependencyProperty.Register("FilterItems", typeof(DataGridFilterItem[]),
                typeof(ColumnHeaderFactory), new PropertyMetadata(null));

        /// <summary>
        /// One array is shared by all columns. It holds the list built by the latest popup opening,
        /// and PopupButton_Closed reads it back.
        /// </summary>
        internal DataGridFilterItem[] FilterItems
        {
            get => (DataGridFilterItem[])GetValue(FilterItemsProperty);
            set => SetValue(FilterItemsProperty, value);
        }

        public static void UpdateColumnHeaderDataContext(ColumnFilter columnFilter)
        {
            if(columnFilter.Column.Header is FrameworkElement columnHeader)
            {
                columnHeader.DataContext = columnFilter; // needed for multisort column indexes to be set in UI
            }
        }

        /// <summary>
        /// Clears each check box column's header box to the indeterminate state, but only where the
        /// header is a StackPanel; headers built by CreateColumnHeader are Grids and are left
        /// alone.
        /// </summary>
        public void ResetCheckBoxHeaders()
        {
            var columns = dataGrid.Columns.OfType<DataGridCheckBoxColumn>();
            
            foreach(var column in columns)
            {
                if(column.Header is StackPanel stackPanel)
                {
                    var cb = stackPanel.Children.OfType<CheckBox>().FirstOrDefault();
                    if(cb is not null)
                        cb.IsChecked = null;
                }
            }
        }

        public object CreateColumnHeader(DataGridColumn column, string header)
        {
            // The "generated" tag marks a Grid built here earlier, so calling again returns it
            // instead of nesting it inside a new header.
            if (column.Header is Grid header2 && object.Equals(header2.Tag, isHeaderGeneratedTag))
            {
                // if the header was already generated, don't generate it again
                return column.Header;
            }

            var grid = (Grid)dataGrid.FindResource(columnHeaderName);
            FrameworkElement contentHeader;
            // An empty caption with an element header wraps that element. Otherwise a TextBlock is
            // used, and only a null caption falls back to DataGridHelper.GetHeaderText.
            if (string.IsNullOrEmpty(header) && column.Header is FrameworkElement originalHeader)
            {
                contentHeader = new Grid();
                ((Grid)contentHeader).Children.Add(originalHeader);
            }
            else
            {
                contentHeader = new TextBlock { Text = header ?? DataGridHelper.GetHeaderText(column) };
            }
            contentHeader.HorizontalAlignment = (HorizontalAlignment)column.GetValue(DataGridColumnUtil.HeaderHorizontalAlignmentProperty);
            contentHeader.SetValue(Grid.ColumnProperty, 1);
            contentHeader.Tag = headerContentTag;
            grid.Children.Add(contentHeader);
            grid.Tag = isHeaderGeneratedTag;

            // A read-only boolean column gets neither a check box nor a filter button.
            if (DataGridHelper.IsColumnBoolean(column))
            {
                if (!column.IsReadOnly)
                {
                    var headerCheckBox = (CheckBox)dataGrid.FindResource(columnHeaderCheckBoxName);
                    // The property name is captured when the header is built, so later changes to
                    // SortMemberPath do not reach these handlers.
                    var propertyName = column.SortMemberPath;
                    headerCheckBox.Checked += (sender, e) => HeaderCheckBox_CheckedChanged(propertyName, true);
                    headerCheckBox.Unchecked += (sender, e) => HeaderCheckBox_CheckedChanged(propertyName, false);
                    headerCheckBox.SetValue(Grid.ColumnProperty, 0);
                    grid.Children.Add(headerCheckBox);
                }
            }
            else if (dataGrid.IsInternalDataGrid == false)
            {
                var headerButton = (DropDownPopupButton)dataGrid.FindResource(columnHeaderPopupButtonName);
                // The column is stored on the button so the Opened and Closed handlers can tell
                // which column the shared popup serves.
                headerButton.Tag = column;
                headerButton.SetValue(Grid.ColumnProperty, 2);
                headerButton.Opened += PopupButton_Opened;
                headerButton.Closed += PopupButton_Closed;
                grid.Children.Add(headerButton);

                var headerDeleteFilterIcon = (InlineIconButton)dataGrid.FindResource(columnHeaderDeleteFilterIconName);
                headerDeleteFilterIcon.SetValue(Grid.ColumnProperty, 3);
                grid.Children.Add(headerDeleteFilterIcon);
            }

            var columnFilter = dataGrid.ColumnFilters.FirstOrDefault(col => col.Column == column); // needed for multisort column indexes to be set in UI
            if (columnFilter is not null)
            {
                grid.DataContext = columnFilter; // needed for multisort column indexes to be set in UI
            }

            return grid;
        }

        /// <summary>
        /// Each item is checked by its own runtime type, so items without a writable property of
        /// that name are skipped. When GetParentDataGrid returns null, the using block still runs,
        /// without deferral.
        /// </summary>
        private void HeaderCheckBox_CheckedChanged(string propertyName, bool value)
        {
            using (GetParentDataGrid()?.CreateDeferRefreshItemsSource())
            {
                foreach (var item in dataGrid.ItemsSource)
                {
                    var prop = item.GetType().GetProperty(propertyName);
                    if (prop is not null && prop.CanWrite)
                    {
                        prop.SetValue(item, value);
                    }
                }
            }
        }

        /// <summary>
        /// Only the grid named "columnChoiceGrid" defers refreshes on its visual ancestor grid. Any
        /// other grid gets null.
        /// </summary>
        private DataGrid GetParentDataGrid()
        {
            if(dataGrid.Name == "columnChoiceGrid")
            {
                return Helpers.FindVisualAncestor<DataGrid>(dataGrid.Parent);
            }
            return null;
        }

        private void PopupButton_Opened(object sender, EventArgs e)
        {
            var popupButton = (DropDownPopupButton)sender;
            var column = (DataGridColumn)popupButton.Tag;

            // The list is rebuilt before the content is attached, so the popup opens already
            // showing this column's values.
            UpdateFilterItems(column);

            popupButton.PopupContent = GetColumnHeaderPopupContent();
        }

        /// <summary>
        /// One content element is created lazily and bound to the grid. All header buttons share
        /// it, which is why Closed detaches it again.
        /// </summary>
        private FrameworkElement GetColumnHeaderPopupContent()
        {
            if (columnHeaderPopupContent is null)
            {
                columnHeaderPopupContent = (FrameworkElement)dataGrid.FindResource(columnHeaderPopupContentName);
                columnHeaderPopupContent.DataContext = dataGrid;
            }
            return columnHeaderPopupContent;
        }

        private void UpdateFilterItems(DataGridColumn column)
        {
            var colFilter = dataGrid.ColumnFilters.FirstOrDefault(col => col.Column == column);

            var sortMemberPath = column.SortMemberPath;
            // Values are compared case-insensitively, so "Red", "red" and "Blue" give two entries,
            // and null values are dropped. The query is deferred, so Count and Take each run it
            // over AllItemsSource.
            var queryableItems = dataGrid.AllItemsSource.Cast<object>()
                            .Select(item => DataGridHelper.GetValueByPropertyName(item, sortMemberPath)?.ToString())
                            .Where(value => value is not null).Distinct(value => value.ToLowerInvariant());
            // With 45 distinct values this flag becomes true and only the first 30 are listed.
            FilterItemsExceedsMaxSize = queryableItems.Count() > maxFilterItems;
            SetCurrentValue(FilterItemsProperty, queryableItems.Take(maxFilterItems).Select(value =>
            {
                var filterItem = new DataGridFilterItem(value);
                // An item starts ticked only when the existing filter holds an entry whose text
                // matches exactly, case included. With no filter for the column, nothing is
                // ticked.
                filterItem.IsFiltered = colFilter?.FilterItems?.Any(item => string.Equals(item?.ToString(), value)) == true;
                return filterItem;
            }).ToArray());
        }

        private void PopupButton_Closed(object sender, EventArgs e)
        {
            var popupButton = (DropDownPopupButton)sender;
            var colFilter = dataGrid.ColumnFilters.FirstOrDefault(col => col.Column == popupButton.Tag);
            if (colFilter is not null)
            {
                // The ticked values replace the column filter. When none are ticked, FilterItems
                // becomes null, not an empty array.
                colFilter.FilterItems = FilterItems.Where(item => item.IsFiltered).Select(item => item.Value).ToArray() is string[] filterItems && filterItems.Length > 0 ? filterItems : null;
            }
            // Detaching the shared content lets the next button that opens take it over.
            popupButton.PopupContent = null;
        }
    }

    /// <summary>
    /// Carries the column whose size is changing to event handlers.
    /// </summary>
    public class ColumnSizeChangedEventArgs : EventArgs
    {
        public ColumnSizeChangedEventArgs(DataGridColumn column)
        {
            Column = column;
        }

        /// <summary>
        /// Get the column that is changing
        /// </summary>
        public DataGridColumn Column { get; }
    }
}
