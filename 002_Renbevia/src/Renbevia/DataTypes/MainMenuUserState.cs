using System.Collections.Generic;
using System.Runtime.Serialization;
using Renbevia.DataTypes.DataTypes;

namespace Renbevia.DataTypes
{
    /// <summary>
    /// The stored state of a user's main menu (web service SYS.HYBRIDSHELL.ManagerMenu, GetMenu/PutMenu).
    /// </summary>
    [DataContract(Namespace = DataContractNamespaces.Anwendung)]
    public class MainMenuUserState
    {
        /// <summary>Id of the stored record; null for a new one, "-1" on an archive system.</summary>
        [DataMember]
        public string PersistentID { get; set; }

        [DataMember]
        public bool IsPinned { get; set; }

        [DataMember]
        public ArrayOfObjExpansionTriggerItem ExpansionTriggers { get; set; }
    }

    /// <summary>
    /// Whether the menu opens on a trigger (TriggerKey ONMOUSEOVER or ONCLICK).
    /// </summary>
    [DataContract(Namespace = DataContractNamespaces.Anwendung)]
    public class ExpansionTriggerItem
    {
        [DataMember]
        public string TriggerKey { get; set; }

        [DataMember]
        public bool TriggerActivated { get; set; }
    }

    [CollectionDataContract(Namespace = DataContractNamespaces.Anwendung, ItemName = nameof(ExpansionTriggerItem))]
    public class ArrayOfObjExpansionTriggerItem : List<ExpansionTriggerItem>
    {
    }
}
