using System.Windows;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// The time recording module, which runs in its own process. The shell must not close while its timer runs.
    /// </summary>
    public class RenbeviaTimerLifecycleService
    {
        private const string CheckIfTimerTickingRoutine = "SYS.START.RenbeviaStart.CheckIfTimerTicking";

        /// <summary>
        /// Asks the legacy server, over the connection of the global module context, whether the logged-in user's
        /// timer runs (first piece of the answer not 0).
        /// </summary>
        public static bool IsTicking(IModuleLifecycleInfo module)
        {
            var jId = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(Application.Current).LegacyContext.JId;
            return CacheLegacyAccessHelpers.GetNumericPiece(CacheLegacyAccessHelpers.PerformCacheCall(CheckIfTimerTickingRoutine, jId), '\u0016', 0) != 0;
        }
    }
}
