using System;
using System.Globalization;
using System.Windows.Data;

namespace HybridShell
{
    /// <summary>
    /// Scales the height of a toolbox tile by the toolbox item size: the parameter is the height at
    /// <see cref="ToolBoxItemSize.Normal"/>, the value the ToolBoxItemSize (22 at Normal gives 33, 44
    /// and 55 for the larger sizes). Invalid keeps the height at Normal.
    /// </summary>
    public class ToolBoxItemSizeToTileHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double height = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return value is ToolBoxItemSize itemSize && itemSize > ToolBoxItemSize.Invalid ? height * (int)itemSize / (int)ToolBoxItemSize.Normal : height;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
