/*
 * Loads, edits and stores a user's toolbox of module shortcuts as a bindable view model: an
 * observable item list plus expansion state, icon size and sort mode.
 * LoadAndRestoreCurrentToolBoxState has to run first. It reads the toolbox id from the legacy
 * login parameters. It then either fetches the stored state from the menu web service or builds a
 * default list, taken from a legacy menu call or a fixed fallback. Every command that changes
 * items, expansion, size or sorting ends in SaveCurrentToolBoxState. That method turns the current
 * state back into a ToolBoxUserState and sends it to the same service, but only while the login id
 * still equals the one read at load.
 */
using HybridShell.MenuStateWebService;
using HybridShell.Resources;
using Microsoft.Win32;
using Renbevia.LegacyInfrastructure;
using Renbevia.ModuleCore;
using Renbevia.DataTypes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Renbevia.Core;
using System.Linq;
using System.Windows.Input;
using Renbevia.ShellInfrastructure.Resources;
using Renbevia.Win32;
using Renbevia.ShellInfrastructure;
using System.Windows;
using Renbevia.ShellInfrastructure.Controls;
using CacheObjectSubstitute;
using System.ComponentModel;
using Renbevia.ModuleBase;

namespace HybridShell
{
    /// <summary>
    /// Each property setter raises change notification through NotifyPropertyBase with event args
    /// that are created once and reused. The ItemSorting setter also reorders Items, so assigning
    /// it does more than notify.
    /// </summary>
    public class ToolBoxViewModel : NotifyPropertyBase
    {
        #region Fields
        /// <summary>
        /// Holds the id captured by LoadAndRestoreCurrentToolBoxState. SaveCurrentToolBoxState
        /// compares it with a freshly read id and refuses to save when they differ. It stays null
        /// until a load has run, and while it is null that comparison is skipped.
        /// </summary>
        string ToolBoxId;
        bool isExpandedValue;
        /// <summary>
        /// These args objects are allocated on the first assignment of their property and reused
        /// for every later notification, so a setter allocates nothing after its first call.
        /// </summary>
        PropertyChangedEventArgs isExpandedChangedEventArgs;
        ObservableCollection<ToolBoxItemViewModel> itemsValue;
        PropertyChangedEventArgs itemsChangedEventArgs;
        ToolBoxItemSize itemSizeValue;
        PropertyChangedEventArgs itemSizeChangedEventArgs;
        ToolBoxItemSorting itemSortingValue;
        PropertyChangedEventArgs itemSortingChangedEventArgs;
        #endregion

        #region Private Helpers
        /// <summary>
        /// Reads the id again on every save instead of trusting ToolBoxId, so a changed login is
        /// noticed. An id of "-1" returns silently. A differing id shows a blocking warning and
        /// saves nothing. Otherwise the state is built, stamped with the fresh id and sent.
        /// Failures from reading the id or from the service reach the calling command as
        /// ShellException.
        /// </summary>
        private void SaveCurrentToolBoxState()
        {
            string toolBoxId = GetToolBoxId();
            if (IsIdFromArchiveSystem(toolBoxId))
            {
                return;
            }
            // Example: the load ran with id "A12" and the login now yields "B7". The warning is
            // shown and nothing is written, so the state loaded for one id is not stored under the
            // other. If both ids are null, the save goes ahead with a null PersistentID.
            if (ToolBoxId != null && ToolBoxId != toolBoxId)
            {
                ClientServiceManager.Current.GetService<IMessageService>()
                            .ShowBlockingErrorMessage(this,
                                "Die ToolBox kann nicht gespeichert werden, da die Mitarbeiteranmeldung zwischenzeitlich verändert wurde.",
                                ErrorSeverity.Warning);
                return;
            }
            ToolBoxUserState toolBoxUserState = CreateToolBoxUserStateFromCurrentToolBox();
            toolBoxUserState.PersistentID = toolBoxId;
            SaveToolBoxStateToDatabase(toolBoxUserState);
        }

        /// <summary>
        /// Plain string comparison against the literal "-1". Null never matches, and GetToolBoxId
        /// already turns blank ids into null.
        /// </summary>
        private static bool IsIdFromArchiveSystem(string toolBoxId)
        {
            return String.Equals(toolBoxId, "-1"); //$NON-NLS-0$
        }

        /// <summary>
        /// Only each item's startup id and ListIndex are stored; name, icon, category and shortcut
        /// are rebuilt from lifecycle info on load. The id is written as lowercase hex of the
        /// enum's int value, e.g. 255 becomes "ff". GetUniqueStartupIdFromHexString reads it back
        /// because hex parsing ignores case. Expansion is stored as 1 or 0, and size and sorting as
        /// their enum ints.
        /// </summary>
        private ToolBoxUserState CreateToolBoxUserStateFromCurrentToolBox()
        {
            ArrayOfObjToolBoxItem items = new ArrayOfObjToolBoxItem();
            if (Items != null)
            {
                // Items are copied in their current collection order and keep their current
                // ListIndex. After any mutating command that index equals the item's position,
                // because UpdateAllListIndices runs first.
                Items.ToList().ForEach(item => items.Add(new ToolBoxItem()
                                                            {
                                                                UniqueStartupID = ((int)item.UniqueStartupId).ToString("x"),
                                                                ListIndex = item.ListIndex
                                                            }));
            }
            // PersistentID is left null here. SaveCurrentToolBoxState sets it right after this
            // returns, so any other caller must set it too.
            return new ToolBoxUserState()
                       {
                           PersistentID = null, // will be filled by calling method
                           ToolBoxPosition = IsExpanded ? 1L : 0L,
                           IconSize = (int)ItemSize,
                           ItemSortMechanism = (int)ItemSorting,
                           Items = items
                       };
        }

