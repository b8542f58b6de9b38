namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Result of the check of the database server environment at login.
    /// </summary>
    public enum CacheEnvironmentResult
    {
        Passed,
        CacheError,
        EnvironmentFailed,
        Cancelled,
        LaterServerVersion,
        LaterClientVersion,
    }
}
