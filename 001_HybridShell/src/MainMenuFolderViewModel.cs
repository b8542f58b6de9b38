/*
 * Holds the bindable state of a menu folder: its child items, a numeric folder id and an open
 * flag, on top of the common menu item fields. Each setter stores the new value and builds its
 * PropertyChangedEventArgs only once, caching it in a field. It then passes the args to the
 * inherited NotifyPropertyChanged.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Renbevia.Core;
using Renbevia.ModuleCore;

namespace HybridShell {
    public class MainMenuFolderViewModel : MainMenuItemViewModelBase {
        /// <summary>
        /// Child items may be folders or launch entries, since both derive from the shared base
        /// type.
        /// </summary>
        private ObservableCollection<MainMenuItemViewModelBase> childrenValue;
        private System.ComponentModel.PropertyChangedEventArgs childrenChangedEventArgs;
        public ObservableCollection<MainMenuItemViewModelBase> Children {
            get {
                return this.childrenValue;
            }
            // Only replacing the whole collection notifies here; adds and removes inside it are
            // reported by ObservableCollection's own CollectionChanged event.
            set {
                this.childrenValue = value;
                if ((this.childrenChangedEventArgs == null)) {
                    this.childrenChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("Children");
                }
                this.NotifyPropertyChanged(this.childrenChangedEventArgs);
            }
        }

        private int folderIdValue;
        private System.ComponentModel.PropertyChangedEventArgs folderIdChangedEventArgs;
        public int FolderId {
            get {
                return this.folderIdValue;
            }
            set {
                this.folderIdValue = value;
                if ((this.folderIdChangedEventArgs == null)) {
                    this.folderIdChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("FolderId");
                }
                this.NotifyPropertyChanged(this.folderIdChangedEventArgs);
            }
        }

        private bool isOpenValue;
        private System.ComponentModel.PropertyChangedEventArgs isOpenChangedEventArgs;
        public bool IsOpen {
            get {
                return this.isOpenValue;
            }
            set {
                // There is no equality check, so assigning the same value still raises a
                // notification; setting IsOpen to true twice notifies twice.
                this.isOpenValue = value;
                if ((this.isOpenChangedEventArgs == null)) {
                    this.isOpenChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("IsOpen");
                }
                this.NotifyPropertyChanged(this.isOpenChangedEventArgs);
            }
        }

    }
}
