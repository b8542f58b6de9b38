/*
 * Maps the filter type to a bool for two-way binding. EachColumn becomes true and any other value
 * becomes false. In the other direction, true becomes EachColumn and false or any non-bool input
 * becomes Common.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Renbevia.ModuleBase.Controls
{
    internal class DataGridFilterTypeToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DataGridFilterType type)
            {
                return type == DataGridFilterType.EachColumn;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool input, such as null, falls back to false and therefore to Common.
            bool boolean = false;
            if (value is bool)
            {
                boolean = (bool)value;
            }

            return boolean ? DataGridFilterType.EachColumn : DataGridFilterType.Common;
        }
        #endregion IValueConverter Members
    }
}
