using System.Windows;
using Renbevia.ModuleCore;

namespace Renbevia.ModuleBase
{
    /// <summary>
    /// Helps views that serve several modules.
    /// </summary>
    public static class StandardModuleHelper
    {
        /// <summary>
        /// Puts the module's names and icon into the view's resources (ModuleShortName, ModuleFullName, ModuleIcon), so
        /// that the view shows the module it runs for.
        /// </summary>
        public static void SetModuleSpecificResources(FrameworkElement view, IModuleLifecycleInfo lifecycleInfo)
        {
            view.Resources["ModuleShortName"] = lifecycleInfo.ModuleShortName;
            view.Resources["ModuleFullName"] = lifecycleInfo.ModuleFullName;
            var icon = view.TryFindResource(lifecycleInfo.ModuleIconKey);
            if (icon != null)
            {
                view.Resources["ModuleIcon"] = icon;
            }
        }
    }
}
