using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// The common result of a legacy routine: error code (0 = success), error text, return code
    /// (login and licence codes) and the routine's fields, which are read as dynamic members
    /// (e.g. <c>((dynamic)result).MENUID</c>); a field the result lacks raises a RuntimeBinderException.
    /// </summary>
    public class CacheContainerBase : DynamicObject
    {
        private readonly Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.Ordinal);

        private CacheContainerBase()
        {
        }

        public int? ErrorCode { get; private set; }

        public string ErrorText { get; private set; }

        public long? ReturnCode { get; private set; }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            var found = this.fields.TryGetValue(binder.Name, out var value);
            result = value;
            return found;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return this.fields.Keys;
        }

        /// <summary>
        /// Reads the result text, a JSON object {"ErrorCode":0,"ErrorText":"","ReturnCode":0,"FIELD":"value",…}.
        /// </summary>
        /// <exception cref="CacheLegacyCallException">The text is no common result.</exception>
        internal static CacheContainerBase Parse(string routineName, string result)
        {
            JObject values;
            try
            {
                values = JObject.Parse(result);
            }
            catch (JsonReaderException exception)
            {
                throw new CacheLegacyCallException("Die Antwort auf den Aufruf " + routineName + " ist kein Ergebniscontainer: " + result, exception);
            }

            var container = new CacheContainerBase();
            foreach (var property in values.Properties())
            {
                var text = property.Value is JValue value
                    ? Convert.ToString(value.Value, CultureInfo.InvariantCulture)
                    : property.Value.ToString(Formatting.None);
                switch (property.Name)
                {
                    case nameof(ErrorCode):
                        container.ErrorCode = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var errorCode) ? errorCode : (int?)null;
                        break;
                    case nameof(ErrorText):
                        container.ErrorText = text;
                        break;
                    case nameof(ReturnCode):
                        container.ReturnCode = long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var returnCode) ? returnCode : (long?)null;
                        break;
                    default:
                        container.fields[property.Name] = text;
                        break;
                }
            }

            return container;
        }
    }
}
