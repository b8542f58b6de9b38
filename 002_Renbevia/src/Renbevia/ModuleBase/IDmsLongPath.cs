namespace Renbevia.ModuleBase
{
    /// <summary>
    /// A folder of the document server, its parts separated by '#'.
    /// </summary>
    public interface IDmsLongPath
    {
        string Value { get; }
    }
}
