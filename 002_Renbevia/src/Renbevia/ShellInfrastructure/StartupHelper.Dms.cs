using Renbevia.Core;
using Renbevia.Dms;
using Renbevia.Dms.Core;
using Renbevia.ModuleBase;
using Renbevia.Module.Dms;

namespace Renbevia.ShellInfrastructure
{
    public static partial class StartupHelper
    {
        /// <summary>
        /// Registers the services of the document server (the stand-in module Renbevia.Module.Dms serves them over its
        /// store).
        /// </summary>
        static partial void RegisterDocumentServices()
        {
            var services = ClientServiceManager.Current;
            if (!services.HasService<IDmsService>()) services.AddService<IDmsService>(new DmsService());
            if (!services.HasService<IDmsFileService>()) services.AddService<IDmsFileService>(new DmsFileService());
            if (!services.HasService<IWebDavLoggingService>()) services.AddService<IWebDavLoggingService>(new WebDavLoggingService());
        }
    }
}
