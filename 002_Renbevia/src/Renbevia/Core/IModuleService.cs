namespace Renbevia.Core
{
    /// <summary>
    /// Maps view models to their module context. A view model without its own registration uses
    /// the context of the view model that generated it (<see cref="ViewModelBase"/>).
    /// </summary>
    public interface IModuleService
    {
        IModuleContext GetModuleContext(object viewModel);

        bool TryGetModuleContext(object viewModel, out IModuleContext moduleContext);

        void RegisterViewModel(object viewModel, IModuleContext moduleContext);

        void UnregisterViewModel(object viewModel);
    }
}
