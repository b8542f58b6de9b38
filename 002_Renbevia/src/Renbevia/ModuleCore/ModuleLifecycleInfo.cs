using System;
using System.Collections.Generic;
using System.Windows.Input;
using Renbevia.Core;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// A module of the catalogue. The catalogue hands out copies (<see cref="Clone"/>), so the run-time members and
    /// the category index belong to the copy.
    /// </summary>
    public class ModuleLifecycleInfo : NotifyPropertyBase, IModuleLifecycleInfo
    {
        private object moduleViewValue;
        private bool isBusyValue;

        public ModuleLifecycleInfo(UniqueStartupId uniqueStartupId, string moduleShortName, string moduleFullName)
        {
            this.UniqueStartupId = uniqueStartupId;
            this.ModuleShortName = moduleShortName;
            this.ModuleFullName = moduleFullName;
            this.ModuleIconKey = uniqueStartupId + "ModuleIcon";
            this.ModuleSearchKeys = new List<string> { moduleShortName, moduleFullName };
            this.IsVisibleForCustomers = true;
            this.IsTabbed = true;
            this.LifecycleServiceType = typeof(StandardModuleLifecycleService);
            this.CategoryIndex = KnownMenuCategories.NoCategory;
        }

        public UniqueStartupId UniqueStartupId { get; }

        public string ModuleShortName { get; }

        public string ModuleFullName { get; }

        public string ModuleIconKey { get; }

        public List<string> ModuleSearchKeys { get; private set; }

        public KeyGesture StartupKeyGesture { get; set; }

        public bool IsVisibleForCustomers { get; set; }

        public bool IsTabbed { get; set; }

        public bool IsModal { get; set; }

        public bool RunsInSeparateProcess { get; set; }

        public Type LifecycleServiceType { get; set; }

        public uint CategoryIndex { get; set; }

        public object ModuleView
        {
            get { return this.moduleViewValue; }
            set { this.SetProperty(ref this.moduleViewValue, value); }
        }

        public bool IsBusy
        {
            get { return this.isBusyValue; }
            set { this.SetProperty(ref this.isBusyValue, value); }
        }

        public string WindowHandleKey { get; set; }

        public int? ProcessId { get; set; }

        /// <summary>
        /// Copies the description of the module; the copy has no view, process or busy state.
        /// </summary>
        public ModuleLifecycleInfo Clone()
        {
            return new ModuleLifecycleInfo(this.UniqueStartupId, this.ModuleShortName, this.ModuleFullName)
            {
                ModuleSearchKeys = new List<string>(this.ModuleSearchKeys),
                StartupKeyGesture = this.StartupKeyGesture,
                IsVisibleForCustomers = this.IsVisibleForCustomers,
                IsTabbed = this.IsTabbed,
                IsModal = this.IsModal,
                RunsInSeparateProcess = this.RunsInSeparateProcess,
                LifecycleServiceType = this.LifecycleServiceType,
                CategoryIndex = this.CategoryIndex,
                WindowHandleKey = this.WindowHandleKey
            };
        }
    }
}
