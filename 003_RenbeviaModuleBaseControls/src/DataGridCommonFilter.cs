/*
 * Holds one filter value that applies across the grid. Match checks go to a
 * DataGridPerformanceFilter that is rebuilt only when the value changes, so the filter text is
 * parsed once per change instead of once per item checked. Resetting sets the value to null, which
 * makes every value match.
 */
using System.Windows.Input;

using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    public class DataGridCommonFilter : NotifyPropertyBase, IDataGridFilter
    {
        #region Fields
        private object filterValue;
        /// <summary>
        /// Starts with a null filter, so every value matches until a filter is set.
        /// </summary>
        private DataGridPerformanceFilter performanceFilter = new DataGridPerformanceFilter(null);
        private RelayCommand resetFilterCommandValue;
        #endregion Fields

        #region Properties
        public object Filter
        {
            get { return filterValue; }
            set
            {
                // The != operator compares object references here. Two separately boxed but equal
                // values, such as true set twice, count as a change and rebuild the matcher.
                if (value != filterValue)
                {
                    filterValue = value;
                    this.performanceFilter = new DataGridPerformanceFilter(this.Filter);

                    NotifyPropertyChanged(nameof(Filter));
                }
            }
        }
        #endregion Properties

        public bool MatchesFilter(object value)
        {
            return performanceFilter.Matches(value);
        }

        #region ICommands
        /// <summary>
        /// Hebt den momentanen Filter auf.
        /// </summary>
        public ICommand ResetFilterCommand
        {
            get
            {
                return resetFilterCommandValue ?? (resetFilterCommandValue = new RelayCommand(
                    param => ResetFilter()));
            }
        }
        #endregion ICommands

        public void ResetFilter()
        {
            Filter = null;
        }

        #region IsFiltered

        /// <summary>
        /// True for any non-null filter value. This property raises no change notification of its
        /// own.
        /// </summary>
        public bool IsFiltered { get { return this.Filter != null; } }
        #endregion IsFiltered
    }
}
