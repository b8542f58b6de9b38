using System.Collections.Generic;
using Renbevia.ModuleBase;

namespace Renbevia.Dms.Core
{
    /// <summary>
    /// A file on the document server with the properties the server sent for it.
    /// </summary>
    public class DmsFileModel : IDmsFileModel
    {
        private readonly Dictionary<DmsPropertyTypes, DmsProperty> properties = new Dictionary<DmsPropertyTypes, DmsProperty>();

        public DmsFileModel(DmsLongPath longPath, DmsFileId fileId)
        {
            this.LongPath = longPath;
            this.FileId = fileId;
        }

        public IDmsLongPath LongPath { get; }

        public IDmsFileId FileId { get; }

        public string NameWithFileType => this.Get(DmsPropertyTypes.NAME).Value + this.Get(DmsPropertyTypes.ENDING).Value;

        /// <summary>
        /// The property; one with an empty value when the server sent none.
        /// </summary>
        public DmsProperty Get(DmsPropertyTypes type)
        {
            return this.properties.TryGetValue(type, out var property) ? property : new DmsProperty(type, string.Empty);
        }

        public void Set(DmsPropertyTypes type, string value)
        {
            this.properties[type] = new DmsProperty(type, value ?? string.Empty);
        }
    }

    /// <summary>
    /// One property of a <see cref="DmsFileModel"/>.
    /// </summary>
    public class DmsProperty
    {
        public DmsProperty(DmsPropertyTypes type, string value)
        {
            this.Type = type;
            this.Value = value;
        }

        public DmsPropertyTypes Type { get; }

        public string Value { get; }
    }
}
