using System.Runtime.Serialization;
using Renbevia.DataTypes.DataTypes;

namespace Renbevia.DataTypes
{
    /// <summary>
    /// The session data (SESSIONDATA) every call of the application's web services carries.
    /// </summary>
    [DataContract(Namespace = DataContractNamespaces.Anwendung)]
    public class RenbeviaSession
    {
        /// <summary>The JId of the login at the legacy server.</summary>
        [DataMember]
        public string JID { get; set; }
    }
}
