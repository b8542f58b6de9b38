using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Renbevia.Core;
using Renbevia.DataTypes;
using Renbevia.LegacyInfrastructure;
using HybridShell.Resources;
using Renbevia.ModuleCore;
using Renbevia.ModuleCore.Resources;
using Renbevia.ShellInfrastructure.Resources;
using Renbevia.Win32;
using System.ServiceModel;
using Renbevia.ShellInfrastructure;
using HybridShell.MenuStateWebService;
using ShellTexts = HybridShell.Resources.ShellTexts;

namespace HybridShell
{
    public class MainMenuViewModel : ViewModelBase
    {

        public bool IsRunOnCustomerSystem
        {
            get => isRunOnCustomerSystemValue;
            set { SetProperty(ref isRunOnCustomerSystemValue, value); }
        }
        /// <summary>
        /// Creates <see cref="MainMenuViewModel"/>.
        /// </summary>
        #region MainMenuViewModel constructors
        public MainMenuViewModel()
        {
            InitializeViewModel();
        }

        public MainMenuViewModel(object generatingViewModel)
            : base(generatingViewModel)
        {
            InitializeViewModel();
        }
        #endregion

        private void InitializeViewModel()
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;
            PropertyChanged += (sender, args) =>
            {
                if (string.Equals(args.PropertyName, "SelectedCategory", StringComparison.InvariantCulture))
                {
                    IsFirstCategorySelected = (SelectedCategory == MenuItems.First());
                }
            };
            IsExpanded = true;

            //If the initial pin or ExpandsOnMouseOver setting are changed, then also MenuStateUseCase.CreateAndActivateDefaultMainMenuState() has to be adapted.
            SetIsPinnedInternal(true);
            SetExpandsOnMouseOverInternal(true);
            if (Renbevia.Core.Helpers.IsSimServ() || Renbevia.Core.Helpers.IsHome() || Renbevia.Core.Helpers.IsDeveloperMachine())
            {
                IsRunOnCustomerSystem = false;
            }
            else
            {
                IsRunOnCustomerSystem = true;
            }
            MenuItems = CreateTreeFromCsv();
            SelectedCategory =MenuItems.First();
        }

        public void SubscribeToEventAggregator()
        {

            changeMainMenuItemIsVisibleSubscriptor = this.GetService<IEventAggregatorService>()
                                    .WhenChanged<ChangeMainMenuItemIsVisible>()
                                    .ObserveOn(SynchronizationContext.Current)
                                    .Subscribe(ChangeMainMenuItemIsVisible);

            restrictMainMenuSubscriptor = this.GetService<IEventAggregatorService>()
                                    .WhenChanged<RestrictRenbeviaMenu>()
                                    .ObserveOn(SynchronizationContext.Current)
                                    .Subscribe(RestrictMenuEntries);
        }
        /// <summary>
        /// Operation to unsubscribe from various events
        /// </summary>
        public void UnsubscribeFromEventAggregator()
        {
            changeMainMenuItemIsVisibleSubscriptor?.Dispose();
            restrictMainMenuSubscriptor?.Dispose();
        }

        /// <summary>
        /// Operation to restrict allowed Menu Entries for Rumba or Webmandant
        /// </summary>
        /// <param name="restrictRenbeviaMenu">Message holding the ids of the allowed menu entries</param>
        public void RestrictMenuEntries(RestrictRenbeviaMenu restrictRenbeviaMenu)
        {
            foreach (var foldedMenu in MenuItems)
            {
                foreach (var menuItem in foldedMenu.Children)
                {
                    HandleItem(menuItem, restrictRenbeviaMenu.AllowedMenuEntries);
                }
                if (foldedMenu.Children.All(x => x.IsVisible == false))
                {
                    foldedMenu.IsVisible = false;
                }
            }
        }
        
        private void HandleItem(MainMenuItemViewModelBase item, List<int> validIds)
        {
            if (!item.IsVisible)
                return;
            if (item is MainMenuFolderViewModel)
            {
                var folder = item as MainMenuFolderViewModel;
                
                foreach (var child in folder.Children)
                {
                    HandleItem(child, validIds);
                }

                if (folder.Children.All(x => x.IsVisible == false))
                {
                    folder.IsVisible = false;
                }
            }
            else
            {
                if (!validIds.Contains((int)item.UniqueStartupId))
                {
                    item.IsVisible = false;
                }
            }

        }

        /// <summary>
        /// Enables HybridShell specific modules for hybrid Systems
        /// </summary>
        /// <param name="mainMenuItemChangeMessage"></param>
        public void ChangeMainMenuItemIsVisible(ChangeMainMenuItemIsVisible mainMenuItemChangeMessage)
        {
            MenuItems.Any((mainMenuCategoryViewModel =>
                mainMenuCategoryViewModel.Children.Any((mainMenuItemViewModelBase =>
                    ChangeVisibilityOfItem(mainMenuItemViewModelBase, mainMenuItemChangeMessage)))));
        }

