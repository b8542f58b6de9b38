using System.Collections.Generic;
using System.Threading.Tasks;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Client and server updates, GUI hot fixes, the repair of the client and the check of the
    /// database server environment at login.
    /// </summary>
    public interface IUpdateService : IClientService
    {
        /// <summary>
        /// Installs a newer client when the server offers one; false when the login must not go on.
        /// </summary>
        /// <exception cref="UpdateFailedException">An installer was started ("Shutdown") or the update failed.</exception>
        Task<bool> HandleClientUpdate(object callingViewModel);

        /// <exception cref="UpdateFailedException">The server update was started ("Shutdown").</exception>
        void HandleServerUpdate(object callingViewModel);

        void HandleAvailableGuiHotFixes(object callingViewModel, List<HotFix> hotFixes);

        bool IsClientVersionCheckingEnabled();

        void RepairClient(object callingViewModel);

        Task<CacheEnvironmentResult> CheckCacheEnvironmentAsync(object viewModel, string jId);
    }
}
