using Renbevia.LegacyInfrastructure;

namespace Renbevia.Core
{
    /// <summary>
    /// The context a module's view models share.
    /// </summary>
    public interface IModuleContext
    {
        ILegacyContext LegacyContext { get; }

        string ModuleName { get; }
    }
}