        /// <summary>
        /// Sets the IsVisible property to the value of the message when the id matches.
        /// </summary>
        /// <param name="item">An item in the current category</param>
        /// <param name="mainMenuItemIsVisibleMessage">The message for setting the isVisible property</param>
        /// <returns>Returns true when the item or one of its children matched the id, else false</returns>
        private bool ChangeVisibilityOfItem(MainMenuItemViewModelBase item, ChangeMainMenuItemIsVisible mainMenuItemIsVisibleMessage)
        {

            if (item is MainMenuFolderViewModel)
            {
                foreach (var child in (item as MainMenuFolderViewModel).Children)
                {
                    if (ChangeVisibilityOfItem(child, mainMenuItemIsVisibleMessage))
                    {
                        return true;
                    }
                }
            }

            if ((int) item.UniqueStartupId == mainMenuItemIsVisibleMessage.Id)
            {
                Renbevia.Core.Helpers.GetDispatcher().InvokeAsync((() => item.IsVisible=mainMenuItemIsVisibleMessage.IsVisible));
                return true;
            }
            
            
            return false;
        }
        /// <summary>
        /// Reads the entries of the embedded file positioned at Resources/MenuTree.csv iteratively, creates all folders for the structure and creates items for folder/modules entries.
        /// 
        /// Each line in the csv file contains the tree path in the first element of the line and optionally the module id of the launched module as a hex number in the second element.
        /// </summary>
        /// <returns>Returns an <see cref="ObservableCollection{MainMenuCategoryViewModel}"/> containing all items and folders/categories read from the file.</returns>
        private ObservableCollection<MainMenuCategoryViewModel> CreateTreeFromCsv()
        {
            ObservableCollection<MainMenuItemViewModelBase> menuItems = new ObservableCollection<MainMenuItemViewModelBase>();
            try
            {
                using (StreamReader reader = new StreamReader(Application.GetResourceStream(new Uri("pack://application:,,,/Renbevia.ModuleCore;component/Resources/MenuTree.csv")).Stream, Encoding.GetEncoding(1252)))
                {
                    while (!reader.EndOfStream)
                    {
                        string line = reader.ReadLine();
                        if (string.IsNullOrWhiteSpace(line) || line.StartsWith("//") || line.StartsWith("\"//") || line.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length == 0)
                        {
                            continue;
                        }
                        var entries = line.Split(';');
                        var menuPath = entries[0].Trim(' ', '\t', '"');
                        UniqueStartupId? uniqueStartupId = null;
                        if (entries.Length > 1)
                        {
                            var moduleIdAsString = entries[1].Trim(' ', '\t', '"');
                            uniqueStartupId = (UniqueStartupId) Int32.Parse(moduleIdAsString, NumberStyles.HexNumber);
                        }
                        AddModuleLaunchMenuItemToTree(menuPath, uniqueStartupId, menuItems);
                    }
                    return new ObservableCollection<MainMenuCategoryViewModel>(menuItems.Cast<MainMenuCategoryViewModel>());
                }
            }
            catch (SystemException actualException)
            {
                throw new SystemException(ExceptionTexts.CouldNotLoadMenuTree +" " + actualException.Message, actualException);
            }
        }

        /// <summary>
        /// Adds a new module launch menu item to the menu folder given by the backslash separated folder ids in menuPath.
        /// </summary>
        /// <param name="menuPath">Backslash separated path of hex folder ids leading to the folder of the item.</param>
        /// <param name="uniqueStartupId">The id of the module to launch.</param>
        /// <param name="menuItems">Collection representing all first level menu items.</param>
        private void AddModuleLaunchMenuItemToTree(string menuPath, UniqueStartupId? uniqueStartupId,
            ObservableCollection<MainMenuItemViewModelBase> menuItems)
        {
            var folder = GetOrCreateMenuFolder(menuPath, menuItems);
            if (uniqueStartupId != null && folder != null)
            {
                MainMenuModuleLaunchViewModel item = CreateModuleLaunchMenuItemFromUniqueStartupId(uniqueStartupId.Value, folder.CategoryIndex);
                if (item != null)
                {
                    folder.Children.Add(item);
                }
            }
        }

        /// <summary>
        /// Gets or creates the menu folder navigating along the nested folders referenced in menuPath.
        /// </summary>
        /// <param name="menuPath">Path to navigate along the menu (e.g. Folder-1\Folder-2\Folder-3)</param>
        /// <param name="menuItems">A collection of available <see cref="MainMenuItemViewModelBase"/></param>
        /// <returns>The found or created <see cref="MainMenuFolderViewModel"/></returns>
        private MainMenuFolderViewModel GetOrCreateMenuFolder(string menuPath, ObservableCollection<MainMenuItemViewModelBase> menuItems)
        {
            return GetOrCreateMenuFolder(menuPath, menuItems, 99999, 0);
        }

        /// <summary>
        /// See <see cref="GetOrCreateMenuFolder(string, ObservableCollection{MainMenuItemViewModelBase})"/>.
        /// </summary>
        private MainMenuFolderViewModel GetOrCreateMenuFolder(string menuPath, ObservableCollection<MainMenuItemViewModelBase> menuItems, int categoryIndex, int nestingLevel)
        {
            var folderIds = menuPath.Split(new [] { '\\' }, 2);

            var folderId = Int32.Parse(folderIds.First(), NumberStyles.HexNumber);

            if (folderId == (int) KnownMenuFolderId._InvalidFolder)
            {
                return null;
            }
            var folder = menuItems.FirstOrDefault(item => item is MainMenuFolderViewModel && ((MainMenuFolderViewModel)item).FolderId == folderId) as MainMenuFolderViewModel;
            if (folder != null)
            {
                if (folderIds.Length > 1)
                {
                    return GetOrCreateMenuFolder(folderIds[1], folder.Children, folder.CategoryIndex, nestingLevel + 1);
                }
                else
                {
                    return folder;
                }
            }
            if (nestingLevel == 0)
            {
                categoryIndex = menuItems.Count;
            }
            var folderToAdd = CreateNewMenuFolderItem(folderId, categoryIndex, nestingLevel + 1);
            menuItems.Add(folderToAdd);
            if (folderIds.Length > 1)
            {
                return GetOrCreateMenuFolder(folderIds[1], folderToAdd.Children, categoryIndex, nestingLevel + 1);
            }
            else
            {
                return folderToAdd;
            }
        }

