namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// Which of the program's default values <see cref="RenbeviaComLibraryHelpers.SetUnifiedLegacyProperties"/> hands to a legacy COM object.
    /// </summary>
    public enum DefaultParameters
    {
        /// <summary>Connection (JId, host, ports), paths, user and mandator.</summary>
        All,
    }
}
