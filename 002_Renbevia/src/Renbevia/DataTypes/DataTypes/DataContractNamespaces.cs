namespace Renbevia.DataTypes.DataTypes
{
    /// <summary>
    /// XML namespaces of the legacy server's SOAP data types.
    /// </summary>
    public static class DataContractNamespaces
    {
        /// <summary>Namespace of the application's web services and their types.</summary>
        public const string Anwendung = "http://service.example/Anwendung";
    }
}
