/*
 * Holds the common bindable state of every main menu entry: display name, startup id, search keys,
 * icon key, category index, and selection and visibility flags. It derives from NotifyPropertyBase
 * and implements IContainsUniqueStartupId, and the folder and module launch view models build on
 * it. All seven properties share one pattern. Each setter writes the backing field and lazily
 * creates a PropertyChangedEventArgs carrying the property's name. It keeps those args for reuse
 * and hands them to the inherited NotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using Renbevia.ModuleCore;

namespace HybridShell {
    /// <summary>
    /// Abstract, so only derived menu entries are created; code can still handle any entry through
    /// this type.
    /// </summary>
    public abstract class MainMenuItemViewModelBase : Renbevia.Core.NotifyPropertyBase, IContainsUniqueStartupId {
        private string nameValue;
        private System.ComponentModel.PropertyChangedEventArgs nameChangedEventArgs;
        public string Name {
            get {
                return this.nameValue;
            }
            set {
                this.nameValue = value;
                if ((this.nameChangedEventArgs == null)) {
                    // The string must match the property name exactly, or bound views listening
                    // for Name will not refresh.
                    this.nameChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("Name");
                }
                this.NotifyPropertyChanged(this.nameChangedEventArgs);
            }
        }

        private UniqueStartupId uniqueStartupIdValue;
        private System.ComponentModel.PropertyChangedEventArgs uniqueStartupIdChangedEventArgs;
        public UniqueStartupId UniqueStartupId {
            get {
                return this.uniqueStartupIdValue;
            }
            set {
                // The value is stored before notifying, so a handler that reads UniqueStartupId
                // back sees the new id.
                this.uniqueStartupIdValue = value;
                if ((this.uniqueStartupIdChangedEventArgs == null)) {
                    this.uniqueStartupIdChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("UniqueStartupId");
                }
                this.NotifyPropertyChanged(this.uniqueStartupIdChangedEventArgs);
            }
        }

        private List<string> searchKeysValue;
        private System.ComponentModel.PropertyChangedEventArgs searchKeysChangedEventArgs;
        /// <summary>
        /// Only assigning a new list notifies. Calling Add or Remove on the current list changes it
        /// silently, so callers that need bound views to update must assign a fresh list.
        /// </summary>
        public List<string> SearchKeys {
            get {
                return this.searchKeysValue;
            }
            set {
                this.searchKeysValue = value;
                if ((this.searchKeysChangedEventArgs == null)) {
                    this.searchKeysChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("SearchKeys");
                }
                this.NotifyPropertyChanged(this.searchKeysChangedEventArgs);
            }
        }

        private string iconKeyValue;
        private System.ComponentModel.PropertyChangedEventArgs iconKeyChangedEventArgs;
        public string IconKey {
            get {
                return this.iconKeyValue;
            }
            set {
                this.iconKeyValue = value;
                if ((this.iconKeyChangedEventArgs == null)) {
                    this.iconKeyChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("IconKey");
                }
                this.NotifyPropertyChanged(this.iconKeyChangedEventArgs);
            }
        }

        private int categoryIndexValue;
        private System.ComponentModel.PropertyChangedEventArgs categoryIndexChangedEventArgs;
        /// <summary>
        /// This is a plain int with no range check; any value, including a negative one, is stored
        /// and announced.
        /// </summary>
        public int CategoryIndex {
            get {
                return this.categoryIndexValue;
            }
            set {
                this.categoryIndexValue = value;
                if ((this.categoryIndexChangedEventArgs == null)) {
                    this.categoryIndexChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("CategoryIndex");
                }
                this.NotifyPropertyChanged(this.categoryIndexChangedEventArgs);
            }
        }

        private bool isSelectedValue;
        private System.ComponentModel.PropertyChangedEventArgs isSelectedChangedEventArgs;
        public bool IsSelected {
            get {
                return this.isSelectedValue;
            }
            set {
                // Every assignment notifies, even when the flag already holds that value.
                this.isSelectedValue = value;
                if ((this.isSelectedChangedEventArgs == null)) {
                    this.isSelectedChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("IsSelected");
                }
                this.NotifyPropertyChanged(this.isSelectedChangedEventArgs);
            }
        }

        private bool isVisibleValue;
        private System.ComponentModel.PropertyChangedEventArgs isVisibleChangedEventArgs;
        public bool IsVisible {
            get {
                return this.isVisibleValue;
            }
            set {
                // The null check makes the args creation happen once per instance; after the first
                // set, the same object is reused.
                this.isVisibleValue = value;
                if ((this.isVisibleChangedEventArgs == null)) {
                    this.isVisibleChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("IsVisible");
                }
                this.NotifyPropertyChanged(this.isVisibleChangedEventArgs);
            }
        }

    }
}
