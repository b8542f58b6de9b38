/*
 * Plain settable data that describes a grid layout. It holds per-column settings keyed by string,
 * a grouped column name, alternating rows, status bar visibility and the filter type. Rows
 * alternate and the status bar shows by default.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class DataGridSettings
    {
        public Dictionary<string, ColumnSettings> Columns { get; set; } = new Dictionary<string, ColumnSettings>();

        public string GroupedColumn { get; set; }

        public bool AreRowsAlternating { get; set; } = true;

        public bool IsStatusBarVisible { get; set; } = true;

        /// <summary>
        /// Without assignment this is the enum's zero value.
        /// </summary>
        public DataGridFilterType FilterType { get; set; }
    }

    public class ColumnSettings
    {
        #region Properties
        public double Width { get; set; }
        /// <summary>
        /// Defaults to the enum's zero value, and Width defaults to 0.
        /// </summary>
        public DataGridLengthUnitType WidthUnitType { get; set; }

        /// <summary>
        /// Columns are visible unless this is set otherwise.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        public ListSortDirection? SortDirection { get; set; }

        public int DisplayIndex { get; set; }

        #endregion Properties
    }
}