        /// <summary>
        /// Creates a new menu folder, ie a <see cref="MainMenuFolderViewModel"/> or a <see cref="MainMenuCategoryViewModel"/> based on the given parameters.
        /// </summary>
        /// <param name="folderId">The id of the folder as it can be found in the <see cref="KnownMenuFolderId"/> enum as a number.</param>
        /// <param name="categoryIndex">Menu Index of the category containing the folder</param>
        /// <param name="nestingLevel">Nesting level of this folder in the menu, 1 = folder in category</param>
        /// <returns>The newly created <see cref="MainMenuFolderViewModel"/> or a <see cref="MainMenuCategoryViewModel"/> if nestingLevel is 1.</returns>
        private MainMenuFolderViewModel CreateNewMenuFolderItem(int folderId, int categoryIndex, int nestingLevel)
        {
            MainMenuFolderViewModel folderToAdd = null;
            if (nestingLevel == 1)
            {
                folderToAdd = new MainMenuCategoryViewModel
                {
                    OpenCategoryKeyGesture = GetKeyGestureForCategoryByKnownFolderId((KnownMenuFolderId)folderId).GetDisplayStringForCulture(CultureInfo.InvariantCulture)
                };
            }
            else
            {
                folderToAdd = new MainMenuFolderViewModel();
            }
            folderToAdd.IsVisible = true;
            folderToAdd.Name = GetFolderName(folderId);
            folderToAdd.IconKey = nestingLevel == 1 ? GetCategoryIconKeyByCategory(categoryIndex) : GetFolderIconKeyByCategory(categoryIndex);
            folderToAdd.CategoryIndex = categoryIndex;
            folderToAdd.FolderId = folderId;
            folderToAdd.Children = new ObservableCollection<MainMenuItemViewModelBase>();

            return folderToAdd;
        }

