using System;
using System.Globalization;
using System.Windows.Data;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// Converts a <see cref="KnownMenuFolderId"/> into the index (uint) of its menu category, or ushort.MaxValue
    /// when the folder is no category.
    /// </summary>
    public class KnownMenuFolderIdToCategoryIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is KnownMenuFolderId folderId)
            {
                return KnownMenuCategories.GetCategoryIndex(folderId);
            }
            return KnownMenuCategories.NoCategory;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
