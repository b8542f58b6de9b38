namespace Renbevia.ModuleCore
{
    /// <summary>
    /// An object that stands for one module, e.g. a menu or toolbox entry.
    /// </summary>
    public interface IContainsUniqueStartupId
    {
        UniqueStartupId UniqueStartupId { get; }
    }
}
