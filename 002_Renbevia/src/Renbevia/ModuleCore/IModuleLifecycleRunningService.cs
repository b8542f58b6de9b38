using System.Collections.Generic;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// Knows the running module instances.
    /// </summary>
    public interface IModuleLifecycleRunningService
    {
        IList<IModuleLifecycleInfo> GetRunningInstances();
    }
}
