using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using HybridShell;
using Renbevia.Core;
using Renbevia.ModuleCore;
using Xunit;

namespace Renbevia.Tests.MainWindow
{
    /// <summary>
    /// Menu search and menu restriction of MainMenuViewModel. Its constructor reads the menu tree through WPF, so the
    /// view model is made without it and gets a small tree.
    /// </summary>
    public class MainMenuTests
    {
        private readonly MainMenuViewModel menu = (MainMenuViewModel)FormatterServices.GetUninitializedObject(typeof(MainMenuViewModel));
        private readonly MainMenuCategoryViewModel accounting;
        private readonly MainMenuCategoryViewModel organisation;
        private readonly MainMenuFolderViewModel bankFolder;
        private readonly MainMenuModuleLaunchViewModel banking = Module(UniqueStartupId.Banking, "Banking", "Zahlungsverkehr");
        private readonly MainMenuModuleLaunchViewModel hiddenStatement = Module(UniqueStartupId.Module7E73, "Bankauszug");
        private readonly MainMenuModuleLaunchViewModel allocation = Module(UniqueStartupId.AllocationProcedureStartup, "Zuordnung");
        private readonly MainMenuModuleLaunchViewModel documents = Module(UniqueStartupId.Dms, "Dokumente");

        public MainMenuTests()
        {
            this.hiddenStatement.IsVisible = false;
            this.bankFolder = new MainMenuFolderViewModel { Name = "Bank", IsVisible = true, Children = Items(this.hiddenStatement, this.allocation) };
            this.accounting = new MainMenuCategoryViewModel { Name = "Rewe", CategoryIndex = 0, IsVisible = true, Children = Items(this.banking, this.bankFolder) };
            this.organisation = new MainMenuCategoryViewModel { Name = "Orga", CategoryIndex = 4, IsVisible = true, Children = Items(this.documents) };
            this.menu.MenuItems = new ObservableCollection<MainMenuCategoryViewModel> { this.accounting, this.organisation };
            this.menu.SelectCategory(this.accounting);
        }

        [Fact]
        public void SearchListsTheVisibleModulesWhoseSearchKeyContainsTheTokenAndPreselectsTheFirst()
        {
            this.menu.MenuSearchToken = "BAN";

            var results = this.menu.SelectedCategory.Children.Cast<MenuSearchContainerItem>().ToList();
            Assert.Equal(new[] { this.banking }, results.Select(x => x.WrappedItem));
            Assert.True(results[0].IsSelectedForExecution);
            Assert.Equal(UniqueStartupId.Banking, this.menu.SelectedSearchResultModule);
            Assert.Equal(int.MaxValue, this.menu.SelectedCategory.CategoryIndex);
        }

        [Fact]
        public void OneLetterFindsNothingAndClearingTheSearchRestoresTheCategory()
        {
            this.menu.MenuSearchToken = "Zu";
            this.menu.MenuSearchToken = "Z";

            Assert.Empty(this.menu.SelectedCategory.Children);
            Assert.Equal((UniqueStartupId)0, this.menu.SelectedSearchResultModule);

            this.menu.ClearMenuSearchToken();

            Assert.Same(this.accounting, this.menu.SelectedCategory);
        }

        [Fact]
        public void CategoryChosenDuringASearchEndsTheSearchAndIsShown()
        {
            this.menu.MenuSearchToken = "BAN";

            this.menu.SelectCategory(this.organisation);

            Assert.Null(this.menu.MenuSearchToken);
            Assert.Same(this.organisation, this.menu.SelectedCategory);
        }

        [Fact]
        public void RestrictionHidesTheModulesNotAllowedAndTheFoldersLeftEmpty()
        {
            this.menu.RestrictMenuEntries(new RestrictRenbeviaMenu { AllowedMenuEntries = new List<int> { (int)UniqueStartupId.Banking } });

            Assert.True(this.banking.IsVisible);
            Assert.False(this.allocation.IsVisible);
            Assert.False(this.bankFolder.IsVisible);
            Assert.True(this.accounting.IsVisible);
            Assert.False(this.documents.IsVisible);
            Assert.False(this.organisation.IsVisible);
        }

        private static MainMenuModuleLaunchViewModel Module(UniqueStartupId uniqueStartupId, params string[] searchKeys)
        {
            return new MainMenuModuleLaunchViewModel { Name = searchKeys[0], UniqueStartupId = uniqueStartupId, SearchKeys = searchKeys.ToList(), IsVisible = true };
        }

        private static ObservableCollection<MainMenuItemViewModelBase> Items(params MainMenuItemViewModelBase[] items)
        {
            return new ObservableCollection<MainMenuItemViewModelBase>(items);
        }
    }
}
