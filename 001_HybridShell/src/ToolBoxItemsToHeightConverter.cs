using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace HybridShell
{
    /// <summary>
    /// Converts the count of the toolbox items to the required height of the toolbox control.
    /// </summary>
    public class ToolBoxItemsToHeightConverter : ToolBoxItemsToHeightConverterBase, IMultiValueConverter
    {
        /// <summary>
        /// Converts the values/items for the toolbox to its required height.
        /// Can handle complex toolbox structures (1 to n categories and 1 to n module icons per category).
        /// </summary>
        /// <param name="values">The values. (List of ToolBoxItemViewModel, actual width of the toolbox, 
        /// and width threshold value for column calculations)</param>
        /// <param name="targetType">Type of the target. (Is not used.)</param>
        /// <param name="parameter">Additional parameter.(Is not used.)</param>
        /// <param name="culture">The culture.(Is not used.)</param>
        /// <returns>
        /// The needed height of the toolbox.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // MenuWidth of an item (static for all items)
            double itemWidth = (double)new MainMenuWidthConverter().Convert(1.0, null, "77", CultureInfo.InvariantCulture);
            // Configuration of the min, max count of the toolbox items.
            int minToolBoxItemsPerColumn = 3;
            int maxToolBoxItemsPerColumn = 9;
            // Constant static margin for the toolbox.
            double toolBoxWidthOverhead = 30 + 12;
            // Min height for the toolbox is 40 (but then separator between toolbox columns are not displayed, so just defined some margin)
            double MinimumHeight = 40;
            // Margin of a toolbox item in horizontal direction
            double toolBoxItemWidthMargin = 4;

            // Is the list empty, do nothing.
            if (values == null || values.Length < 3 ||
                !(values[0] is IList<ToolBoxItemViewModel>) ||      // List of toolbox items
                !(values[1] is double) ||                           // Actual width of the toolbox, property which triggers recalculation!!!!!
                !(values[2] is double))                             // Width threshold configuration for menu item count per toolbox columns.
            {
                return 100.0;
            }

            IList<ToolBoxItemViewModel> ToolBoxItems = (IList<ToolBoxItemViewModel>)values[0];
            double actualToolBoxWidth = (double)values[1];
            double menuTileWidthFactor = (double)values[2];
            IDictionary<int, int> numberOfItemsPerCategory = GetNumberOfItemsPerDisplayCategory(ToolBoxItems);
            double toolBoxItemsPerColumn = GetRequiredToolBoxItemsPerColumn(numberOfItemsPerCategory, actualToolBoxWidth, minToolBoxItemsPerColumn,
                                                                                maxToolBoxItemsPerColumn, toolBoxWidthOverhead, itemWidth);
            toolBoxItemsPerColumn = Math.Min(maxToolBoxItemsPerColumn, toolBoxItemsPerColumn);

            return MinimumHeight + toolBoxItemsPerColumn * (menuTileWidthFactor + toolBoxItemWidthMargin);
        }

        /// <summary>
        /// Converts back (not implemented!).
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