        /// <summary>
        /// Gets the key gesture to navigate to the given folder (if it is a category).
        /// </summary>
        /// <param name="folderId">Folder to navigate to</param>
        /// <returns>The <see cref="KeyGesture"/> to navigate to the given folder. If it is not a category or no key gesture exists, null is returned.</returns>
        private KeyGesture GetKeyGestureForCategoryByKnownFolderId(KnownMenuFolderId folderId)
        {
            var categoryIndex = (uint) (new KnownMenuFolderIdToCategoryIndexConverter().Convert(folderId, null, null, null));
            if (categoryIndex != ushort.MaxValue)
            {
                return new KeyGesture((Key)(((uint)Key.D1) + categoryIndex), ModifierKeys.Alt);
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Resolves the localized name of the given folder id from the <see cref="MenuFolderNames"/> resource objects. The resource key is combined from the constant string "Folder_" with the actual id transformed to a lower case hex representation.
        /// </summary>
        /// <param name="folderId">The id of the folder.</param>
        /// <returns>The resource text stored under "Folder_" plus the eight digit hex representation of the given folderId, e.g. "Folder_80050000".</returns>
        private string GetFolderName(int folderId)
        {
            return MenuFolderNames.ResourceManager.GetString("Folder_"+folderId.ToString("x").PadLeft(8, '0'));
        }
        
        /// <summary>
        /// Creates a <see cref="MainMenuModuleLaunchViewModel"/> from the given <see cref="UniqueStartupId"/> and category index.
        /// </summary>
        /// <param name="uniqueStartupId">The id of the Module to be launched.</param>
        /// <param name="categoryIndex">The id of the category containing this item, for menu coloring.</param>
        /// <returns>A <see cref="MainMenuModuleLaunchViewModel"/> corresponding to the given id.</returns>
        private MainMenuModuleLaunchViewModel CreateModuleLaunchMenuItemFromUniqueStartupId(UniqueStartupId uniqueStartupId, int categoryIndex)
        {
            var moduleLifecycleInfo = ClientServiceManager.Current.GetService<IModuleLifecycleInfoFactoryService>().CreateLifecycleInfoForStartupId(uniqueStartupId);

            moduleLifecycleInfo.CategoryIndex = (uint) categoryIndex;
            var isVisibleForCustomers = true;
            if (!moduleLifecycleInfo.IsVisibleForCustomers)
            {
                if (IsRunOnCustomerSystem && !isBetaModuleEnabled(uniqueStartupId))
                {
                    isVisibleForCustomers = false;
                }
            }

            MainMenuModuleLaunchViewModel item = new MainMenuModuleLaunchViewModel
            {
                Name = moduleLifecycleInfo.ModuleShortName,
                IconKey = moduleLifecycleInfo.ModuleIconKey,
                CategoryIndex = categoryIndex,
                UniqueStartupId = uniqueStartupId,
                ModuleFullName = moduleLifecycleInfo.ModuleFullName,
                SearchKeys = moduleLifecycleInfo.ModuleSearchKeys,
                StartupKeyGesture = KeyGestureToStringConverter.Convert(moduleLifecycleInfo.StartupKeyGesture),
                IsVisible = isVisibleForCustomers
            };
            return item;
        }

        private bool isBetaModuleEnabled(UniqueStartupId uniqueStartupId)
        {
            return ClientServiceManager.Current.GetService<IBetaModuleActivationService>().IsBetaModuleEnabled((long) uniqueStartupId);
        }

        /// <summary>
        /// Identifies the "background color" for a given folder nesting level of 2 or 3 in the menu.
        /// </summary>
        /// <param name="categoryIndex">Index of the category, from which this function returns an appropriate text.</param>
        /// <returns>String representation of the icon (Resource Key) for the given categoryIndex and nesting level of 2 or 3</returns>
        private string GetFolderIconKeyByCategory(int categoryIndex)
        {
            switch (categoryIndex)
            {
                case 0:
                    return "ReweFolderMenuIcon";
                case 1:
                    return "JAFolderMenuIcon";
                case 2:
                    return "SteuernFolderMenuIcon";
                case 3:
                    return "PlanFolderMenuIcon";
                case 4:
                    return "OrgaFolderMenuIcon";
                case 5:
                    return null;
                case 6:
                    return "StammFolderMenuIcon";
                case 7:
                    return "DiensteFolderMenuIcon";
                default:
                    return null;
            }

        }

        /// <summary>
        /// Identifies the title background color for a given category index in the menu.
        /// </summary>
        /// <param name="categoryIndex">Index of the category to set the title track color for.</param>
        /// <returns>String representation of the title track for the given categoryIndex.</returns>
        private string GetCategoryIconKeyByCategory(int categoryIndex)
        {
            switch (categoryIndex)
            {
                case 0:
                    return "ReweCategoryIcon";
                case 1:
                    return "JACategoryIcon";
                case 2:
                    return "SteuernCategoryIcon";
                case 3:
                    return "PlanCategoryIcon";
                case 4:
                    return "OrgaCategoryIcon";
                case 5:
                    return "PWCategoryIcon";
                case 6:
                    return "StammCategoryIcon";
                case 7:
                    return "DiensteCategoryIcon";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Type is <see cref="bool"/>.
        /// </summary>
        #region IsExpanded
        private bool isExpandedValue;
        private PropertyChangedEventArgs isExpandedChangedEventArgs;

        /// <summary>
        /// Represents whether the MainMenu is Expanded / Collapsed. The original default value is true (Expanded).
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpandedValue; }
            set
            {
                isExpandedValue = value;
                if (isExpandedChangedEventArgs == null)
                    isExpandedChangedEventArgs = new PropertyChangedEventArgs(nameof(IsExpanded));
                NotifyPropertyChanged(isExpandedChangedEventArgs);
            }
        }
        #endregion

        /// <summary>
        /// Type is <see cref="bool"/>.
        /// </summary>
        #region IsPinned
        private bool isPinnedValue;
        private PropertyChangedEventArgs isPinnedChangedEventArgs;

        /// <summary>
        /// Whether the main menu stays fixed on the screen, or can be collapsed if the mouse pointer leaves it's area.
        /// </summary>
        public bool IsPinned
        {
            get { return isPinnedValue; }
            set
            {
                SetIsPinnedInternal(value);
                SaveCurrentMenuState();
            }
        }

        private void SetIsPinnedInternal(bool value)
        {
            isPinnedValue = value;
            if (isPinnedChangedEventArgs == null)
                isPinnedChangedEventArgs = new PropertyChangedEventArgs(nameof(IsPinned));
            NotifyPropertyChanged(isPinnedChangedEventArgs);
        }
        #endregion

        /// <summary>
        /// Type is <see cref="MainMenuCategoryViewModel"/>.
        /// </summary>
        #region SelectedCategory
        private MainMenuCategoryViewModel selectedCategoryValue;
        private PropertyChangedEventArgs selectedCategoryChangedEventArgs;

        /// <summary>
        /// Current selection of main menu category in the sidebar.
        /// It stands for which subtree with module entries is currently shown to the user.
        /// </summary>
        public MainMenuCategoryViewModel SelectedCategory
        {
            get { return selectedCategoryValue; }
            protected set
            {
                selectedCategoryValue = value;
                if (selectedCategoryChangedEventArgs == null)
                    selectedCategoryChangedEventArgs = new PropertyChangedEventArgs(nameof(SelectedCategory));
                NotifyPropertyChanged(selectedCategoryChangedEventArgs);
            }
        }
        #endregion

        /// <summary>
        /// Type is <see cref="ObservableCollection{MainMenuCategoryViewModel}"/>.
        /// </summary>
        #region MenuItems
        private ObservableCollection<MainMenuCategoryViewModel> menuItemsValue;
        private PropertyChangedEventArgs menuItemsChangedEventArgs;

        /// <summary>
        /// De-facto "Root View Model" of the whole main menu.
        /// This value holds the complete hierarchy of available menu folders and module launchers.
        /// In each level of this hierarchy, the types of elements are either folders or items.
        /// This value holds all possibles elements, including non-visible ones.
        ///
        /// The currently shown part of the menu can be determined from <see cref="SelectedCategory"/>.
        ///
        /// Explanation of the type, emulating a simple two-level tree model:
        /// Level 1:    MenuItems         : ObservableCollection(MainMenuCategoryViewModel)
        /// Level 2:      Children        :          ObservableCollection(MainMenuItemViewModelBase)
        /// Implementing types:
        ///     MainMenuCategoryViewModel : MainMenuFolderViewModel
        ///  ->  MainMenuFolderViewModel  : MainMenuItemViewModelBase
        ///    MainMenuModuleLaunchViewModel  : MainMenuItemViewModelBase
        /// </summary>
        public ObservableCollection<MainMenuCategoryViewModel> MenuItems
        {
            get { return menuItemsValue; }
            set
            {
                menuItemsValue = value;
                if (menuItemsChangedEventArgs == null)
                    menuItemsChangedEventArgs = new PropertyChangedEventArgs(nameof(MenuItems));
                NotifyPropertyChanged(menuItemsChangedEventArgs);
            }
        }
        #endregion

        /// <summary>
        /// Type is <see cref="string"/>.
        /// </summary>
        #region MenuSearchToken
        private string menuSearchTokenValue;
        private PropertyChangedEventArgs menuSearchTokenChangedEventArgs;
        private MainMenuCategoryViewModel backedUpCategory;

        /// <summary>
        /// String token that should be searched for.
        /// </summary>
        public string MenuSearchToken
        {
            get { return menuSearchTokenValue; }
            set
            {
                if (menuSearchTokenValue == null)
                {
                    // Search token was null (not searching) when the first letter was entered. Create backup and activate search result category of menu.
                    BackupOriginalMenuView();

                    // Reset the selected search result item
                    SelectedSearchResultModule = 0;
                }

                menuSearchTokenValue = value;

                if (value == null)
                {
                    // Not searching anymore
                    RestoreOriginalMenuView();

                    // Reset the selected search result item
                    SelectedSearchResultModule = 0;
                }
                else
                {
                    UpdateMenuSearchResults();
                }
                if (menuSearchTokenChangedEventArgs == null)
                    menuSearchTokenChangedEventArgs = new PropertyChangedEventArgs(nameof(MenuSearchToken));
                
                NotifyPropertyChanged(menuSearchTokenChangedEventArgs);
            }
        }

        private void RestoreOriginalMenuView()
        {
            // Restore menu to original folder:
            SelectedCategory = backedUpCategory;
        }

        private void BackupOriginalMenuView()
        {         
            // Remember the currently shown folder:
            backedUpCategory = SelectedCategory;
        }

        private void UpdateMenuSearchResults()
        {
            // Perform search over all items
            ObservableCollection<MainMenuItemViewModelBase> filteredProgramItems = null;

            if (MenuSearchToken == null || MenuSearchToken.Length < 2)
            {
                // Empty search. Pretend to have found empty result.
                filteredProgramItems = new ObservableCollection<MainMenuItemViewModelBase>();              
            }
            else
            {
                // Not empty search
                filteredProgramItems = new ObservableCollection<MainMenuItemViewModelBase>
                    (GetMatchingMenuItems
                    (MenuItems,
                        item =>
                        {
                            if (item == null || !item.IsVisible)
                            {
                                return false;
                            }                          
                            foreach (var searchKey in item.SearchKeys)
                            {
                                if (searchKey.IndexOf(MenuSearchToken, StringComparison.CurrentCultureIgnoreCase) >= 0)
                                {
                                    return true;
                                }
                            }
                            return false;
                        }));
            }

            if (filteredProgramItems.Count > 0)
            {
                // Select first item in list by default
                ((MenuSearchContainerItem)filteredProgramItems.First()).IsSelectedForExecution = true;
                SelectedSearchResultModule = ((MenuSearchContainerItem)filteredProgramItems.First()).WrappedItem.UniqueStartupId;
            }
            else
            {
                SelectedSearchResultModule = 0;
            }
            MainMenuCategoryViewModel menuFolder = new MainMenuCategoryViewModel
            {
                Children = filteredProgramItems,
                Name = ShellTexts.SearchResultsCategoryTitle,
                CategoryIndex = int.MaxValue
            };
            SelectedCategory = menuFolder;
        }

        private IEnumerable<MainMenuItemViewModelBase> GetMatchingMenuItems(IEnumerable items, Func<MainMenuModuleLaunchViewModel, bool> predicate)
        {
            List<MainMenuItemViewModelBase> matchingList = new List<MainMenuItemViewModelBase>();
            foreach (MainMenuItemViewModelBase currentMenuItem in items)
            {
                if (!(currentMenuItem is MainMenuFolderViewModel))
                {
                    if (predicate(currentMenuItem as MainMenuModuleLaunchViewModel))
                    {
                        matchingList.Add(new MenuSearchContainerItem(currentMenuItem as MainMenuModuleLaunchViewModel));
                    }
                }
                else
                {
                    matchingList.AddRange(GetMatchingMenuItems(((MainMenuFolderViewModel)currentMenuItem).Children, predicate));
                }
            }
            return matchingList;
        }
        #endregion

        //Type is UniqueStartupId.
        #region SelectedSearchResultModule
        private UniqueStartupId selectedSearchResultModuleValue;
        private PropertyChangedEventArgs selectedSearchResultModuleChangedEventArgs;

        public UniqueStartupId SelectedSearchResultModule
        {
            get { return selectedSearchResultModuleValue; }
            set
            {
                selectedSearchResultModuleValue = value;
                if (selectedSearchResultModuleChangedEventArgs == null)
                    selectedSearchResultModuleChangedEventArgs =
                        new PropertyChangedEventArgs(nameof(SelectedSearchResultModule));
                NotifyPropertyChanged(selectedSearchResultModuleChangedEventArgs);
            }
        }
        #endregion

        /// <summary>
        /// Type is <see cref="bool"/>.
        /// </summary>
        #region ExpandsOnMouseOver
        private bool expandsOnMouseOverValue;
        private PropertyChangedEventArgs expandsOnMouseOverChangedEventArgs;

        /// <summary>
        /// Whether the collapsed main menu can be expanded via mouseover or mouse click.
        /// </summary>
        public bool ExpandsOnMouseOver
        {
            get { return expandsOnMouseOverValue; }
            set
            {
                SetExpandsOnMouseOverInternal(value);
                SaveCurrentMenuState();
            }
        }

        private void SetExpandsOnMouseOverInternal(bool value)
        {
            expandsOnMouseOverValue = value;
            if (expandsOnMouseOverChangedEventArgs == null)
                expandsOnMouseOverChangedEventArgs = new PropertyChangedEventArgs(nameof(ExpandsOnMouseOver));
            NotifyPropertyChanged(expandsOnMouseOverChangedEventArgs);
        }
        #endregion

        /// <summary>
        /// Type is <see cref="bool"/>.
        /// </summary>
        #region IsFirstCategorySelected
        private bool isFirstCategorySelectedValue;
        private PropertyChangedEventArgs isFirstCategorySelectedChangedEventArgs;

        /// <summary>
        /// Represents whether the first category in Renbevia main menu (Rewe) is chosen.
        /// </summary>
        public bool IsFirstCategorySelected
        {
            get { return isFirstCategorySelectedValue; }
            set
            {
                isFirstCategorySelectedValue = value;
                if (isFirstCategorySelectedChangedEventArgs == null)
                    isFirstCategorySelectedChangedEventArgs =
                        new PropertyChangedEventArgs(nameof(IsFirstCategorySelected));
                NotifyPropertyChanged(isFirstCategorySelectedChangedEventArgs);
            }
        }
        #endregion

        /// <summary>
        /// Type is <see cref="bool"/>.
        /// </summary>
        #region IsFocused
        private bool isFocusedValue;

        /// <summary>
        /// Represents whether the search text box is focused/selected in MainMenu.
        /// </summary>
        public bool IsFocused
        {
            get { return isFocusedValue; }
            set
            {
                isFocusedValue = value;
                PropertyChangedEventArgs isFocusedChangedEventArgs = new PropertyChangedEventArgs(nameof(IsFocused));
                NotifyPropertyChanged(isFocusedChangedEventArgs);
            }
        }
        #endregion
        
        /// <summary>
        /// Type is <see cref="ICommand"/>.
        /// </summary>
        #region SelectCategoryCommand
        private RelayCommand selectCategoryCommandValue;

        /// <summary>
        /// Represents a selection of a main menu category.
        /// </summary>
        public ICommand SelectCategoryCommand
        {
            get
            {
                return selectCategoryCommandValue ?? (selectCategoryCommandValue = new RelayCommand(param =>
                {
                    SelectCategory((MainMenuCategoryViewModel)param);
                }, param =>
                {
                    return CanSelectCategory(param);
                }));
            }
        }

        public bool CanSelectCategory(object parameter)
        {
            return parameter is MainMenuCategoryViewModel;
        }

        public void SelectCategory(MainMenuCategoryViewModel category)
        {
            MenuSearchToken = null;
            SelectedCategory = category;
        }
        #endregion

        /// <summary>
        /// Type is <see cref="ICommand"/>.
        /// </summary>
        #region CollapseCommand
        private RelayCommand collapseCommandValue;

        /// <summary>
        /// Represents collapsing of the menu.
        /// </summary>
        public ICommand CollapseCommand
        {
            get
            {
                return collapseCommandValue ?? (collapseCommandValue = new RelayCommand(param =>
                {
                    Collapse();
                }, param =>
                {
                    return CanCollapse(param);
                }));
            }
        }

        public bool CanCollapse(object parameter)
        {
            return IsExpanded && !IsPinned;
        }

        public void Collapse()
        {
            IsExpanded = false;
        }
        #endregion

        /// <summary>
        /// Type is <see cref="ICommand"/>.
        /// </summary>
        #region ExpandCommand
        private RelayCommand expandCommandValue;

        /// <summary>
        /// Represents expanding of the menu.
        /// </summary>
        public ICommand ExpandCommand
        {
            get
            {
                return expandCommandValue ?? (expandCommandValue = new RelayCommand(param =>
                {
                    Expand();
                }, param =>
                {
                    return CanExpand(param);
                }));
            }
        }

        public bool CanExpand(object parameter)
        {
            return !IsExpanded;
        }

        public void Expand()
        {
            IsExpanded = true;
        }
        #endregion

        /// <summary>
        /// Type is <see cref="ICommand"/>.
        /// </summary>
        #region ClearSearchTokenCommand
        private RelayCommand clearMenuSearchTokenCommandValue;

        /// <summary>
        /// Represents clearing up the search token in main menu search text box.
        /// </summary>
        public ICommand ClearMenuSearchTokenCommand
        {
            get
            {
                return clearMenuSearchTokenCommandValue ?? (clearMenuSearchTokenCommandValue = new RelayCommand(
                           param =>
                           {
                               ClearMenuSearchToken();
                           }));
            }
        }

        public void ClearMenuSearchToken()
        {
            MenuSearchToken = null;
        }
        #endregion
        #region ActivateExpansionOnMouseOverCommand
        private RelayCommand activateExpansionOnMouseOverCommandValue;

        /// <summary>
        /// Represents expansion of the inactive menu on mouseover.
        /// </summary>
        public ICommand ActivateExpansionOnMouseOverCommand
        {
            get
            {
                return activateExpansionOnMouseOverCommandValue ?? (activateExpansionOnMouseOverCommandValue =
                           new RelayCommand(param =>
                           {
                               ActivateExpansionOnMouseOver();
                           }));
            }
        }

        public void ActivateExpansionOnMouseOver()
        {
            ExpandsOnMouseOver = true;
        }
        #endregion
        #region DeactivateExpansionOnMouseOverCommand
        private RelayCommand DeactivateExpansionOnMouseOverCommandValue;

        /// <summary>
        /// Represents expanding the main menu on mouse click.
        /// </summary>
        public ICommand DeactivateExpansionOnMouseOverCommand
        {
            get
            {
                return DeactivateExpansionOnMouseOverCommandValue ?? (DeactivateExpansionOnMouseOverCommandValue =
                           new RelayCommand(param =>
                           {
                               DeactivateExpansionOnMouseOver();
                           }));
            }
        }

        public void DeactivateExpansionOnMouseOver()
        {
            ExpandsOnMouseOver = false;
        }
        #endregion
        #region ShowFolderPathForModuleCommand
        private RelayCommand showFolderPathForModuleCommandValue;

        /// <summary>
        /// Represents showing folder path for given module in main menu.
        /// </summary>
        public ICommand ShowFolderPathForModuleCommand
        {
            get
            {
                return showFolderPathForModuleCommandValue ?? (showFolderPathForModuleCommandValue =
                           new RelayCommand(param =>
                           {
                               ShowFolderPathForModule((UniqueStartupId)param);
                           }, param =>
                           {
                               return CanShowFolderPathForModule(param);
                           }));
            }
        }

        public bool CanShowFolderPathForModule(object parameter)
        {
            return parameter != null && Enum.IsDefined(typeof(UniqueStartupId), parameter);
        }

        public void ShowFolderPathForModule(UniqueStartupId startupId)
        {
            var menuItem =
                FindLaunchedMainMenuItemAndOpenFolderPath(startupId);
            if (menuItem != null)
            {
                // Change main menu category to the category of the found module:
                if (menuItem.CategoryIndex >= 0 && menuItem.CategoryIndex < MenuItems.Count)
                {
                    var menuCategory = MenuItems[menuItem.CategoryIndex];
                    MenuSearchToken = null;
                    SelectCategory(menuCategory);
                }
                
                menuItem.IsSelected = true;
            }
        }

        private MainMenuModuleLaunchViewModel FindLaunchedMainMenuItemAndOpenFolderPath(UniqueStartupId startupId)
        {
            foreach (var category in MenuItems)
            {
                var item = (MainMenuModuleLaunchViewModel)FindMainMenuItemAndOpenFolderPath(category.Children, (anItem) =>
                {
                    return anItem is MainMenuModuleLaunchViewModel && ((MainMenuModuleLaunchViewModel)anItem).UniqueStartupId == startupId;
                });
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion
        #region SetItemSizeCommand

        private RelayCommand setItemSizeCommandValue;

        /// <summary>
        /// Represents the setting of the size of MainMenu items via the MainMenuHandle. Takes the Argument an possible double Value in string form.
        /// </summary>
        public ICommand SetItemSizeCommand
        {
            get
            {
               return setItemSizeCommandValue ?? (setItemSizeCommandValue = new RelayCommand(SetItemSize,CanSetItemSize));
            }
        }

        public bool CanSetItemSize(object parameter)
        {
            var currentValue =(double) Application.Current.Resources["MainMenuSize"];
            double.TryParse(parameter as string, NumberStyles.Float, CultureInfo.InvariantCulture, out var newValue);
            return newValue != currentValue;
        }

        public void SetItemSize(object parameter)
        {

            double.TryParse(parameter as string, NumberStyles.Float, CultureInfo.InvariantCulture, out var size);
            //Needed because the dynamic resource trigger does not always react on resource changes.
            Application.Current.Resources["MainMenuSize"] = size;
            RegistryAccess.SetWinnerValue(ShellRegistrySettings.MainMenuSizeSetting, size.ToString(CultureInfo.InvariantCulture));
            IsExpanded = !IsExpanded;
            IsExpanded = !IsExpanded;
        }


        #endregion

        #region FocusSearchBoxCommand

        private RelayCommand focusSearchBoxCommandValue;
        public ICommand FocusSearchBoxCommand
        {
            get
            {
                return focusSearchBoxCommandValue ?? (focusSearchBoxCommandValue = new RelayCommand(param => { FocusSearchBox(); }));
            }
        }

        public void FocusSearchBox()
        {
            this.IsFocused = true;
        }

        #endregion
        #region RunModuleAndSelectInMenuCommand

        private RelayCommand runModuleAndSelectInMenuCommandValue;

        public ICommand RunModuleAndSelectInMenuCommand
        {
            get
            {
                return runModuleAndSelectInMenuCommandValue ?? (runModuleAndSelectInMenuCommandValue =
                           new RelayCommand((param => RunModuleAndSelectInMenu((UniqueStartupId) param)), CanRunModuleAndSelectInMenu));
            }
        }

        public bool CanRunModuleAndSelectInMenu(object parameter)
        {
            return parameter != null && Enum.IsDefined(typeof(UniqueStartupId), parameter);
        }

        public void RunModuleAndSelectInMenu(UniqueStartupId startupId)
        {
            ShowFolderPathForModule(startupId);

            // Call BeginInvoke to give the user interface some time to be
            // updated and avoid multiple invocation of initialize when
            // CanSelectItemExecutable changed
            Renbevia.Core.Helpers.GetDispatcher().BeginInvoke(new Action(delegate
            {
                try
                {
                    ShowFolderPathForModule(startupId);
                    ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>().LaunchModule(Application.Current, startupId);
                }
                catch (RecoverableModuleExecutionException exception)
                {
                    // Show the reason for the aborted launch instead of letting the exception restart the program.
                    ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(this, exception.Message);
                }
            }), DispatcherPriority.Input);
        }
        #endregion
        private RelayCommand setIsModuleLaunchedOnStartupStateCommandValue;

        public ICommand SetIsModuleLaunchedOnStartupStateCommand
        {
            get { return setIsModuleLaunchedOnStartupStateCommandValue ?? (setIsModuleLaunchedOnStartupStateCommandValue = new RelayCommand(SetIsModuleLaunchedOnStartupState, CanSetIsModuleLaunchedOnStartupState)); }
        }

        public bool CanSetIsModuleLaunchedOnStartupState(object parameter)
        {
            var item = parameter as MainMenuModuleLaunchViewModel;
            return item != null && item.UniqueStartupId != UniqueStartupId.CoreStartHybridShell;
        }

        public void SetIsModuleLaunchedOnStartupState(object parameter)
        {
            var item = parameter as MainMenuModuleLaunchViewModel;
            if (item != null)
            {
                var moduleWasLaunchedOnStartup =
                    GetService<ILaunchModulesOnStartupService>()
                        .GetStartupState(this, item.UniqueStartupId);
                GetService<ILaunchModulesOnStartupService>()
                    .SetStartupState(this, item.UniqueStartupId, !moduleWasLaunchedOnStartup);
            }
        }

        private MainMenuItemViewModelBase FindMainMenuItemAndOpenFolderPath(IList<MainMenuItemViewModelBase> items, Predicate<MainMenuItemViewModelBase> predicate)
        {
            foreach (var item in items)
            {
                if (predicate(item))
                {
                    return (MainMenuModuleLaunchViewModel)item;
                }

                if (item is MainMenuFolderViewModel)
                {
                    var resultItem = FindMainMenuItemAndOpenFolderPath(((MainMenuFolderViewModel)item).Children, predicate);
                    if (resultItem != null)
                    {
                        ((MainMenuFolderViewModel)item).IsOpen = true;
                        return resultItem;
                    }
                }
            }
            return null;
        }

        private void SaveCurrentMenuState()
        {
            var mainMenuId = GetMainMenuId();
            if (IsIdFromArchiveSystem(mainMenuId))
            {
                return;
            }
            var mainMenuUserState = CreateMainMenuUserStateFromCurrentMainMenu();
            mainMenuUserState.PersistentID = mainMenuId;
            SaveMainMenuStateToDatabase(mainMenuUserState);
        }

        private MainMenuUserState CreateMainMenuUserStateFromCurrentMainMenu()
        {
            
            var isPinned = this.IsPinned;
            var expansionTriggers = CreateMenuExpansionTriggersForMenuUserState();
            return new MainMenuUserState
            {
                PersistentID = null,
                IsPinned = isPinned,
                ExpansionTriggers = expansionTriggers
            };
        }

        private ArrayOfObjExpansionTriggerItem CreateMenuExpansionTriggersForMenuUserState()
        {
            var expansionTriggers = new ArrayOfObjExpansionTriggerItem();
            expansionTriggers.Add(new ExpansionTriggerItem
            {
                TriggerKey = "ONMOUSEOVER",
                TriggerActivated = ExpandsOnMouseOver
            });
            expansionTriggers.Add(new ExpansionTriggerItem
            {
                TriggerKey = "ONCLICK",
                TriggerActivated = !ExpandsOnMouseOver
            });
            return expansionTriggers;
        }

        /// <summary>
        /// Saves the pin state and expansion triggers of the current main menu via the menu web service.
        /// </summary>
        /// <param name="mainMenuUserState">Holds all user specific information for restoring a menu.</param>
        /// <exception cref="ShellException">Is thrown when there is a problem with saving the user main menu state.</exception>
        private void SaveMainMenuStateToDatabase(MainMenuUserState mainMenuUserState)
        {
            IModuleContext moduleContext = SafelyGetModuleContext();
            var databaseManagerClient = ManagerMenuSoapClient.CreatePreparedInstance();
            NetworkHelper.DeactivateDefaultWebProxyIfPossible(databaseManagerClient);
            var session = new RenbeviaSession{JID = moduleContext.LegacyContext.JId};
            Exception exception;
            databaseManagerClient.PutMenuComplex(ref session, mainMenuUserState, out exception);
            databaseManagerClient.Close();
            if (exception != null)
            {
                throw new ShellException(ExceptionTexts.CouldNotSaveMainMenuState + Environment.NewLine + exception.Message, exception);
            }
        }

        public void LoadAndRestoreCurrentMainMenuState()
        {
            var mainMenuId = GetMainMenuId();
            if (mainMenuId != null && !IsIdFromArchiveSystem(mainMenuId))
            {
                LoadAndRestoreMainMenuStateFromDatabase(mainMenuId);
            }
            else
            {
                CreateAndActivateDefaultMainMenuState();
                SaveCurrentMenuState();
            }
        }

        private static bool IsIdFromArchiveSystem(string toolBoxId)
        {
            return string.Equals(toolBoxId, "-1");
        }

        private string GetMainMenuId()
        {

            IModuleContext moduleContext = SafelyGetModuleContext();            
            try
            {
                var initializationData = CacheLegacyAccessHelpers.PerformCacheCommonResultCall(CacheLegacyCalls.GetCacheLoginParameters, moduleContext.LegacyContext.JId);
                string menuID = ((dynamic)initializationData).MENUID;
                return string.IsNullOrWhiteSpace(menuID) ? null : menuID;
              
            }
            catch (CacheLegacyCallException callException)
            {
                throw new ShellException(callException.Message, callException);
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException runtimeException)
            {
                throw new ShellException(runtimeException.Message, runtimeException);
            }
        }

        private void LoadAndRestoreMainMenuStateFromDatabase(string mainMenuId)
         {
            IModuleContext moduleContext = SafelyGetModuleContext();
            var databaseManagerClient = ManagerMenuSoapClient.CreatePreparedInstance();
            NetworkHelper.DeactivateDefaultWebProxyIfPossible(databaseManagerClient);
            var session = new RenbeviaSession { JID = moduleContext.LegacyContext.JId };
            Exception exception;
            var mainMenuUserState = databaseManagerClient.GetMenuComplex(ref session, mainMenuId, out exception);
            databaseManagerClient.Close();
            if (exception != null)
            {
                throw new ShellException(ExceptionTexts.CouldNotLoadMainMenuState + Environment.NewLine + exception.Message, exception);
            }
            if (mainMenuUserState == null)
            {
                throw new ShellException(ExceptionTexts.CouldNotLoadMainMenuState, exception);
            }
            SetMenuStateFromUserState(mainMenuUserState);
        }

        private void SetMenuStateFromUserState(MainMenuUserState mainMenuUserState)
        {
            SetMenuPinnedStateFromUserState(mainMenuUserState);
            SetMenuExpansionTriggerFromUserState(mainMenuUserState);
        }

        private void SetMenuPinnedStateFromUserState(MainMenuUserState mainMenuUserState)
        {
            SetIsPinnedInternal(mainMenuUserState.IsPinned);
            if (!mainMenuUserState.IsPinned)
            {
                Collapse();
            }
        }

        private void SetMenuExpansionTriggerFromUserState(MainMenuUserState mainMenuUserState)
        {
            if (mainMenuUserState.ExpansionTriggers == null)
            {
                SetExpandsOnMouseOverInternal(true);
                return;
            }

            ExpansionTriggerItem onMouseOverExtensionTriggerItem =
                    mainMenuUserState.ExpansionTriggers.Where(triggerItem => triggerItem.TriggerKey == "ONMOUSEOVER" && triggerItem.TriggerActivated).FirstOrDefault();
            ExpansionTriggerItem clickExtensionTriggerItem =
                    mainMenuUserState.ExpansionTriggers.Where(triggerItem => triggerItem.TriggerKey == "ONCLICK" && triggerItem.TriggerActivated).FirstOrDefault();
            if (onMouseOverExtensionTriggerItem != null)
            {
                SetExpandsOnMouseOverInternal(true);
            }
            else if (clickExtensionTriggerItem != null)
            {
                SetExpandsOnMouseOverInternal(false);
            }
            else
            {
                SetExpandsOnMouseOverInternal(true);
            }             
        }

        private void CreateAndActivateDefaultMainMenuState()
        {
            //If the initial pin or ExpandsOnMouseOver setting are changed these values also have to be changed here.
            var mainMenuUserState = new MainMenuUserState
            {
                IsPinned = true,
                ExpansionTriggers = new ArrayOfObjExpansionTriggerItem
                {
                    new ExpansionTriggerItem
                    {
                        TriggerKey = "ONMOUSEOVER",
                        TriggerActivated = true
                    },
                    new ExpansionTriggerItem
                    {
                        TriggerKey = "ONCLICK",
                        TriggerActivated = false
                    }
                }
            };

            SetMenuStateFromUserState(mainMenuUserState);
        }

        /// <summary>
        /// Tries to get the <see cref="IModuleContext"/> for this module. In case the module is launched from an other module, this often fails. 
        /// </summary>
        private IModuleContext SafelyGetModuleContext()
        {
            try
            {
                return ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(this);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log("Fetching of ModuleContext failed. Using fallback method");
                return ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(Application.Current);
            }
        }

        private bool isRunOnCustomerSystemValue;
        private IDisposable changeMainMenuItemIsVisibleSubscriptor;
        private IDisposable restrictMainMenuSubscriptor;

    }
}
