/*
 * A view model for one toolbox entry: each property's value is handed in once through the
 * constructor, and every setter stores the new value and then passes a cached
 * PropertyChangedEventArgs to NotifyPropertyChanged. CategoryDisplayIndex is never supplied from
 * outside. It is worked out from CategoryIndex and ItemSorting, and recomputed whenever either of
 * them is assigned. Only ListIndex and ItemSorting can be reassigned by any caller; the other
 * inputs have protected setters.
 */
using Renbevia.Core;
using Renbevia.ModuleCore;
using System.ComponentModel;
using System.Windows.Input;

namespace HybridShell
{
    public class ToolBoxItemViewModel : ViewModelBase, IContainsUniqueStartupId
    {
        /// <summary>
        /// Assignments go through the property setters, so each one raises a change notification
        /// during construction. CategoryIndex is assigned before ItemSorting, so the first
        /// display-index computation sees ItemSorting at its default value. The ItemSorting
        /// assignment right after it recomputes the display index, and that second pass is what
        /// makes the final value match both arguments.
        /// </summary>
        public ToolBoxItemViewModel(UniqueStartupId uniqueStartupId, string moduleFullName, string iconKey, int listIndex, 
            int categoryIndex, ToolBoxItemSorting itemSorting, KeyGesture keyboardShortcut)
        {
            UniqueStartupId = uniqueStartupId;
            ModuleFullName = moduleFullName;
            IconKey = iconKey;
            ListIndex = listIndex;
            CategoryIndex = categoryIndex;
            ItemSorting = itemSorting;
            KeyboardShortcut = keyboardShortcut;
        }

        private UniqueStartupId  uniqueStartupIdValue;
        /// <summary>
        /// Each property keeps its own event-args field, built on first assignment and reused
        /// afterwards, so repeated changes allocate no new args.
        /// </summary>
        private PropertyChangedEventArgs uniqueStartupIdChangedEventArgs;
        public UniqueStartupId UniqueStartupId
        {
            get
            {
                return uniqueStartupIdValue;
            }
            // There is no equality check, so assigning the same value still notifies.
            protected set
            {
                uniqueStartupIdValue = value;

                if (uniqueStartupIdChangedEventArgs == null)
                {
                    uniqueStartupIdChangedEventArgs = new PropertyChangedEventArgs(nameof(UniqueStartupId));
                }

                NotifyPropertyChanged(uniqueStartupIdChangedEventArgs);
            }
        }

        private string moduleFullNameValue;
        private PropertyChangedEventArgs moduleFullNameChangedEventArgs;
        public string ModuleFullName
        {
            get
            {
                return  moduleFullNameValue;
            }
            protected set
            {
                moduleFullNameValue  = value;

                if (moduleFullNameChangedEventArgs == null)
                {
                    moduleFullNameChangedEventArgs = new PropertyChangedEventArgs(nameof(ModuleFullName));
                }

                NotifyPropertyChanged(moduleFullNameChangedEventArgs);
            }
        }

        private string IconKeyValue;
        private PropertyChangedEventArgs IconKeyChangedEventArgs;
        public string IconKey
        {
            get
            {
                return IconKeyValue;
            }
            protected set
            {
                IconKeyValue  = value;

                if (IconKeyChangedEventArgs == null)
                {
                    IconKeyChangedEventArgs = new PropertyChangedEventArgs(nameof(IconKey));
                }

                NotifyPropertyChanged(IconKeyChangedEventArgs);
            }
        }

        private int listIndexValue;
        private PropertyChangedEventArgs listIndexChangedEventArgs;
        public int ListIndex
        {
            get
            {
                return listIndexValue;
            }
            // Unlike CategoryIndex and ItemSorting, changing ListIndex does not touch
            // CategoryDisplayIndex.
            set
            {
                listIndexValue = value;

                if (listIndexChangedEventArgs == null)
                {
                    listIndexChangedEventArgs = new PropertyChangedEventArgs(nameof(ListIndex));
                }
                NotifyPropertyChanged(listIndexChangedEventArgs);
            }
        }

        private int categoryIndexValue;
        private PropertyChangedEventArgs categoryIndexChangedEventArgs;
        public int CategoryIndex
        {
            get
            {
                return categoryIndexValue;
            }
            protected set
            {
                categoryIndexValue = value;

                if (categoryIndexChangedEventArgs == null)
                {
                    categoryIndexChangedEventArgs = new PropertyChangedEventArgs(nameof(CategoryIndex));
                }
                NotifyPropertyChanged(categoryIndexChangedEventArgs);

                // This has to run after the new value is stored, because
                // UpdateCategoryDisplayIndex reads CategoryIndex back through its getter.
                UpdateCategoryDisplayIndex();
            }
        }

        /// <summary>
        /// This value is only ever written by UpdateCategoryDisplayIndex, through the private
        /// setter.
        /// </summary>
        private int categoryDisplayIntexValue;
        private PropertyChangedEventArgs categoryDisplayIntexChangedEventArgs;
        public int CategoryDisplayIndex
        {
            get
            {
                return categoryDisplayIntexValue;
            }
            private set
            {
                categoryDisplayIntexValue = value;

                if (categoryDisplayIntexChangedEventArgs == null)
                {
                    categoryDisplayIntexChangedEventArgs = new PropertyChangedEventArgs(nameof(CategoryDisplayIndex));
                }
                NotifyPropertyChanged(categoryDisplayIntexChangedEventArgs);
            }
        }

        private ToolBoxItemSorting itemSortingValue;
        private PropertyChangedEventArgs itemSortingChangedEventArgs;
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
                    itemSortingChangedEventArgs = new PropertyChangedEventArgs(nameof(ItemSorting));
                }
                NotifyPropertyChanged(itemSortingChangedEventArgs);

                // The recompute picks up the sorting change, for example switching to FreeOrder
                // forces the display index to 0.
                UpdateCategoryDisplayIndex();
            }
        }

        private KeyGesture keyboardShortcutValue;
        private PropertyChangedEventArgs keyboardShortcutChangedEventArgs;
        public KeyGesture KeyboardShortcut
        {
            get
            {
                return keyboardShortcutValue;
            }
            protected set
            {
                keyboardShortcutValue = value;

                if (keyboardShortcutChangedEventArgs == null)
                {
                    keyboardShortcutChangedEventArgs = new PropertyChangedEventArgs(nameof(KeyboardShortcut));
                }
                NotifyPropertyChanged(keyboardShortcutChangedEventArgs);
            }
        }

        /// <summary>
        /// The result depends on the current ItemSorting and CategoryIndex, so it must be called
        /// after either of them has been stored. It is never called from the ListIndex, IconKey,
        /// ModuleFullName or KeyboardShortcut setters.
        /// </summary>
        private void UpdateCategoryDisplayIndex()
        {
            if (ItemSorting == ToolBoxItemSorting.FreeOrder)
            {
                CategoryDisplayIndex = 0;
                return;
            }

            // Any other sorting caps the index at 6: CategoryIndex 3 gives 3, 6 gives 6, 9 gives
            // 6. Only an upper bound is applied, so a negative CategoryIndex such as -1 passes
            // through unchanged as -1.
            CategoryDisplayIndex = CategoryIndex < 6 ? CategoryIndex : 6;
        }
    }
}
