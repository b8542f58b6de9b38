/*
 * Static lookup helpers for grid columns. They check whether a column is this namespace's checkbox
 * column, get a column's header text, find the column that contains a visual element, and read a
 * dotted, optionally indexed, property path by reflection.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    internal static class DataGridHelper
    {
        internal static bool IsColumnBoolean(DataGridColumn column)
        {
            // DataGridCheckBoxColumn resolves to this namespace's subclass, so a plain WPF
            // checkbox column returns false.
            return column is DataGridCheckBoxColumn;
        }

        internal static string GetHeaderText(DataGridColumn column)
        {
            // Header text is taken in this order: a string header, then the first TextBlock found
            // inside a Panel header, then the column's SortMemberPath.
            if (column.Header is string colHeader)
            {
                return colHeader;
            }
            if (column.Header is Panel panel)
            {
                TextBlock colHeaderTextBlock = panel.FindVisualChild<TextBlock>();
                if (colHeaderTextBlock != null)
                {
                    return colHeaderTextBlock.Text;
                }
            }

            return column.SortMemberPath;
        }

        internal static DataGridColumn FindColumnForDependencyObject(System.Windows.DependencyObject depObject)
        {
            // A header ancestor is checked before a cell ancestor. An element in neither gives
            // null.
            DataGridColumnHeader header = depObject.FindVisualAncestor<DataGridColumnHeader>();
            if (header == null)
            {
                DataGridCell cell = depObject.FindVisualAncestor<DataGridCell>();
                if (cell != null)
                {
                    return cell.Column;
                }
            }
            else
            {
                return header.Column;
            }
            return null;
        }

        /// <summary>
        /// Example path "Data[2].Name": the segment "Data[2]" reads the array property Data and
        /// takes element 2, then "Name" is read from that element. A plain segment naming a missing
        /// property gives null. Only one index per segment is read.
        /// </summary>
        internal static object GetValueByPropertyName(object source, string propertyName)
        {
            foreach (string propertyToGet in propertyName.Split('.'))
            {
                if (!propertyToGet.Contains("["))
                {
                    source = source.GetType().GetProperty(propertyToGet)?.GetValue(source);
                }
                else
                {
                    int arrIndexStart = propertyToGet.IndexOf("[");
                    int arrIndexEnd = propertyToGet.IndexOf("]");

                    string propWithoutIndex = propertyToGet.Substring(0, arrIndexStart);
                    Array arr = (Array)source.GetType().GetProperty(propWithoutIndex).GetValue(source);

                    int arrIndex = int.Parse(propertyToGet.Substring(arrIndexStart + 1, arrIndexEnd - arrIndexStart - 1));

                    source = arr.GetValue(arrIndex);
                }

                // Stops at the first null so that later segments never call GetType on a null
                // source.
                if (source == null)
                {
                    break;
                }
            }
            return source;
        }
    }
}
