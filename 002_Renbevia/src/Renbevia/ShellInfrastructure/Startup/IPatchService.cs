using System.Collections.Generic;
using System.Threading.Tasks;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Patches of the database server and the hot fixes installed on it.
    /// </summary>
    public interface IPatchService : IClientService
    {
        /// <summary>The hot fixes installed on the database server; empty when they cannot be had.</summary>
        List<HotFix> GetInstalledHotFixes(object callingViewModel);

        /// <summary>The patch level of the database server; empty when it has none.</summary>
        string GetPatchVersionFromDbServer(object callingViewModel);

        /// <summary>Whether the update server offers a newer patch for the database server; null when it cannot be asked.</summary>
        Task<bool?> IsNewPatchAvailableAsync(object callingViewModel);

        /// <summary>Lets the database server install the patch (empty: the newest on the update server).</summary>
        Task ApplyOnlinePatchAndCheckForDllPatchAsync(object callingViewModel, string patchVersion, bool silent);
    }
}
