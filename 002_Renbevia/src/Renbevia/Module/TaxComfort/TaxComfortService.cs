using System.Windows;
using Renbevia.Core;
using Renbevia.Win32;

namespace Renbevia.Module.TaxComfort
{
    public class TaxComfortService : ITaxComfortService
    {
        private const string HostLibrary = "dll.SBWPF_WRAPPER";

        private const string HostClass = "SBWPF_WRAPPER.Stotax";

        private readonly Application application;

        private readonly object sync = new object();

        private dynamic stotax;

        public TaxComfortService(Application application)
        {
            this.application = application;
        }

        /// <exception cref="CouldNotCreateComInstanceException">The COM host of Stotax is not installed.</exception>
        public bool HasLicence(object callingViewModel)
        {
            return (bool)this.GetStotax().HasLicence();
        }

        public void InitializeStotax(object callingViewModel)
        {
            var legacyContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(callingViewModel ?? this.application).LegacyContext;
            this.GetStotax().Initialize(legacyContext.CacheHost, (int)legacyContext.CacheLegacyPort, legacyContext.JId, legacyContext.RenbeviaUserName);
        }

        public string GetStotaxServerVersion(object callingViewModel)
        {
            return (string)this.GetStotax().GetServerVersion();
        }

        public void Terminate(bool force)
        {
            dynamic host;
            lock (this.sync)
            {
                host = this.stotax;
                this.stotax = null;
            }

            host?.Terminate(force);
        }

        private dynamic GetStotax()
        {
            lock (this.sync)
            {
                return this.stotax ?? (this.stotax = ClassLoaderHelper.CreateInstance(HostLibrary, HostClass));
            }
        }
    }
}
