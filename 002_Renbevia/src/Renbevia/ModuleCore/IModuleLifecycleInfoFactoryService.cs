using System.Collections.Generic;
using Renbevia.Core;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// The catalogue of the modules the shell can launch; enumerating it yields one description per module.
    /// </summary>
    public interface IModuleLifecycleInfoFactoryService : IClientService, IEnumerable<IModuleLifecycleInfo>
    {
        /// <summary>
        /// Creates a new lifecycle info for the module.
        /// </summary>
        /// <exception cref="KeyNotFoundException">The catalogue holds no module with this id.</exception>
        IModuleLifecycleInfo CreateLifecycleInfoForStartupId(UniqueStartupId uniqueStartupId);
    }
}
