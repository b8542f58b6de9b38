/*
 * Represents a menu entry that launches a module. It adds the module's full name and a startup key
 * gesture string to the common menu item state. Both setters follow the shared pattern: store the
 * value, cache the args once, then notify.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;

namespace HybridShell {
    public class MainMenuModuleLaunchViewModel : MainMenuItemViewModelBase {
        private string moduleFullNameValue;
        private System.ComponentModel.PropertyChangedEventArgs moduleFullNameChangedEventArgs;
        public string ModuleFullName {
            get {
                return this.moduleFullNameValue;
            }
            set {
                // The value is stored as given; null or empty strings are accepted and still
                // announced.
                this.moduleFullNameValue = value;
                if ((this.moduleFullNameChangedEventArgs == null)) {
                    this.moduleFullNameChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("ModuleFullName");
                }
                this.NotifyPropertyChanged(this.moduleFullNameChangedEventArgs);
            }
        }

        private string startupKeyGestureValue;
        private System.ComponentModel.PropertyChangedEventArgs startupKeyGestureChangedEventArgs;
        public string StartupKeyGesture {
            get {
                return this.startupKeyGestureValue;
            }
            set {
                this.startupKeyGestureValue = value;
                if ((this.startupKeyGestureChangedEventArgs == null)) {
                    this.startupKeyGestureChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("StartupKeyGesture");
                }
                this.NotifyPropertyChanged(this.startupKeyGestureChangedEventArgs);
            }
        }

        /// <summary>
        /// This property is get-only, so it raises no property change of its own; changes to its
        /// contents surface only through the collection's CollectionChanged event.
        /// </summary>
        public ObservableCollection<MainMenuModuleLaunchViewModel> Children { get; }
    }
}
