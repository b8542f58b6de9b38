// Stand-in for the document server's DMS service (see DmsStore): the WebDAV setting and the DMS contexts of view models.
using System.Linq;
using Renbevia.Core;
using Renbevia.Dms.Core;
using Renbevia.LegacyInfrastructure;

namespace Renbevia.Module.Dms
{
    public class DmsService : IDmsService
    {
        private bool? isWebDavActive;

        public bool DetermineWebDavIsActive(object callingViewModel, bool refresh)
        {
            if (refresh || this.isWebDavActive == null)
            {
                this.isWebDavActive = DmsStore.IsWebDavActive();
            }

            return this.isWebDavActive.Value;
        }

        public void RegisterPrivateContextToViewModel(object viewModel, ProgramType programType, bool ownLegacyContext = false)
        {
            var moduleService = ClientServiceManager.Current.GetService<IModuleService>();
            var legacyContext = moduleService.GetModuleContext(viewModel).LegacyContext;
            if (ownLegacyContext)
            {
                var copy = new LegacyContext { NotifyOnAccessIfDeveloper = false };
                // The connection stays with the original context: a context given a connection becomes the connected one.
                foreach (var property in typeof(ILegacyContext).GetProperties().Where(property => property.Name != nameof(ILegacyContext.CacheFactory)))
                {
                    property.SetValue(copy, property.GetValue(legacyContext));
                }

                legacyContext = copy;
            }

            moduleService.RegisterViewModel(viewModel, new ModuleContext("Dms." + programType, legacyContext));
        }
    }
}
