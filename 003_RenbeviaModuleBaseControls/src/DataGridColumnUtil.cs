/*
 * Defines attached properties that store extra data on grid columns: a name, a header alignment, a
 * custom comparer, a group member path and a group sort direction. These are plain storage for
 * other code to read. Only IsHidden has behavior. Its callback collapses the column and remembers
 * the column's previous Visibility in the internal InternalVisibility property, then restores that
 * value when the flag is cleared. After either change it asks the owning grid to update column
 * visibility and refresh its items. The owning grid is found through reflection.
 */
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class DataGridColumnUtil
    {
        #region name
        /// <summary>
        /// Defaults to an empty string rather than null, so readers get "" for columns where no
        /// name was set.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached("Name", typeof(string), typeof(DataGridColumnUtil), new UIPropertyMetadata(""));

        public static string GetName(DependencyObject obj)
        {
            return (string)obj.GetValue(NameProperty);
        }

        public static void SetName(DependencyObject obj, string value)
        {
            obj.SetValue(NameProperty, value);
        }
        #endregion name

        #region IsHidden
        /// <summary>
        /// The callback runs only when the stored value actually changes, so setting true twice
        /// collapses the column only once.
        /// </summary>
        public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.RegisterAttached("IsHidden", typeof(bool), typeof(DataGridColumnUtil), new PropertyMetadata(false, IsHiddenChangedCallback));

        public static void SetIsHidden(DataGridColumn column, bool value)
        {
            column.SetValue(IsHiddenProperty, value);
        }

        public static bool GetIsHidden(DataGridColumn column)
        {
            return (bool)column.GetValue(IsHiddenProperty);
        }

        /// <summary>
        /// Trace for a Visible column. Setting the flag to true saves Visible and sets Collapsed.
        /// Setting it to false reads the saved Visible and restores it. The saved value is not
        /// cleared, and the next hide overwrites it with the Visibility current at that time.
        /// </summary>
        private static void IsHiddenChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridColumn column = (DataGridColumn)d;
            DataGrid dataGrid = GetOwner(column);
            // Uses the saved visibility when one exists and falls back to the column's current
            // Visibility when nothing has been saved yet.
            if ((column.GetValue(InternalVisibilityProperty) ?? column.Visibility) is Visibility visibility)
            {
                if ((bool)e.NewValue)
                {
                    column.SetValue(InternalVisibilityProperty, column.Visibility);
                    column.Visibility = Visibility.Collapsed;
                }
                else
                {
                    column.Visibility = visibility;
                }

                // A column not yet added to a grid has no owner; in that case only its Visibility
                // changes.
                if (dataGrid != null)
                {
                    dataGrid.UpdateColumnsVisibility();
                    dataGrid.RefreshItemsSource();
                }
            }
        }

        /// <summary>
        /// DataGridOwner is not public on DataGridColumn, so it is read by reflection on the
        /// column's runtime type.
        /// </summary>
        private static DataGrid GetOwner(DataGridColumn column)
        {
            PropertyInfo propInfo = column
                .GetType()
                .GetProperty("DataGridOwner", BindingFlags.Instance | BindingFlags.NonPublic);
            return (DataGrid)propInfo.GetValue(column, null);
        }
        #endregion

        #region InternalVisibility
        /// <summary>
        /// The property is nullable so that null can mean no visibility has been saved for this
        /// column yet.
        /// </summary>
        internal static readonly DependencyProperty InternalVisibilityProperty = DependencyProperty.RegisterAttached("InternalVisibility", typeof(Visibility?), typeof(DataGridColumnUtil), new PropertyMetadata(null));

        internal static void SetInternalVisibility(DataGridColumn column, Visibility? value)
        {
            column.SetValue(InternalVisibilityProperty, value);
        }

        internal static Visibility? GetInternalVisibility(DataGridColumn column)
        {
            return (Visibility?)column.GetValue(InternalVisibilityProperty);
        }
        #endregion InternalVisibility

        #region HorizontalAlignment
        /// <summary>
        /// The default is Left. The value is only stored here and has no callback.
        /// </summary>
        public static readonly DependencyProperty HeaderHorizontalAlignmentProperty = DependencyProperty.RegisterAttached("HeaderHorizontalContentAlignment", typeof(HorizontalAlignment), typeof(DataGridColumnUtil), new PropertyMetadata(HorizontalAlignment.Left));

        public static void SetHeaderHorizontalAlignment(DataGridColumn column, HorizontalAlignment value)
        {
            column.SetValue(HeaderHorizontalAlignmentProperty, value);
        }

        public static HorizontalAlignment GetHeaderHorizontalAlignment(DataGridColumn column)
        {
            return (HorizontalAlignment)column.GetValue(HeaderHorizontalAlignmentProperty);
        }
        #endregion HorizontalAlignment

        #region CustomSort
        /// <summary>
        /// Stores a per-column IComparer. Null, the default, means no custom comparer has been set.
        /// </summary>
        public static readonly DependencyProperty CustomSortProperty = DependencyProperty.RegisterAttached("CustomSort", typeof(IComparer), typeof(DataGridColumnUtil), new PropertyMetadata(null));

        public static void SetCustomSort(DataGridColumn column, IComparer value)
        {
            column.SetValue(CustomSortProperty, value);
        }

        public static IComparer GetCustomSort(DataGridColumn column)
        {
            return (IComparer)column.GetValue(CustomSortProperty);
        }
        #endregion CustomSort


        #region GroupMemberPath
        public static readonly DependencyProperty GroupMemberPathProperty = DependencyProperty.RegisterAttached("GroupMemberPath", typeof(string), typeof(DataGridColumnUtil), new UIPropertyMetadata(""));

        public static string GetGroupMemberPath(DependencyObject obj)
        {
            return (string)obj.GetValue(GroupMemberPathProperty);
        }

        public static void SetGroupMemberPath(DependencyObject obj, string value)
        {
            obj.SetValue(GroupMemberPathProperty, value);
        }
        #endregion GroupMemberPath

        #region GroupSortDirection
        /// <summary>
        /// The default sort direction is Ascending.
        /// </summary>
        public static readonly DependencyProperty GroupSortDirectionProperty = DependencyProperty.RegisterAttached("GroupSortDirection", typeof(ListSortDirection), typeof(DataGridColumnUtil), new UIPropertyMetadata(ListSortDirection.Ascending));

        public static ListSortDirection GetGroupSortDirection(DependencyObject obj)
        {
            return (ListSortDirection)obj.GetValue(GroupSortDirectionProperty);
        }

        public static void SetGroupSortDirection(DependencyObject obj, ListSortDirection value)
        {
            obj.SetValue(GroupSortDirectionProperty, value);
        }
        #endregion GroupSortDirection
    }
}
