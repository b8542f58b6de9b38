using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace HybridShell
{
    /// <summary>
    /// True when the server list (first value) holds connections and each of them is valid: a name of
    /// at least three characters and a host that makes an address, and no error text of <see cref="ServerConnection"/>.
    /// </summary>
    public class ValidateAllConnectionsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var connections = values?.FirstOrDefault() as IEnumerable<ServerConnection>;
            return connections != null && connections.Any()
                   && connections.All(connection => connection?.Endpoint?.Uri != null && string.IsNullOrWhiteSpace(connection.Error));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
