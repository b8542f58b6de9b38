using System;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// Tells of a running module instance that was registered or unregistered.
    /// </summary>
    public class ModuleRegistrationEventArgs : EventArgs
    {
        public ModuleRegistrationEventArgs(IModuleLifecycleInfo lifecycleInfo)
        {
            this.LifecycleInfo = lifecycleInfo;
        }

        public IModuleLifecycleInfo LifecycleInfo { get; }
    }
}
