/*
 * Client service contract for setting an install code, returning a bool.
 */
namespace HybridShell
{
    using Renbevia.Core;

    public interface ISetInstallCodeService : IClientService
    {
        bool SetInstallCode(object viewModel);
    }
}
