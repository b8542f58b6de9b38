using Renbevia.LegacyInfrastructure;

namespace Renbevia.Core
{
    public class ModuleContext : IModuleContext
    {
        public ModuleContext(string moduleName, ILegacyContext legacyContext)
        {
            this.ModuleName = moduleName;
            this.LegacyContext = legacyContext;
        }

        public ILegacyContext LegacyContext { get; }

        public string ModuleName { get; }
    }
}