        /// <summary>
        /// Creates a new service client for each save. The service reports failure through the out
        /// parameter instead of throwing. The client is closed before that result is checked, and a
        /// reported error is rethrown as ShellException with the service message appended on a new
        /// line.
        /// </summary>
        private void SaveToolBoxStateToDatabase(ToolBoxUserState toolBoxUserState)
        {
            var managerMenuWebService = ManagerMenuSoapClient.CreatePreparedInstance();
            NetworkHelper.DeactivateDefaultWebProxyIfPossible(managerMenuWebService);

            Exception exception;
            // The session passed to the service carries only the JId. It is passed by ref, so the
            // service may hand back a changed session, but that session is not used here.
            var renbeviaSession = new RenbeviaSession
            {
                JID = GetJId()
            };
            managerMenuWebService.PutToolboxComplex(ref renbeviaSession, toolBoxUserState, out exception);
            managerMenuWebService.Close();
            if (exception != null)
            {
                throw new ShellException(ExceptionTexts.CouldNotSaveToolBoxState + Environment.NewLine + exception.Message, exception);
            }
        }

        /// <summary>
        /// Entry point that must run before the commands do anything: until then Items is null, and
        /// every command body checks for null and does nothing. There are three paths. The registry
        /// reset flag or an id of "-1" builds the default and saves it; for "-1" the save then
        /// returns early. A present id loads from the service. No id builds the default and saves
        /// it with a null PersistentID.
        /// </summary>
        public void LoadAndRestoreCurrentToolBoxState()
        {
            string toolBoxId = GetToolBoxId();
            // Stored before branching, so later saves compare against the id seen at load, on the
            // default paths as well.
            ToolBoxId = toolBoxId;
            bool hasToolBoxId = toolBoxId != null;
            // The reset flag is checked before the id, so the flag alone discards a stored toolbox
            // and overwrites it with the default on the following save.
            if (IsAutoResetToDefaultToolBoxActive() || IsIdFromArchiveSystem(toolBoxId))
            {
                CreateAndActivateDefaultToolBoxState();
                SaveCurrentToolBoxState();
            }
            else if (hasToolBoxId)
            {
                LoadAndRestoreToolBoxStateFromDatabase(toolBoxId);
            }
            else // if storing a toolbox id fails
            {
                CreateAndActivateDefaultToolBoxState();
                SaveCurrentToolBoxState();
            }
        }

        /// <summary>
        /// Reads TOOLBOXID from the dynamic result of the legacy login-parameter call. Null, empty
        /// or whitespace values collapse to null, so callers test just one case. A missing member,
        /// or a value that cannot convert to string, raises RuntimeBinderException at runtime. That
        /// exception and a legacy-call failure are both wrapped in ShellException, keeping the
        /// original as the inner exception.
        /// </summary>
        private string GetToolBoxId()
        {
            try
            {
                dynamic cacheLoginParameters = CacheLegacyAccessHelpers.PerformCacheCommonResultCall(CacheLegacyCalls.GetCacheLoginParameters, GetJId());
                string toolBoxId = cacheLoginParameters.TOOLBOXID;
                if (String.IsNullOrWhiteSpace(toolBoxId))
                {
                    return null;
                }
                return toolBoxId;
            }
            catch (CacheLegacyCallException exception)
            {
                throw new ShellException(exception.Message, exception);
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException exception)
            {
                throw new ShellException(exception.Message, exception);
            }
        }

        /// <summary>
        /// Asks the module service for the context bound to this view model. Any exception falls
        /// back to the context registered for Application.Current. The fallback is not wrapped, so
        /// its own failure reaches the caller.
        /// </summary>
        private string GetJId()
        {
            try
            {
                return ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(this).LegacyContext.JId;
            }
            catch (Exception)
            {
                return ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(Application.Current).LegacyContext.JId;
            }
        }

