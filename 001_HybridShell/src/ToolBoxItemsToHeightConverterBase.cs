using System;
using System.Collections.Generic;

namespace HybridShell
{
    /// <summary>
    /// Base class for classes that convert ToolBoxItems to required dimensions for a the toolbox.
    /// </summary>
    public abstract class ToolBoxItemsToHeightConverterBase
    {
        /// <summary>
        /// Computes a lists which maps the display index of a display category to the number of items in this display category.
        /// </summary>
        /// <param name="toolBoxItems">The toolbox items</param>
        /// <returns>A dictionary which maps display category indexes to the number of items in them.</returns>
        protected IDictionary<int, int> GetNumberOfItemsPerDisplayCategory(IList<ToolBoxItemViewModel> toolBoxItems)
        {
            IDictionary<int, int> result = new Dictionary<int, int>();

            foreach (ToolBoxItemViewModel item in toolBoxItems)
            {
                if (result.ContainsKey(item.CategoryDisplayIndex))
                {
                    result[item.CategoryDisplayIndex]++;
                }
                else
                {
                    result.Add(item.CategoryDisplayIndex, 1);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the required ToolBox items per column, so the toolbox gets constraint in width area (between min ToolBoxItemsPerColumn 
        /// and max ToolBoxItemsPerColumn)
        /// </summary>
        /// <param name="numberOfItemsPerCategory">The display categories and the number of actual items per display category</param>
        /// <param name="actualToolBoxWidth">The actual toolbox width.</param>
        /// <param name="minToolBoxItemsPerColumn">The minimum toolbox items per column.</param>
        /// <param name="maxToolBoxItemsPerColumn">The maximum toolbox items per column.</param>
        /// <param name="toolBoxWidthOverhead">The toolbox width overhead (fixed values that define the width borders and space of the toolbox if
        /// no item exist etc.). </param>
        /// <param name="itemWidth">Width of an item.</param>
        /// <returns>The required toolbox items per column.</returns>
        protected double GetRequiredToolBoxItemsPerColumn(IDictionary<int, int> numberOfItemsPerCategory, double actualToolBoxWidth, int minToolBoxItemsPerColumn,
                                                            int maxToolBoxItemsPerColumn, double toolBoxWidthOverhead, double itemWidth)
        {
            double toolBoxItemWidthMargin = 4;  // Margin of a toolbox item in horizontal direction

            int column = (int)Math.Max(Math.Floor((actualToolBoxWidth - toolBoxWidthOverhead) / (itemWidth + toolBoxItemWidthMargin)), 0);
            int newColumn = column + 1;

            double toolBoxItemsPerColumn;

            for (toolBoxItemsPerColumn = minToolBoxItemsPerColumn - 1;
                 newColumn > column && toolBoxItemsPerColumn < maxToolBoxItemsPerColumn;
                 toolBoxItemsPerColumn++, newColumn = GetRequiredColumnsForGivenItemsPerColumn(numberOfItemsPerCategory, toolBoxItemsPerColumn)) ;

            return toolBoxItemsPerColumn;
        }

        /// <summary>
        /// Gets the required columns for a given item count per column.
        /// </summary>
        /// <param name="numberOfItemsPerDisplayCategory">The display categories and their item count per category (map).</param>
        /// <param name="toolBoxItemsPerColumn">The toolbox items per column.</param>
        /// <returns>The required columns of the toolbox.</returns>
        protected static int GetRequiredColumnsForGivenItemsPerColumn(IDictionary<int, int> numberOfItemsPerDisplayCategory, double toolBoxItemsPerColumn)
        {
            int column = 0;

            foreach (int displayCategoryIndex in numberOfItemsPerDisplayCategory.Keys)
            {
                column += (int)Math.Ceiling((double)numberOfItemsPerDisplayCategory[displayCategoryIndex] / toolBoxItemsPerColumn);
            }

            return column;
        }
    }
}
