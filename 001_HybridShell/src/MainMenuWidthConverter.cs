using System;
using System.Globalization;
using System.Windows.Data;

namespace HybridShell
{
    /// <summary>
    /// Scales a width of the main menu: the parameter is the width at size 1, the value the menu size (the resource
    /// "MainMenuSize").
    /// </summary>
    public class MainMenuWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double width = double.Parse(System.Convert.ToString(parameter, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture);
            return value is double size ? width * size : width;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
