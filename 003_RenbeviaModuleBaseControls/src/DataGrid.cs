/*
 * The library's data grid: every column gets a generated header (ColumnHeaderFactory) with a filter
 * (ColumnFilter), the rows are filtered by all column filters, and a list of ColumnChoice entries
 * lets the user show or hide the columns that are not hidden by DataGridColumnUtil.IsHidden.
 * Auto-generated columns honour the Ignore and Header attributes and bool properties become the
 * library's DataGridCheckBoxColumn. A grid with IsInternalDataGrid set (the column chooser) shows
 * no filter buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Renbevia.ModuleBase.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid
    {
        private const string partScrollViewer = "DG_ScrollViewer";

        public static readonly DependencyProperty IsInternalDataGridProperty =
            DependencyProperty.Register(nameof(IsInternalDataGrid), typeof(bool), typeof(DataGrid), new PropertyMetadata(false));

        private static readonly DependencyPropertyKey ColumnsVisibilityPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ColumnsVisibility), typeof(IEnumerable<ColumnChoice>), typeof(DataGrid), new PropertyMetadata(new ColumnChoice[0]));

        public static readonly DependencyProperty ColumnsVisibilityProperty = ColumnsVisibilityPropertyKey.DependencyProperty;

        /// <summary>
        /// The values offered by the filter popup of the column header opened last (bound to the header factory).
        /// </summary>
        public static readonly DependencyProperty FilterItemsProperty =
            DependencyProperty.Register(nameof(FilterItems), typeof(DataGridFilterItem[]), typeof(DataGrid));

        public static readonly DependencyProperty FilterItemsExceedsMaxSizeProperty =
            DependencyProperty.Register(nameof(FilterItemsExceedsMaxSize), typeof(bool), typeof(DataGrid));

        private readonly ColumnHeaderFactory columnHeaderFactory;
        private readonly List<ColumnFilter> columnFilters = new List<ColumnFilter>();
        private readonly Predicate<object> filterPredicate;

        public event EventHandler<ColumnSizeChangedEventArgs> ColumnSizeChanged;

        static DataGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGrid), new FrameworkPropertyMetadata(typeof(DataGrid)));
        }

        public DataGrid()
        {
            this.columnHeaderFactory = new ColumnHeaderFactory(this);
            BindingOperations.SetBinding(this, FilterItemsProperty, new Binding { Source = this.columnHeaderFactory, Path = new PropertyPath(ColumnHeaderFactory.FilterItemsProperty) });
            BindingOperations.SetBinding(this, FilterItemsExceedsMaxSizeProperty, new Binding { Source = this.columnHeaderFactory, Path = new PropertyPath(ColumnHeaderFactory.FilterItemsExceedsMaxSizeProperty) });
            this.filterPredicate = this.MatchesColumnFilters;
            this.Columns.CollectionChanged += this.Columns_CollectionChanged;
        }

        /// <summary>
        /// True for a grid inside another grid's popup (the column chooser): no filter buttons, no refresh on resize.
        /// </summary>
        public bool IsInternalDataGrid
        {
            get => (bool)this.GetValue(IsInternalDataGridProperty);
            set => this.SetValue(IsInternalDataGridProperty, value);
        }

        /// <summary>
        /// One entry per column that is not hidden; checking it shows the column.
        /// </summary>
        public IEnumerable<ColumnChoice> ColumnsVisibility => (IEnumerable<ColumnChoice>)this.GetValue(ColumnsVisibilityProperty);

        public IEnumerable<ColumnFilter> ColumnFilters => this.columnFilters;

        public DataGridFilterItem[] FilterItems => (DataGridFilterItem[])this.GetValue(FilterItemsProperty);

        public bool FilterItemsExceedsMaxSize => (bool)this.GetValue(FilterItemsExceedsMaxSizeProperty);

        /// <summary>
        /// All items, filtered or not.
        /// </summary>
        public IEnumerable AllItemsSource => this.Items.SourceCollection ?? new object[0];

        internal ScrollViewer PartScrollViewer { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.PartScrollViewer = this.GetTemplateChild(partScrollViewer) as ScrollViewer;
        }

        /// <summary>
        /// Holds back the filter refresh until the returned object is disposed.
        /// </summary>
        public IDisposable CreateDeferRefreshItemsSource()
        {
            this.CommitEdit(DataGridEditingUnit.Row, true);
            return this.Items.DeferRefresh();
        }

        /// <summary>
        /// Applies the column filters again.
        /// </summary>
        public void RefreshItemsSource()
        {
            this.CommitEdit(DataGridEditingUnit.Row, true);
            if (this.Items.CanFilter && this.Items.Filter != this.filterPredicate)
            {
                // setting the filter refreshes the view
                this.Items.Filter = this.filterPredicate;
                return;
            }

            this.Items.Refresh();
        }

        public void UpdateColumnsVisibility()
        {
            this.SetValue(ColumnsVisibilityPropertyKey, this.Columns
                .Where(column => !DataGridColumnUtil.GetIsHidden(column))
                .Select(column => new ColumnChoice(this, column))
                .ToArray());
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            var descriptor = e.PropertyDescriptor as PropertyDescriptor;
            if (descriptor?.Attributes[typeof(IgnoreAttribute)] != null)
            {
                e.Cancel = true;
                return;
            }

            if (e.PropertyType == typeof(bool) || e.PropertyType == typeof(bool?))
            {
                e.Column = new DataGridCheckBoxColumn
                {
                    Binding = new Binding(e.PropertyName),
                    SortMemberPath = e.PropertyName,
                    IsReadOnly = e.Column.IsReadOnly,
                    IsThreeState = e.PropertyType == typeof(bool?),
                };
            }

            if (descriptor?.Attributes[typeof(HeaderAttribute)] is HeaderAttribute header)
            {
                e.Column.Header = header.Name;
            }

            base.OnAutoGeneratingColumn(e);
        }

        protected override void OnInitialized(EventArgs e)
        {
            // the header parts come from the theme style, which is fetched here
            base.OnInitialized(e);
            this.UpdateColumns();
        }

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.IsInitialized)
            {
                this.UpdateColumns();
            }
        }

        /// <summary>
        /// Gives new columns their filter and generated header and forgets the filters of removed ones.
        /// </summary>
        private void UpdateColumns()
        {
            var widthDescriptor = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));

            foreach (var filter in this.columnFilters.Where(f => !this.Columns.Contains(f.Column)).ToArray())
            {
                widthDescriptor.RemoveValueChanged(filter.Column, this.Column_ActualWidthChanged);
                filter.PropertyChanged -= this.ColumnFilter_PropertyChanged;
                this.columnFilters.Remove(filter);
            }

            foreach (var column in this.Columns.Where(c => !this.columnFilters.Any(f => f.Column == c)).ToArray())
            {
                widthDescriptor.AddValueChanged(column, this.Column_ActualWidthChanged);
                if (DataGridColumnUtil.GetInternalVisibility(column) == null)
                {
                    // IsHidden acts only on columns that remember their visibility; one set before
                    // the column came to the grid takes effect now.
                    DataGridColumnUtil.SetInternalVisibility(column, column.Visibility);
                    if (DataGridColumnUtil.GetIsHidden(column))
                    {
                        column.Visibility = Visibility.Collapsed;
                    }
                }

                var filter = new ColumnFilter(column);
                filter.PropertyChanged += this.ColumnFilter_PropertyChanged;
                this.columnFilters.Add(filter);

                column.Header = this.columnHeaderFactory.CreateColumnHeader(column, column.Header as string);
            }

            this.UpdateColumnsVisibility();
        }

        private void Column_ActualWidthChanged(object sender, EventArgs e)
        {
            this.ColumnSizeChanged?.Invoke(this, new ColumnSizeChangedEventArgs((DataGridColumn)sender));
        }

        private void ColumnFilter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RefreshItemsSource();
        }

        private bool MatchesColumnFilters(object item)
        {
            foreach (var filter in this.columnFilters)
            {
                if (filter.IsFiltered && !string.IsNullOrEmpty(filter.Column.SortMemberPath) &&
                    !filter.Matches(DataGridHelper.GetValueByPropertyName(item, filter.Column.SortMemberPath)))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