        /// <summary>
        /// Only a value that trims to exactly "1" turns the reset on: " 1 " counts, while "true",
        /// "01" or "2" do not. A registry access failure is treated as not set, so startup goes on
        /// with the stored state.
        /// </summary>
        private bool IsAutoResetToDefaultToolBoxActive()
        {
            try
            {
                string resetMarker = RegistryAccess.GetWinnerValue(ShellRegistrySettings.ResetToolBoxUponStartupSetting);
                if (!String.IsNullOrWhiteSpace(resetMarker) && resetMarker.Trim().Equals("1")) //$NON-NLS-0$
                {
                    return true;
                }
                return false;
            }
            catch (RegistryAccessFailedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Items is replaced with an empty collection before the service call. If the call fails,
        /// the toolbox is left empty rather than keeping earlier items. Both failure cases throw
        /// ShellException: a reported service error includes its message, and a null state gives
        /// only the generic text.
        /// </summary>
        private void LoadAndRestoreToolBoxStateFromDatabase(string toolBoxId)
        {
            Items = new ObservableCollection<ToolBoxItemViewModel>();
            var managerMenuWebService = ManagerMenuSoapClient.CreatePreparedInstance();
            NetworkHelper.DeactivateDefaultWebProxyIfPossible(managerMenuWebService);

            Exception exception;
            var simSession = new RenbeviaSession
                                 {
                                     JID = GetJId()
                                 };
            // The id passed here is the one read moments earlier in
            // LoadAndRestoreCurrentToolBoxState, so load and later saves refer to the same stored
            // record.
            ToolBoxUserState toolBoxUserState = managerMenuWebService.GetToolboxComplex(ref simSession, toolBoxId,
                                                                                        out exception);
            managerMenuWebService.Close();
            if (exception != null)
            {
                throw new ShellException(ExceptionTexts.CouldNotLoadToolBoxState + Environment.NewLine + exception.Message, exception);
            }
            if (toolBoxUserState == null)
            {
                throw new ShellException(ExceptionTexts.CouldNotLoadToolBoxState, exception);
            }

            // Sorting is set before items are filled because each new item takes the current
            // ItemSorting when it is created. At this point the setter regroups an empty list,
            // which only swaps in another empty collection. No regrouping follows the fill, so
            // loaded items keep their stored order.
            SetToolBoxItemSortingFromUserState(toolBoxUserState);
            FillToolBoxItemsFromUserState(toolBoxUserState);

            // Expansion and size are applied last; their setters only notify and never touch
            // Items.
            SetToolBoxPositionFromUserState(toolBoxUserState);
            SetToolBoxItemSizeFromUserState(toolBoxUserState);
        }

        /// <summary>
        /// Stored ListIndex values are ignored here. Entries that produce an item get consecutive
        /// indices in stored order, and rejected entries leave no gap. Example: stored X, Y, Z with
        /// Y unknown gives X=0 and Z=1. Both callers create Items before calling this.
        /// </summary>
        private void FillToolBoxItemsFromUserState(ToolBoxUserState toolBoxUserState)
        {
            if (toolBoxUserState.Items != null)
            {
                int listIndex = 0;
                // ToList copies the service array so List.ForEach can be used. The listIndex
                // counter is captured by the lambda and advances only for accepted items.
                toolBoxUserState.Items.ToList().ForEach(item =>
                                                              {
                                                                  ToolBoxItemViewModel toolBoxItemViewModel = CreateToolBoxItemViewModel(item);
                                                                  if (toolBoxItemViewModel != null)
                                                                  {
                                                                      toolBoxItemViewModel.ListIndex = listIndex;
                                                                      Items.Add(toolBoxItemViewModel);
                                                                      listIndex++;
                                                                  }
                                                              });
            }
        }

        /// <summary>
        /// Parses the stored string as hexadecimal. Anything that does not parse, such as non-hex
        /// text or a value past the int range, becomes Undefined, and the caller then drops it. Any
        /// int that does parse is cast straight to the enum, and the lifecycle factory lookup
        /// decides whether it names a module.
        /// </summary>
        private UniqueStartupId GetUniqueStartupIdFromHexString(string uniqueStartupIdHexCode)
        {
            if (int.TryParse(uniqueStartupIdHexCode, System.Globalization.NumberStyles.HexNumber, null, out int uniqueStartupIdInteger))
            {
                return (UniqueStartupId)uniqueStartupIdInteger;
            }
            return UniqueStartupId.Undefined;
        }

        private ToolBoxItemViewModel CreateToolBoxItemViewModel(ToolBoxItem item)
        {
            // The stored ListIndex is passed on, but FillToolBoxItemsFromUserState overwrites it
            // with the position counter right after.
            UniqueStartupId uniqueStartupId = GetUniqueStartupIdFromHexString(item.UniqueStartupID);
            return CreateToolBoxItemViewModel(uniqueStartupId, (int)item.ListIndex);
        }

        /// <summary>
        /// Undefined ids and ids the factory rejects with KeyNotFoundException or ArgumentException
        /// give null. One bad stored entry is therefore skipped instead of failing the whole load.
        /// Other exceptions from the factory propagate to the load.
        /// </summary>
        private ToolBoxItemViewModel CreateToolBoxItemViewModel(UniqueStartupId startupId, int listIndex)
        {
            IModuleLifecycleInfoFactoryService moduleInfoFactory = ClientServiceManager.Current.GetService<IModuleLifecycleInfoFactoryService>();
            if (startupId != UniqueStartupId.Undefined)
            {
                try
                {
                    var lifecycleInfo = moduleInfoFactory.CreateLifecycleInfoForStartupId(startupId);
                    return CreateToolBoxItemViewModel(lifecycleInfo, listIndex);
                }
                catch (KeyNotFoundException)
                {
                    return null;
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Drops modules that are hidden from customers, or whose CategoryIndex is above the
        /// maximum the color converter supports, and logs each removal. Drops nothing if any of the
        /// Helpers checks or the beta activation for that module id lets it through. Accepted items
        /// are built from the lifecycle info's name, icon key, category and key gesture, with the
        /// current ItemSorting.
        /// </summary>
        private ToolBoxItemViewModel CreateToolBoxItemViewModel(IModuleLifecycleInfo lifecycleInfo, int listIndex)
        {
            if (lifecycleInfo == null)
            {
                return null;
            }
            if (!lifecycleInfo.IsVisibleForCustomers || (long)lifecycleInfo.CategoryIndex > CategoryIndexToColorConverter.MaxCategoryIndex())
            {
                // Any one of the four checks being true keeps the item. Because && short-circuits,
                // the beta activation service is queried only when the three Helpers checks are
                // all false.
                if (!Helpers.IsSimServ() && !Helpers.IsHome() && !Helpers.IsDeveloperMachine(1)
                    && !ClientServiceManager.Current.GetService<IBetaModuleActivationService>().IsBetaModuleEnabled((int)lifecycleInfo.UniqueStartupId))
                {
                    // remove invisible for normal users module from restored toolbox
                    ClientServiceManager.Current.GetService<ILoggingService>().Log(String.Format("{0} ({1}) aus Toolbox entfernt.", lifecycleInfo.ModuleFullName, lifecycleInfo.UniqueStartupId), //$NON-NLS-0$
                                                                                   ErrorSeverity.Information);
                    return null;
                }
            }
            // The icon key is taken fresh from lifecycle info and is never stored, so icon changes
            // show up on the next load.
            string iconKey = lifecycleInfo.ModuleIconKey;
            return new ToolBoxItemViewModel(lifecycleInfo.UniqueStartupId, lifecycleInfo.ModuleFullName, iconKey, listIndex, (int)lifecycleInfo.CategoryIndex, ItemSorting, lifecycleInfo.StartupKeyGesture);
        }

        private void SetToolBoxPositionFromUserState(ToolBoxUserState toolBoxUserState)
        {
            // Only a stored 1 expands the toolbox; 0, 2 or any other value leaves it collapsed,
            // matching the 1L/0L written on save.
            IsExpanded = toolBoxUserState.ToolBoxPosition == 1L;

        }

        private void SetToolBoxItemSizeFromUserState(ToolBoxUserState toolBoxUserState)
        {
            // The stored int is cast back directly, mirroring the (int) cast on save, so the
            // number saved comes back as the same enum value.
            ItemSize = (ToolBoxItemSize)toolBoxUserState.IconSize;
        }

        private void SetToolBoxItemSortingFromUserState(ToolBoxUserState toolBoxUserState)
        {
            ItemSorting = (ToolBoxItemSorting)toolBoxUserState.ItemSortMechanism;
        }

        /// <summary>
        /// Resets the flags and builds a ToolBoxUserState in memory. It then feeds that state
        /// through the same FillToolBoxItemsFromUserState path as a loaded state, so default
        /// entries face the same visibility filter. ItemSorting is set while the previous Items, if
        /// any, still exist, so those are regrouped before being discarded on the next line.
        /// </summary>
        private void CreateAndActivateDefaultToolBoxState()
        {
            IsExpanded = false;
            ItemSize = ToolBoxItemSize.Normal;
            ItemSorting = ToolBoxItemSorting.GroupedByCategory;
            Items = new ObservableCollection<ToolBoxItemViewModel>();

            // When IsErcOne reports success for the legacy menu result, its payload without error
            // info is split by GetPieces on '#'. Substring(2) drops the first two characters of
            // each piece, and the rest is used as the hex id. Otherwise the fixed list below is
            // used.
            string renbeviaMenu = CacheLegacyAccessHelpers.PerformCacheCall("SYS.START.RenbeviaStart.GetRenbeviaMenu", GetJId()); //$NON-NLS-0$
            ToolBoxUserState toolBoxUserState = new ToolBoxUserState();
            if (CacheLegacyAccessHelpers.IsErcOne(renbeviaMenu))
            {
                toolBoxUserState.Items = new ArrayOfObjToolBoxItem();
                foreach (string piece in CacheLegacyAccessHelpers.GetPieces(CacheLegacyAccessHelpers.GetResultWithoutErrorInfo(renbeviaMenu), '#', 0))
                {
                    // ListIndex is 0 for every entry because FillToolBoxItemsFromUserState
                    // renumbers by position, so the order of the pieces becomes the toolbox order.
                    toolBoxUserState.Items.Add(new ToolBoxItem()
                                                   {
                                                       UniqueStartupID = piece.Substring(2),
                                                       ListIndex = 0L
                                                   });
                }
            }
            else
            {
                // Fallback list: each decimal constant is formatted with "X" as uppercase hex, a
                // form GetUniqueStartupIdFromHexString parses back to the same int. The order
                // written here is the order shown. Entries the lifecycle factory or the visibility
                // filter rejects are left out.
                toolBoxUserState.Items = new ArrayOfObjToolBoxItem
                                          {
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 32371.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 49331.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 13737.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 26212.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 45144.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 19323.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 7801.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 29286.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 24897.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 15105.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 3425.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 19548.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 61346.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 35109.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 16222.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 51645.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 42523.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 42776.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 36702.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 24011.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 57420.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  },
                                              new ToolBoxItem
                                                  {
                                                      UniqueStartupID = 16862.ToString("X"), //$NON-NLS-0$
                                                      ListIndex = 0L
                                                  }
                                          };
            }

            // Runs for both branches. Items was freshly created above, so only the default entries
            // end up in it.
            FillToolBoxItemsFromUserState(toolBoxUserState);
        }
        #endregion

        #region Commands
        ICommand removeItemCommandValue;
        ICommand addItemCommandValue;
        ICommand addItemBeforeCommandValue;
        ICommand addItemAfterCommandValue;
        ICommand moveItemBeforeCommandValue;
        ICommand moveItemAfterCommandValue;
        ICommand moveItemToEndCommandValue;
        ICommand toggleExpansionCommandValue;
        ICommand setItemSizeCommandValue;
        ICommand setItemSortingCommandValue;
        #endregion

        #region Properties
        /// <summary>
        /// The public setter notifies on every assignment, even when the value is unchanged, and
        /// never saves. ToggleExpansion is the path that also persists the change.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return isExpandedValue;
            }
            set
            {
                isExpandedValue = value;
                if (isExpandedChangedEventArgs == null)
                {
                    isExpandedChangedEventArgs = new PropertyChangedEventArgs("IsExpanded");
                }
                this.NotifyPropertyChanged(isExpandedChangedEventArgs);
            }
        }

        /// <summary>
        /// Replaced wholesale by load, default creation and reordering. Bindings follow through the
        /// Items notification, but code holding a reference to an earlier collection will not see
        /// later changes.
        /// </summary>
        public ObservableCollection<ToolBoxItemViewModel> Items
        {
            get
            {
                return itemsValue;
            }
            private set
            {
                itemsValue = value;
                if (itemsChangedEventArgs == null)
                {
                    itemsChangedEventArgs = new PropertyChangedEventArgs("Items");
                }
                this.NotifyPropertyChanged(itemsChangedEventArgs);
            }
        }

        /// <summary>
        /// The private setter means outside code changes the size only through SetItemSize, which
        /// also saves it.
        /// </summary>
        public ToolBoxItemSize ItemSize
        {
            get
            {
                return itemSizeValue;
            }
            private set
            {
                itemSizeValue = value;
                if (itemSizeChangedEventArgs == null)
                {
                    itemSizeChangedEventArgs = new PropertyChangedEventArgs("ItemSize");
                }
                this.NotifyPropertyChanged(itemSizeChangedEventArgs);
            }
        }

        /// <summary>
        /// Assigning this notifies first and then reorders Items through
        /// UpdateItemsWithNewItemSorting, but it does not save. SetItemSorting adds the save.
        /// </summary>
        public ToolBoxItemSorting ItemSorting
        {
            get
            {
                return itemSortingValue;
            }
            set
            {
                itemSortingValue = value;
                if (itemSortingChangedEventArgs == null)
                {
                    itemSortingChangedEventArgs = new PropertyChangedEventArgs("ItemSorting");
                }
                this.NotifyPropertyChanged(itemSortingChangedEventArgs);
                UpdateItemsWithNewItemSorting();
            }
        }

        /// <summary>
        /// Runs three steps in order: renumber ListIndex by category grouping, push the new sorting
        /// into each item, then rebuild Items sorted by ListIndex. The grouping renumber runs for
        /// every sorting mode, so after any sorting change the list order follows
        /// CategoryDisplayIndex.
        /// </summary>
        private void UpdateItemsWithNewItemSorting()
        {
            if (Items != null)
            {
                SetListIndicesAccordingToOrderWhenGrouped();
                foreach (ToolBoxItemViewModel item in Items)
                {
                    item.ItemSorting = ItemSorting;
                }
                UpdateListOrderToListIndexOrder();
            }
        }

        /// <summary>
        /// Sorts a copy and swaps in a new collection, raising one Items change instead of many
        /// item moves. List.Sort is not stable, so items with equal ListIndex have no guaranteed
        /// relative order.
        /// </summary>
        private void UpdateListOrderToListIndexOrder()
        {
            if (Items != null)
            {
                var itemsToSort = Items.ToList();
                itemsToSort.Sort((item1, item2) => item1.ListIndex.CompareTo(item2.ListIndex));
                ObservableCollection<ToolBoxItemViewModel> itemsSorted = new ObservableCollection<ToolBoxItemViewModel>(itemsToSort);
                Items = itemsSorted;
            }
        }

        /// <summary>
        /// Walks categories 0 to max and, within each, the items in their current order, handing
        /// out increasing indices. Example: display indices [2,0,2,1] give ListIndex [2,0,3,1].
        /// Items with a negative display index are never matched and keep their old ListIndex. The
        /// cost is categories times items.
        /// </summary>
        private void SetListIndicesAccordingToOrderWhenGrouped()
        {
            int firstIndex = 0;
            int maxIndex = GetMaxCategoryDisplayIndexFromItems();
            for (int categoryIndex = 0; categoryIndex < maxIndex + 1; categoryIndex++)
            {
                foreach (ToolBoxItemViewModel item in Items)
                {
                    if (item.CategoryDisplayIndex == categoryIndex)
                    {
                        item.ListIndex = firstIndex;
                        firstIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Starts at 0, so an empty list, or one with only negative indices, returns 0 and the
        /// grouping loop still runs once.
        /// </summary>
        private int GetMaxCategoryDisplayIndexFromItems()
        {
            int maxIndex = 0;
            if (Items != null)
            {
                foreach (ToolBoxItemViewModel item in Items)
                {
                    maxIndex = Math.Max(maxIndex, item.CategoryDisplayIndex);
                }
            }
            return maxIndex;
        }

        /// <summary>
        /// Each command is created on first access and cached. RelayCommand uses the Can method to
        /// enable the command and the action to execute it with the same parameter. The action
        /// casts the parameter directly to ToolBoxItemViewModel.
        /// </summary>
        public ICommand RemoveItemCommand
        {
            get
            {
                if (removeItemCommandValue == null)
                {
                    removeItemCommandValue = new RelayCommand((object param) => { RemoveItem((ToolBoxItemViewModel) param); },
                                                              (object param) => { return CanRemoveItem(param); });
                }
                return removeItemCommandValue;
            }
        }

        /// <summary>
        /// Uses Contains, which matches by Equals. The add and move checks below match by
        /// UniqueStartupId instead.
        /// </summary>
        public bool CanRemoveItem(object parameter)
        {
            var item = parameter as ToolBoxItemViewModel;
            if (item != null && Items != null)
            {
                if (Items.Contains(item)) // item to remove exists in collection
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// After removal, indices are renumbered from 0 with no gaps so the stored order stays
        /// contiguous, and the result is saved. An item not in the list still causes a renumber and
        /// a save.
        /// </summary>
        public void RemoveItem(ToolBoxItemViewModel item)
        {
            if (Items != null)
            {
                Items.Remove(item);
                UpdateAllListIndices();
                SaveCurrentToolBoxState();
            }
        }

        public ICommand AddItemCommand
        {
            get
            {
                if (addItemCommandValue == null)
                {
                    addItemCommandValue = new RelayCommand((object param) => { AddItem((ToolBoxItemViewModel)param); },
                                                              (object param) => { return CanAddItem(param); });
                }
                return addItemCommandValue;
            }
        }

        /// <summary>
        /// Duplicates are detected by UniqueStartupId, so a different view model instance for a
        /// module already present is refused.
        /// </summary>
        public bool CanAddItem(object parameter)
        {
            var item = parameter as ToolBoxItemViewModel;
            if (item != null && Items != null)
            {
                if (Items.Any(existingItem => existingItem.UniqueStartupId == item.UniqueStartupId) == false) // item to add does not already exists in collection
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets ListIndex to Count before adding, which is the item's zero-based position once
        /// appended. Example: with 3 items the new one gets 3, so no renumber is needed. Duplicate
        /// checks live only in CanAddItem.
        /// </summary>
        public void AddItem(ToolBoxItemViewModel item)
        {
            if (Items != null)
            {
                item.ListIndex = Items.Count;
                Items.Add(item);
                SaveCurrentToolBoxState();
            }
        }

        /// <summary>
        /// Two-parameter relay: the first parameter is the new item and the second is the item it
        /// is placed before.
        /// </summary>
        public ICommand AddItemBeforeCommand
        {
            get
            {
                if (addItemBeforeCommandValue == null)
                {
                    addItemBeforeCommandValue = new RelayCommand((object param1, object param2) => { AddItemBefore((ToolBoxItemViewModel)param1, (ToolBoxItemViewModel)param2); },
                                                              (object param1, object param2) => { return CanAddItemBefore(param1, param2); });
                }
                return addItemBeforeCommandValue;
            }
        }

        /// <summary>
        /// The anchor is matched here by UniqueStartupId, but AddItemBefore finds it with IndexOf.
        /// That method therefore acts only when the anchor passed in is the object held in Items.
        /// </summary>
        public bool CanAddItemBefore(object parameter1, object parameter2)
        {
            var newItem = parameter1 as ToolBoxItemViewModel;
            var existingItem = parameter2 as ToolBoxItemViewModel;
            if (newItem != null && existingItem != null && Items != null)
            {
                if (Items.Any(tempExistingItem => tempExistingItem.UniqueStartupId == newItem.UniqueStartupId) == false) // item to add does not already exists in collection
                {
                    if (Items.Any(tempExistingItem => tempExistingItem.UniqueStartupId == existingItem.UniqueStartupId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Inserting at the anchor's index pushes the anchor one place to the right. Example:
        /// [A,B,C] with N before B inserts at 1, giving [A,N,B,C]. The ListIndex set before the
        /// insert is temporary; UpdateAllListIndices then sets 0 to 3.
        /// </summary>
        public void AddItemBefore(ToolBoxItemViewModel newItem, ToolBoxItemViewModel existingItem)
        {
            if (Items != null && newItem != null && existingItem != null)
            {
                int existingIndex = Items.IndexOf(existingItem);
                if (existingIndex >= 0)
                {
                    int insertIndex = existingIndex;
                    newItem.ListIndex = insertIndex - 1;
                    Items.Insert(insertIndex, newItem);
                    UpdateAllListIndices();
                    SaveCurrentToolBoxState();
                }
            }
        }

        public ICommand AddItemAfterCommand
        {
            get
            {
                if (addItemAfterCommandValue == null)
                {
                    addItemAfterCommandValue = new RelayCommand((object param1, object param2) => { AddItemAfter((ToolBoxItemViewModel)param1, (ToolBoxItemViewModel)param2); },
                                                              (object param1, object param2) => { return CanAddItemAfter(param1, param2); });
                }
                return addItemAfterCommandValue;
            }
        }

        public bool CanAddItemAfter(object parameter1, object parameter2)
        {
            var newItem = parameter1 as ToolBoxItemViewModel;
            var existingItem = parameter2 as ToolBoxItemViewModel;
            if (newItem != null && existingItem != null && Items != null)
            {
                if (Items.Any(tempExistingItem => tempExistingItem.UniqueStartupId == newItem.UniqueStartupId) == false) // item to add does not already exists in collection
                {
                    if (Items.Any(tempExistingItem => tempExistingItem.UniqueStartupId == existingItem.UniqueStartupId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Inserts at the anchor's index plus one. For the last anchor that equals Count, which
        /// Insert accepts as an append. Example: [A,B,C] with N after C inserts at 3, giving
        /// [A,B,C,N], and the renumber then sets 0 to 3.
        /// </summary>
        public void AddItemAfter(ToolBoxItemViewModel newItem, ToolBoxItemViewModel existingItem)
        {
            if (Items != null && newItem != null && existingItem != null)
            {
                int existingIndex = Items.IndexOf(existingItem);
                if (existingIndex >= 0)
                {
                    int insertIndex = existingIndex + 1;
                    newItem.ListIndex = insertIndex - 1;
                    Items.Insert(insertIndex, newItem);
                    UpdateAllListIndices();
                    SaveCurrentToolBoxState();
                }
            }
        }

        public ICommand MoveItemBeforeCommand
        {
            get
            {
                if (moveItemBeforeCommandValue == null)
                {
                    moveItemBeforeCommandValue = new RelayCommand((object param1, object param2) => { MoveItemBefore((ToolBoxItemViewModel)param1, (ToolBoxItemViewModel)param2); },
                                                              (object param1, object param2) => { return CanMoveItemBefore(param1, param2); });
                }
                return moveItemBeforeCommandValue;
            }
        }

        /// <summary>
        /// Both items must be present by UniqueStartupId. Passing the same item twice is allowed
        /// here, but MoveItemBefore then does nothing.
        /// </summary>
        public bool CanMoveItemBefore(object parameter1, object parameter2)
        {
            var movedItem = parameter1 as ToolBoxItemViewModel;
            var newPositionItem = parameter2 as ToolBoxItemViewModel;
            if (movedItem != null && newPositionItem != null && Items != null)
            {
                if (Items.Any(tempExistingItem => tempExistingItem.UniqueStartupId == movedItem.UniqueStartupId)) // item to move must already exists in collection
                {
                    if (Items.Any(tempExistingItem => tempExistingItem.UniqueStartupId == newPositionItem.UniqueStartupId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Example: [A,B,C,D], move D before B. The clone D' replaces D, giving [A,B,C,D']. B is at
        /// 1, so inserting D gives [A,D,B,C,D']. Removing D' gives [A,D,B,C], and the renumber sets
        /// 0 to 3. The moved item is the same object throughout, so bindings to it stay valid.
        /// </summary>
        public void MoveItemBefore(ToolBoxItemViewModel itemToMove, ToolBoxItemViewModel newPositionItem)
        {
            if (Items != null && itemToMove != null && newPositionItem != null)
            {
                if (Items.IndexOf(newPositionItem) >= 0 && Items.IndexOf(itemToMove) >= 0)
                {
                    if (itemToMove != newPositionItem) // no need to do anything if they are the same
                    {
                        // unter Verwendung ciniger Helferstrukturen wird Remove und Insert simuliert (entfernen des Items an der ersten Stelle)
                        // grund daf?r ist, dass das Item erst dann aus Sicht der Farbgebung an die zweite Position rutscht, wenn das zweite Item entfernt wird
                        // und anschließend neu vor dem bisherigen ersten Item eingefügt wird. Ein einfaches Entfernen und Neueinfügen an anderer Stelle 
                        // hätte nicht zu dem gewünschten Effekt geführt.
                        ToolBoxItemViewModel itemToMoveAfterClone = new ToolBoxItemViewModel(itemToMove.UniqueStartupId,
                                                                    itemToMove.ModuleFullName,
                                                                    itemToMove.IconKey,
                                                                    itemToMove.ListIndex, //since the listIndex will anyway be reset, set it to the same one as actual (instead of -1)
                                                                    itemToMove.CategoryIndex,
                                                                    ItemSorting,
                                                                    itemToMove.KeyboardShortcut
                                                                   );

                        // ersetze, das sich bewegende Element an der ersten Stelle nun mit der Kopie
                        int indexOfMovedItem = Items.IndexOf(itemToMove);
                        Items[indexOfMovedItem] = itemToMoveAfterClone;

                        // füge das zu bewegende Element wieder ein, als hätte es schon immer hinter dem Element an der ersten Stelle gelegen (vor dem Kopie-Element)
                        int triggerPositionNextIndex = Items.IndexOf(newPositionItem);
                        // The ListIndex set here is temporary; UpdateAllListIndices overwrites it
                        // before the save.
                        itemToMove.ListIndex = triggerPositionNextIndex - 1;
                        Items.Insert(triggerPositionNextIndex, itemToMove);

                        // entferne die Kopie vom Kopfplatz
                        Items.Remove(itemToMoveAfterClone);

                        // korrigiere alle Listenindizes damit sich die grafische Darstellung nicht über die alte Sortierung von allein updated
                        UpdateAllListIndices();
                        SaveCurrentToolBoxState();
                    }
                }
            }
        }

        public ICommand MoveItemAfterCommand
        {
            get
            {
                if (moveItemAfterCommandValue == null)
                {
                    moveItemAfterCommandValue = new RelayCommand((object param1, object param2) => { MoveItemAfter((ToolBoxItemViewModel)param1, (ToolBoxItemViewModel)param2); },
                                                              (object param1, object param2) => { return CanMoveItemAfter(param1, param2); });
                }
                return moveItemAfterCommandValue;
            }
        }

        public bool CanMoveItemAfter(object parameter1, object parameter2)
        {
            var movedItem = parameter1 as ToolBoxItemViewModel;
            var newPositionItem = parameter2 as ToolBoxItemViewModel;
            if (movedItem != null && newPositionItem != null && Items != null)
            {
                if (Items.Any(tempExistingItem => tempExistingItem.UniqueStartupId == movedItem.UniqueStartupId)) // item to move must already exists in collection
                {
                    if (Items.Any(tempExistingItem => tempExistingItem.UniqueStartupId == newPositionItem.UniqueStartupId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Example: [A,B,C,D], move A after C. The clone A' replaces A, giving [A',B,C,D]. C's
        /// index plus one is 3, so inserting A gives [A',B,C,A,D]. Removing A' gives [B,C,A,D], and
        /// the renumber sets 0 to 3. The anchor's index is read again after the clone swap; the
        /// list length has not changed, so it is still valid.
        /// </summary>
        public void MoveItemAfter(ToolBoxItemViewModel itemToMove, ToolBoxItemViewModel newPositionItem)
        {
            if (Items != null && itemToMove != null && newPositionItem != null)
            {
                int indexOfItemToMove = Items.IndexOf(itemToMove);
                int indexOfNewPosition = Items.IndexOf(newPositionItem);
                if (indexOfItemToMove >= 0 && indexOfNewPosition >= 0)
                {
                    if (itemToMove != newPositionItem) // no need to do anything if they are the same
                    {
                        // unter Verwendung ciniger Helferstrukturen wird Remove und Insert simuliert (entfernen des Items an der ersten Stelle)
                        // grund daf?r ist, dass das Item erst dann aus Sicht der Farbgebung an die zweite Position rutscht, wenn das zweite Item entfernt wird
                        // und anschließend neu vor dem bisherigen ersten Item eingefügt wird. Ein einfaches Entfernen und Neueinfügen an anderer Stelle 
                        // hätte nicht zu dem gewünschten Effekt geführt.
                        ToolBoxItemViewModel itemToMoveAfterClone = new ToolBoxItemViewModel(itemToMove.UniqueStartupId,
                                                                    itemToMove.ModuleFullName,
                                                                    itemToMove.IconKey,
                                                                    itemToMove.ListIndex, // since the listIndex is anyway be reset, set it to the same one as actual (instead of -1)
                                                                    itemToMove.CategoryIndex,
                                                                    ItemSorting,
                                                                    itemToMove.KeyboardShortcut
                                                                   );

                        // ersetze, das sich bewegende Element an der ersten Stelle nun mit der Kopie
                        Items[indexOfItemToMove] = itemToMoveAfterClone;

                        // füge das zu bewegende Element wieder ein, als hätte es schon immer hinter dem Element an der ersten Stelle gelegen (vor dem Kopie-Element)
                        int triggerPositionNextIndex = Items.IndexOf(newPositionItem) + 1;
                        itemToMove.ListIndex = triggerPositionNextIndex - 1;
                        Items.Insert(triggerPositionNextIndex, itemToMove);

                        // entferne die Kopie vom Kopfplatz
                        Items.Remove(itemToMoveAfterClone);

                        // korrigiere alle Listenindizes damit sich die grafische Darstellung nicht über die alte Sortierung von allein updated
                        UpdateAllListIndices();
                        SaveCurrentToolBoxState();
                    }
                }
            }
        }

        public ICommand MoveItemToEndCommand
        {
            get
            {
                if (moveItemToEndCommandValue == null)
                {
                    moveItemToEndCommandValue = new RelayCommand((object param) => { MoveItemToEnd((ToolBoxItemViewModel)param); },
                                                              (object param) => { return CanMoveItemToEnd(param); });
                }
                return moveItemToEndCommandValue;
            }
        }

        public bool CanMoveItemToEnd(object parameter)
        {
            var itemToMove = parameter as ToolBoxItemViewModel;
            if (itemToMove != null && Items != null)
            {
                if (Items.Any(tempExistingItem => tempExistingItem.UniqueStartupId == itemToMove.UniqueStartupId)) // item to move must already exists in collection
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the item, then appends it with ListIndex equal to the remaining count. Example:
        /// [A,B,C], move A to the end: Count is 2 after removal, giving [B,C,A] with A at 2. The
        /// renumber and save follow.
        /// </summary>
        public void MoveItemToEnd(ToolBoxItemViewModel itemToMove)
        {
            if (Items != null && itemToMove != null)
            {
                Items.Remove(itemToMove);
                itemToMove.ListIndex = Items.Count;
                Items.Add(itemToMove);
                UpdateAllListIndices();
                SaveCurrentToolBoxState();
            }
        }

        public ICommand ToggleExpansionCommand
        {
            get
            {
                if (toggleExpansionCommandValue == null)
                {
                    toggleExpansionCommandValue = new RelayCommand((object param) => { ToggleExpansion(param); },
                                                              (object param) => { return CanToggleExpansion(param); });
                }
                return toggleExpansionCommandValue;
            }
        }

        /// <summary>
        /// Always enabled; the parameter is ignored.
        /// </summary>
        public bool CanToggleExpansion(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Flips the flag and saves at once, so every toggle makes a service call.
        /// </summary>
        public void ToggleExpansion(object parameter)
        {
            IsExpanded = !IsExpanded;
            SaveCurrentToolBoxState();
        }

        public ICommand SetItemSizeCommand
        {
            get
            {
                if (setItemSizeCommandValue == null)
                {
                    setItemSizeCommandValue = new RelayCommand((object param) => { SetItemSize((ToolBoxItemSize)param); },
                                                              (object param) => { return CanSetItemSize(param); });
                }
                return setItemSizeCommandValue;
            }
        }

        /// <summary>
        /// The as-conversion yields a value only for a boxed ToolBoxItemSize. A null or string
        /// parameter gives no value, and the command stays disabled.
        /// </summary>
        public bool CanSetItemSize(object parameter)
        {
            if ((parameter as ToolBoxItemSize?).HasValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The size is persisted only through this path, because the ItemSize setter is private.
        /// </summary>
        public void SetItemSize(ToolBoxItemSize newItemSize)
        {
            ItemSize = newItemSize;
            SaveCurrentToolBoxState();
        }

        public ICommand SetItemSortingCommand
        {
            get
            {
                if (setItemSortingCommandValue == null)
                {
                    setItemSortingCommandValue = new RelayCommand((object param) => { SetItemSorting((ToolBoxItemSorting)param); },
                                                              (object param) => { return CanSetItemSorting(param); });
                }
                return setItemSortingCommandValue;
            }
        }

        /// <summary>
        /// Uses the same boxed-enum test as CanSetItemSize, here for ToolBoxItemSorting.
        /// </summary>
        public bool CanSetItemSorting(object parameter)
        {
            if ((parameter as ToolBoxItemSorting?).HasValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The setter regroups Items before the save, so the stored ListIndex values reflect the
        /// new grouped order.
        /// </summary>
        public void SetItemSorting(ToolBoxItemSorting newToolBoxItemSorting)
        {
            ItemSorting = newToolBoxItemSorting;
            SaveCurrentToolBoxState();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Renumbers every item to its position. This keeps ListIndex equal to position after each
        /// mutating command, and those values are what the save writes out.
        /// </summary>
        private void UpdateAllListIndices()
        {
            if (Items != null)
            {
                int index = 0;
                foreach (ToolBoxItemViewModel item in Items)
                {
                    item.ListIndex = index++;
                }
            }
        }

        /// <summary>
        /// Renumbers only the inclusive range to match positions. It throws ArgumentException when
        /// either bound is at or past Count or when from is greater than to. Example: (1,2) on four
        /// items sets Items[1] to 1 and Items[2] to 2.
        /// </summary>
        private void UpdateListIndices(int fromIndex, int toIndex)
        {
            int listSize = Items.Count;
            if (fromIndex >= listSize || toIndex >= listSize || fromIndex > toIndex)
            {
                throw new ArgumentException();
            }
            if (Items != null)
            {
                for (int i = fromIndex; i <= toIndex; i++)
                {
                    Items[i].ListIndex = i;
                }
            }
        }
        #endregion
    }
}
