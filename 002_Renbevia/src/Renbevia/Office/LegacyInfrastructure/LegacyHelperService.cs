using Renbevia.Core;
using Renbevia.ShellInfrastructure;

namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// The kinds of keys of the legacy program.
    /// </summary>
    public enum LegacyKeyKind
    {
        Mandator,
    }

    /// <summary>
    /// Helps with the keys of the legacy program.
    /// </summary>
    public interface ILegacyHelperService
    {
        /// <summary>
        /// An id that names the key with its kind ("Mandator#10001"), so that services can tell keys of different kinds
        /// apart.
        /// </summary>
        string CreateUniqueIdForLegacyKey(long key, LegacyKeyKind kind);
    }

    public class LegacyHelperService : ILegacyHelperService
    {
        public const char Separator = '#';

        public string CreateUniqueIdForLegacyKey(long key, LegacyKeyKind kind)
        {
            return kind.ToString() + Separator + key;
        }
    }

    /// <summary>
    /// The mandator chooser for one view model, as the office helper calls it.
    /// </summary>
    public static class MandatorChooserServiceExtensions
    {
        /// <summary>
        /// Gives the view model's module context the mandator of the id (<see cref="ILegacyHelperService.CreateUniqueIdForLegacyKey"/>)
        /// and fills its mandator fields; needs no login and leaves the user's global mandator as it is.
        /// </summary>
        public static void UpdateModuleContext(this IMandatorChooserService mandatorChooserService, object viewModel, string uniqueMandatorId)
        {
            var mandatorNumber = long.Parse(uniqueMandatorId.Substring(uniqueMandatorId.IndexOf(LegacyHelperService.Separator) + 1));
            var moduleContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(viewModel);
            moduleContext.LegacyContext.MandatorNumber = mandatorNumber;
            mandatorChooserService.FillModuleContext(moduleContext);
        }
    }
}
