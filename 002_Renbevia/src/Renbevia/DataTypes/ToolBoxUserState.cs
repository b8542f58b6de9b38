using System.Collections.Generic;
using System.Runtime.Serialization;
using Renbevia.DataTypes.DataTypes;

namespace Renbevia.DataTypes
{
    /// <summary>
    /// The stored state of a user's toolbox (web service SYS.HYBRIDSHELL.ManagerMenu, GetToolbox/PutToolbox).
    /// </summary>
    [DataContract(Namespace = DataContractNamespaces.Anwendung)]
    public class ToolBoxUserState
    {
        /// <summary>Id of the stored record; null for a new one, "-1" on an archive system.</summary>
        [DataMember]
        public string PersistentID { get; set; }

        /// <summary>1 expanded, 0 collapsed.</summary>
        [DataMember]
        public long ToolBoxPosition { get; set; }

        /// <summary>The item size (10, 15, 20 or 25).</summary>
        [DataMember]
        public long IconSize { get; set; }

        /// <summary>0 grouped by category, 1 in free order.</summary>
        [DataMember]
        public long ItemSortMechanism { get; set; }

        [DataMember]
        public ArrayOfObjToolBoxItem Items { get; set; }
    }

    /// <summary>
    /// A module in the toolbox: its UniqueStartupId as hex text and its place.
    /// </summary>
    [DataContract(Namespace = DataContractNamespaces.Anwendung)]
    public class ToolBoxItem
    {
        [DataMember]
        public string UniqueStartupID { get; set; }

        [DataMember]
        public long ListIndex { get; set; }
    }

    [CollectionDataContract(Namespace = DataContractNamespaces.Anwendung, ItemName = nameof(ToolBoxItem))]
    public class ArrayOfObjToolBoxItem : List<ToolBoxItem>
    {
    }
}
