using Renbevia.ModuleBase;

namespace Renbevia.Dms.Core
{
    /// <summary>
    /// A folder of the document server, its parts separated by '#' ("OM#Textbausteine#Benutzer").
    /// </summary>
    public class DmsLongPath : IDmsLongPath
    {
        public DmsLongPath(string value)
        {
            this.Value = value;
        }

        public string Value { get; }

        public override bool Equals(object obj)
        {
            return obj is IDmsLongPath path && path.Value == this.Value;
        }

        public override int GetHashCode()
        {
            return this.Value?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return this.Value;
        }
    }
}
