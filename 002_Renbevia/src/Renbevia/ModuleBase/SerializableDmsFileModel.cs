using Newtonsoft.Json;

namespace Renbevia.ModuleBase
{
    /// <summary>
    /// A copy of a file model that can be stored as JSON (e.g. in the user settings).
    /// </summary>
    public class SerializableDmsFileModel : IDmsFileModel
    {
        public SerializableDmsFileModel(IDmsFileModel fileModel)
            : this(fileModel.LongPath?.Value, fileModel.FileId?.Value, fileModel.NameWithFileType)
        {
        }

        [JsonConstructor]
        public SerializableDmsFileModel(string longPathValue, string fileIdValue, string nameWithFileType)
        {
            this.LongPathValue = longPathValue;
            this.FileIdValue = fileIdValue;
            this.NameWithFileType = nameWithFileType;
        }

        public string LongPathValue { get; }

        public string FileIdValue { get; }

        public string NameWithFileType { get; }

        [JsonIgnore]
        public IDmsLongPath LongPath => this.LongPathValue == null ? null : new StoredValue(this.LongPathValue);

        [JsonIgnore]
        public IDmsFileId FileId => this.FileIdValue == null ? null : new StoredValue(this.FileIdValue);

        /// <summary>
        /// A stored path or id; equal to any path or id of the same value.
        /// </summary>
        private sealed class StoredValue : IDmsLongPath, IDmsFileId
        {
            public StoredValue(string value)
            {
                this.Value = value;
            }

            public string Value { get; }

            public override bool Equals(object obj)
            {
                return (obj is IDmsLongPath path && path.Value == this.Value) || (obj is IDmsFileId id && id.Value == this.Value);
            }

            public override int GetHashCode()
            {
                return this.Value.GetHashCode();
            }
        }
    }
}
