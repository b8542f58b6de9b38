/*
 * Builds a split button outline from the first bound element: an outer rectangle plus a 17-wide
 * strip along its right edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Renbevia.ModuleBase.Controls
{
    internal class SplitButtonGeometryConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length != 0 && values[0] is FrameworkElement)
            {
                FrameworkElement element = (FrameworkElement)values[0];
                double width = element.ActualWidth;
                double height = element.ActualHeight;
                // The desired size replaces the actual size when it is positive and differs from
                // it. The chosen width is also written to the Width of the fourth bound value.
                if (element.DesiredSize.Width > 0.0 && element.DesiredSize.Width != element.ActualWidth)
                {
                    width = element.DesiredSize.Width;
                    height = element.DesiredSize.Height;
                }
                ((FrameworkElement)values[3]).SetValue(FrameworkElement.WidthProperty, width);
                // For 100 by 30, the strip sits at x 83, y 1 and is 17 by 28. For widths under 17
                // it starts at x 0.
                return new GeometryGroup() { Children = { new RectangleGeometry(new Rect(0, 0, width, height)), new RectangleGeometry(new Rect(Math.Max(0, width - 17), 1, 17, Math.Max(0, height - 2))) } };
            }
            // Without a usable first value, the target keeps its current value.
            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
