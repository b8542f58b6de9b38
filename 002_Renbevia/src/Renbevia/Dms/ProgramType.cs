namespace Renbevia.Dms.Core
{
    /// <summary>
    /// The program area whose documents a DMS context serves.
    /// </summary>
    public enum ProgramType
    {
        Global,
        SBDMS,
        SBERP,
    }
}
