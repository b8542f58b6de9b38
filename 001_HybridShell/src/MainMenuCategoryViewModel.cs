/*
 * Extends a menu folder with one more bindable string, the key gesture text for opening the
 * category. It uses the same store-then-notify setter pattern as its base classes.
 */
using System.Reactive;
using System.Reactive.Linq;

namespace HybridShell {
    public class MainMenuCategoryViewModel : MainMenuFolderViewModel {
        private string openCategoryKeyGestureValue;
        private System.ComponentModel.PropertyChangedEventArgs openCategoryKeyGestureChangedEventArgs;
        public string OpenCategoryKeyGesture {
            get {
                return this.openCategoryKeyGestureValue;
            }
            set {
                this.openCategoryKeyGestureValue = value;
                // The args are built on the first assignment and reused afterwards, so repeated
                // sets allocate nothing.
                if ((this.openCategoryKeyGestureChangedEventArgs == null)) {
                    this.openCategoryKeyGestureChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("OpenCategoryKeyGesture");
                }
                this.NotifyPropertyChanged(this.openCategoryKeyGestureChangedEventArgs);
            }
        }
    }
}
