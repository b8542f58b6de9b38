/*
 * Holds the filter state for one DataGrid column: a Filter value handed to a
 * DataGridPerformanceFilter, and an optional list of allowed FilterItems. Matches accepts a cell
 * value only when both parts accept it. The two reset commands set them back to null, after which
 * IsFiltered is false.
 */
using Renbevia.Core;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
	/// <summary>
	/// Column filter for a DataGrid column
	/// </summary>
	public class ColumnFilter : NotifyPropertyBase, IDataGridFilter
	{
		#region fields

		private object filterValue;
		private object[] filterItemsValue;

		private RelayCommand resetFilterCommandValue;
		private RelayCommand resetFilterItemsCommandValue;

		/// <summary>
		/// Starts as a filter built from null and is rebuilt on every Filter change, so
		/// MatchesFilter always uses the current Filter.
		/// </summary>
		private DataGridPerformanceFilter performanceFilter = new DataGridPerformanceFilter(null);
		#endregion

		public ColumnFilter(DataGridColumn column)
		{
			Column = column;
			// The column type is decided once here from the column and stored in a get-only
			// property.
			ColumnType = DataGridHelper.IsColumnBoolean(Column) ? ColumnType.Boolean : ColumnType.Text;
		}

		#region props

		/// <summary>
		/// DataGrid Column
		/// </summary>
		public DataGridColumn Column { get; }

		public ColumnType ColumnType { get; }

		/// <summary>
		/// Filter string
		/// </summary>
		public object Filter
		{
			get { return filterValue; }
			set
			{
				// Both sides are object, so this compares references; an equal but distinct
				// instance still rebuilds the filter and notifies.
				if (value != filterValue)
				{
					filterValue = value;
					performanceFilter = new DataGridPerformanceFilter(this.Filter);
					NotifyPropertyChanged(nameof(Filter));
				}
			}
		}
		#endregion

		/// <summary>
		/// Check value matches filter
		/// </summary>
		public bool Matches(object value)
		{
			return MatchesFilter(value) && MatchesFilterItems(value);
		}

		/// <summary>
		/// Check value matches filter
		/// </summary>
		public bool MatchesFilter(object value)
		{
			return performanceFilter.Matches(value);
		}

		/// <summary>
		/// Check value matches filter items
		/// </summary>
		public bool MatchesFilterItems(object value)
		{
			// A null or empty list places no restriction.
			if (FilterItems == null || FilterItems.Length == 0)
			{
				return true;
			}

			string valueAsString = value?.ToString();
			// Compares text forms ordinally, so an item 5 matches a cell value "5" or 5; a null
			// cell value matches no item.
			return FilterItems.Any(item => string.Equals(item.ToString(), valueAsString));
		}

		#region filter items

		/// <summary>
		///  Column filter items
		/// </summary>
		public object[] FilterItems
		{
			get { return filterItemsValue; }
			set
			{
				if (value != filterItemsValue)
				{
					filterItemsValue = value;
					NotifyPropertyChanged(nameof(FilterItems));
				}
			}
		}

		/// <summary>
		/// Created once on first access and cached; clears both Filter and FilterItems.
		/// </summary>
		public ICommand ResetFilterCommand => resetFilterCommandValue ??
											  (resetFilterCommandValue =
												  new RelayCommand(param => ResetAllFilters()));

		/// <summary>
		/// Remove filter
		/// </summary>
		private void ResetFilter()
		{
			Filter = default(string);
		}

		public ICommand ResetFilterItemsCommand => resetFilterItemsCommandValue ??
												   (resetFilterItemsCommandValue =
													   new RelayCommand(param => ResetFilterItems()));

		private void ResetFilterItems()
		{
			FilterItems = default(object[]);
		}

		private void ResetAllFilters()
		{
			ResetFilter();
			ResetFilterItems();
		}

		#endregion

		/// <summary>
		/// Check if Column is filtered
		/// </summary>
		public bool IsFiltered => Filter != null || FilterItems != null;

	}
}
