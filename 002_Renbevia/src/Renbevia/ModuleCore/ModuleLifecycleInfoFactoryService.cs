using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Renbevia.ModuleCore
{
    /// <summary>
    /// The catalogue of the modules the shell can launch. Each module's category is the one Resources/MenuTree.csv
    /// files it under; modules that are not in the menu have none.
    /// </summary>
    public class ModuleLifecycleInfoFactoryService : IModuleLifecycleInfoFactoryService
    {
        private readonly List<ModuleLifecycleInfo> modules;

        public ModuleLifecycleInfoFactoryService()
        {
            this.modules = new List<ModuleLifecycleInfo>
            {
                new ModuleLifecycleInfo(UniqueStartupId.Banking, "Banking", "Banking") { CategoryIndex = Category(KnownMenuFolderId.Rewe) },
                new ModuleLifecycleInfo(UniqueStartupId.AllocationProcedureStartup, "Zuordnung", "Zuordnungsverfahren") { CategoryIndex = Category(KnownMenuFolderId.Rewe) },
                new ModuleLifecycleInfo(UniqueStartupId.NewMRX, "MRX (neu)", "MRX (neue Version)") { CategoryIndex = Category(KnownMenuFolderId.Steuern), IsVisibleForCustomers = false },
                new ModuleLifecycleInfo(UniqueStartupId.RotphasenViewer, "Rotphasen", "Rotphasen-Anzeige") { CategoryIndex = Category(KnownMenuFolderId.Plan) },
                new ModuleLifecycleInfo(UniqueStartupId.Dms, "Dokumente", "Dokumentenverwaltung") { CategoryIndex = Category(KnownMenuFolderId.Orga), StartupKeyGesture = new KeyGesture(Key.F9) },
                new ModuleLifecycleInfo(UniqueStartupId.ChatCenter, "Chat", "Chat-Center") { CategoryIndex = Category(KnownMenuFolderId.Orga), StartupKeyGesture = new KeyGesture(Key.F8) },
                new ModuleLifecycleInfo(UniqueStartupId.ClientStartupTimingManagementSystem, "Zeiterfassung", "Zeiterfassung")
                {
                    CategoryIndex = Category(KnownMenuFolderId.Orga),
                    IsTabbed = false,
                    RunsInSeparateProcess = true,
                    LifecycleServiceType = typeof(RenbeviaTimerLifecycleService)
                },
                new ModuleLifecycleInfo(UniqueStartupId.EmployeePersonalInformationTask, "Mitarbeiterinfo", "Persönliche Mitarbeiterinformationen") { CategoryIndex = Category(KnownMenuFolderId.Orga) },
                new ModuleLifecycleInfo(UniqueStartupId.MandatorMasterData, "Mandantenstammdaten", "Stammdaten des Mandanten") { CategoryIndex = Category(KnownMenuFolderId.Stamm) },
                new ModuleLifecycleInfo(UniqueStartupId.NewCommonData, "Stammdaten (neu)", "Allgemeine Stammdaten (neue Version)") { CategoryIndex = Category(KnownMenuFolderId.Stamm), IsVisibleForCustomers = false },
                new ModuleLifecycleInfo(UniqueStartupId.CreationFixedMandatorWizard, "Mandant anlegen", "Assistent zum Anlegen eines Mandanten")
                {
                    CategoryIndex = Category(KnownMenuFolderId.Stamm),
                    IsTabbed = false,
                    IsModal = true
                },
                new ModuleLifecycleInfo(UniqueStartupId.CoreStartHybridShell, "Start", "Start der Oberfläche") { CategoryIndex = Category(KnownMenuFolderId.Dienste) },
                new ModuleLifecycleInfo(UniqueStartupId.ClientStarter, "Starter", "Starter-Anwendung")
                {
                    CategoryIndex = Category(KnownMenuFolderId.Dienste),
                    IsTabbed = false,
                    RunsInSeparateProcess = true,
                    LifecycleServiceType = typeof(RenbeviaTnaAppLifecycleService)
                },
                new ModuleLifecycleInfo(UniqueStartupId.Dashboard, "Dashboard", "Dashboard") { CategoryIndex = Category(KnownMenuFolderId.Dienste) },
                new ModuleLifecycleInfo(UniqueStartupId.ModuleLauncher, "Modulstarter", "Modulstarter") { CategoryIndex = Category(KnownMenuFolderId.Dienste) },
                new ModuleLifecycleInfo(UniqueStartupId.VersionInfo, "Versionsinfo", "Versionsinformationen") { CategoryIndex = Category(KnownMenuFolderId.Dienste) },
                new ModuleLifecycleInfo(UniqueStartupId.LizenzUcf, "Lizenzen", "Lizenzübersicht")
                {
                    CategoryIndex = Category(KnownMenuFolderId.Dienste),
                    IsTabbed = false,
                    IsModal = true
                },

                // Not in the menu: they are started with what their caller hands over.
                new ModuleLifecycleInfo(UniqueStartupId.DmsModal, "Dokumente", "Dokumentenverwaltung (Dialog)") { IsTabbed = false, IsModal = true },
                new ModuleLifecycleInfo(UniqueStartupId.DmsViewer, "Dokumentanzeige", "Dokumentanzeige"),
                new ModuleLifecycleInfo(UniqueStartupId.DeveloperModule, "Entwicklermodul", "Entwicklermodul") { IsVisibleForCustomers = false },

                // The modules of the default toolbox, spread over the categories in toolbox order.
                Numbered(UniqueStartupId.Module7E73, KnownMenuFolderId.Rewe),
                Numbered(UniqueStartupId.ModuleC0B3, KnownMenuFolderId.JA),
                Numbered(UniqueStartupId.Module35A9, KnownMenuFolderId.Steuern),
                Numbered(UniqueStartupId.Module6664, KnownMenuFolderId.Plan),
                Numbered(UniqueStartupId.ModuleB058, KnownMenuFolderId.Orga),
                Numbered(UniqueStartupId.Module4B7B, KnownMenuFolderId.PW),
                Numbered(UniqueStartupId.Module1E79, KnownMenuFolderId.Stamm),
                Numbered(UniqueStartupId.Module7266, KnownMenuFolderId.Dienste),
                Numbered(UniqueStartupId.Module6141, KnownMenuFolderId.Rewe),
                Numbered(UniqueStartupId.Module3B01, KnownMenuFolderId.JA),
                Numbered(UniqueStartupId.Module0D61, KnownMenuFolderId.Steuern),
                Numbered(UniqueStartupId.Module4C5C, KnownMenuFolderId.Plan),
                Numbered(UniqueStartupId.ModuleEFA2, KnownMenuFolderId.Orga),
                Numbered(UniqueStartupId.Module8925, KnownMenuFolderId.PW),
                Numbered(UniqueStartupId.Module3F5E, KnownMenuFolderId.Stamm),
                Numbered(UniqueStartupId.ModuleC9BD, KnownMenuFolderId.Dienste),
                Numbered(UniqueStartupId.ModuleA61B, KnownMenuFolderId.Rewe),
                Numbered(UniqueStartupId.ModuleA718, KnownMenuFolderId.JA),
                Numbered(UniqueStartupId.Module8F5E, KnownMenuFolderId.Steuern),
                Numbered(UniqueStartupId.Module5DCB, KnownMenuFolderId.Plan),
                Numbered(UniqueStartupId.ModuleE04C, KnownMenuFolderId.Orga),
                Numbered(UniqueStartupId.Module41DE, KnownMenuFolderId.PW)
            };
        }

        public IModuleLifecycleInfo CreateLifecycleInfoForStartupId(UniqueStartupId uniqueStartupId)
        {
            var module = this.modules.FirstOrDefault(x => x.UniqueStartupId == uniqueStartupId);
            if (module == null)
            {
                throw new KeyNotFoundException("Kein Modul mit der Startkennung " + uniqueStartupId + ".");
            }
            return module.Clone();
        }

        public IEnumerator<IModuleLifecycleInfo> GetEnumerator()
        {
            return this.modules.Select(x => (IModuleLifecycleInfo)x.Clone()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private static uint Category(KnownMenuFolderId categoryFolderId)
        {
            return KnownMenuCategories.GetCategoryIndex(categoryFolderId);
        }

        /// <summary>A module known by its id only; it is named after the id in hex.</summary>
        private static ModuleLifecycleInfo Numbered(UniqueStartupId uniqueStartupId, KnownMenuFolderId categoryFolderId)
        {
            string name = "Modul " + ((int)uniqueStartupId).ToString("X4");
            return new ModuleLifecycleInfo(uniqueStartupId, name, name) { CategoryIndex = Category(categoryFolderId) };
        }
    }
}
