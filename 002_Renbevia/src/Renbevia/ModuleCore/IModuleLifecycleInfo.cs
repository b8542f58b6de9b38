using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// Describes a module of the catalogue (<see cref="IModuleLifecycleInfoFactoryService"/>) and, once launched, one
    /// running instance of it.
    /// </summary>
    public interface IModuleLifecycleInfo : IContainsUniqueStartupId
    {
        string ModuleShortName { get; }

        string ModuleFullName { get; }

        /// <summary>Resource key of the module's icon.</summary>
        string ModuleIconKey { get; }

        /// <summary>Texts the menu search matches the search token against.</summary>
        List<string> ModuleSearchKeys { get; }

        /// <summary>Key gesture that launches the module from the main window, or null.</summary>
        KeyGesture StartupKeyGesture { get; }

        bool IsVisibleForCustomers { get; }

        bool IsTabbed { get; }

        bool IsModal { get; }

        bool RunsInSeparateProcess { get; }

        /// <summary>The lifecycle service class that runs the module, e.g. <see cref="StandardModuleLifecycleService"/>.</summary>
        Type LifecycleServiceType { get; }

        /// <summary>Index of the menu category the module belongs to; ushort.MaxValue for none.</summary>
        uint CategoryIndex { get; set; }

        /// <summary>The view of a running instance; null until it is created.</summary>
        object ModuleView { get; set; }

        bool IsBusy { get; set; }

        /// <summary>Name of the registry value in which a module running in its own process keeps its state.</summary>
        string WindowHandleKey { get; set; }

        /// <summary>Process id of an instance running in its own process; null while there is none.</summary>
        int? ProcessId { get; set; }
    }
}
