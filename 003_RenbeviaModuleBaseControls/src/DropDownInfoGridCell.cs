/*
 * The rest of DropDownInfoGrid: finds the info grid cell that holds an element (an action image).
 */
using System.Windows;
using Xceed.Wpf.DataGrid;

namespace Renbevia.ModuleBase.Controls
{
    public partial class DropDownInfoGrid
    {
        /// <summary>
        /// The cell of the info grid that contains the element, or null.
        /// </summary>
        private static Cell GetDataGridParentCell(DependencyObject element)
        {
            return Renbevia.Core.Helpers.FindVisualAncestor<Cell>(element);
        }
    }
}
