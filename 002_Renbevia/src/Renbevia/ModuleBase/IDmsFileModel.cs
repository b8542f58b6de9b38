namespace Renbevia.ModuleBase
{
    /// <summary>
    /// A file on the document server.
    /// </summary>
    public interface IDmsFileModel
    {
        IDmsLongPath LongPath { get; }

        IDmsFileId FileId { get; }

        string NameWithFileType { get; }
    }
}
