namespace Renbevia.ModuleBase
{
    /// <summary>
    /// The id of a file on the document server.
    /// </summary>
    public interface IDmsFileId
    {
        string Value { get; }
    }
}
