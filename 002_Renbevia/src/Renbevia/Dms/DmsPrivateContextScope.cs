using System;
using Renbevia.Core;

namespace Renbevia.Dms.Core
{
    /// <summary>
    /// Gives a view model its own DMS context, optionally for another mandator, until the scope is disposed; then the
    /// view model uses the context of the view model that generated it again.
    /// </summary>
    public sealed class DmsPrivateContextScope : IDisposable
    {
        private readonly object viewModel;

        private DmsPrivateContextScope(object viewModel)
        {
            this.viewModel = viewModel;
            ClientServiceManager.Current.GetService<IDmsService>().RegisterPrivateContextToViewModel(viewModel, ProgramType.SBDMS, true);
        }

        public static DmsPrivateContextScope Create(object viewModel)
        {
            return new DmsPrivateContextScope(viewModel);
        }

        public static DmsPrivateContextScope Create(object viewModel, long mandatorNumber)
        {
            var scope = new DmsPrivateContextScope(viewModel);
            ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(viewModel).LegacyContext.MandatorNumber = mandatorNumber;
            return scope;
        }

        public void Dispose()
        {
            ClientServiceManager.Current.GetService<IModuleService>().UnregisterViewModel(this.viewModel);
        }
    }
}
