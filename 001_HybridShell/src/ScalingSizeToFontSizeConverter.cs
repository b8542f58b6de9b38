using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace HybridShell
{
    /// <summary>
    /// Converter to scale the given value (defined in XAML for this converter. Usually in the range of 10 to 30) by ScalingSize (value of the actual dialog)
    /// </summary>
    public class ScalingSizeToFontSizeConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is string parameterText))
            {
                throw new ArgumentException("Parameter Argument is missing or illegal.");
            }

            int defaultFontSize = int.Parse(parameterText);

            if (value is double scalingSize)
            {
                double fontSize = defaultFontSize + ((scalingSize - 1) * 5);
                FontSizeConverter fontSizeConverter = new System.Windows.FontSizeConverter();
                return fontSizeConverter.ConvertFrom(fontSize.ToString() + "pt");
            }
            else
            {
                FontSizeConverter fontSizeConverter = new System.Windows.FontSizeConverter();
                return fontSizeConverter.ConvertFrom(defaultFontSize.ToString() + "pt");
            }
        }

        /// <summary>
        /// Converts the back  (throw new NotImplementedException())
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
