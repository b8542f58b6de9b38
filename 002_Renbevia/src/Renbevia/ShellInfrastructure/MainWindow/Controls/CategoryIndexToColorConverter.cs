using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Renbevia.ShellInfrastructure.Controls
{
    /// <summary>
    /// Converts the index of a main menu category into the category's colour (a brush); an index without a colour
    /// (e.g. ushort.MaxValue, no category) gives a transparent brush.
    /// </summary>
    public class CategoryIndexToColorConverter : IValueConverter
    {
        // One colour per category of the main menu, in the order of the category index.
        private static readonly uint[] CategoryColors =
        {
            0xFF2E7D32, 0xFF1565C0, 0xFFC62828, 0xFFEF6C00, 0xFF6A1B9A, 0xFF00838F, 0xFF4E342E, 0xFF546E7A
        };

        /// <summary>The highest category index that has a colour.</summary>
        public static int MaxCategoryIndex()
        {
            return CategoryColors.Length - 1;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            long index = value == null ? -1 : System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            if (index < 0 || index > MaxCategoryIndex())
            {
                return Brushes.Transparent;
            }

            uint argb = CategoryColors[index];
            var brush = new SolidColorBrush(Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
            brush.Freeze();
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
