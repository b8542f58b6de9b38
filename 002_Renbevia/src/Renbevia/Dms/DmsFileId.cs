using Renbevia.ModuleBase;

namespace Renbevia.Dms.Core
{
    /// <summary>
    /// The id of a file on the document server.
    /// </summary>
    public class DmsFileId : IDmsFileId
    {
        public DmsFileId(string value)
        {
            this.Value = value;
        }

        public string Value { get; }

        public override bool Equals(object obj)
        {
            return obj is IDmsFileId id && id.Value == this.Value;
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
