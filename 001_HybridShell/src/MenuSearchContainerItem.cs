using System.ComponentModel;

namespace HybridShell
{
    /// <summary>
    /// A search result is a composite item to hold main menu item and the result of the menu search.
    /// </summary>
    /// <seealso cref="HybridShell.MainMenuItemViewModelBase" />
    public class MenuSearchContainerItem : MainMenuItemViewModelBase
    {
        /// <summary>
        /// Value for the <see cref="IsSelectedForExecution"/>.
        /// </summary>
        private bool isSelectedForExecutionValue;

        /// <summary>
        /// Buffered event args for the isSelectedForExecution property changed event.
        /// </summary>
        private PropertyChangedEventArgs isSelectedForExecutionChangedEventArgs;

        /// <summary>
        /// Value for the <see cref="WrappedItem"/>.
        /// </summary>
        private MainMenuModuleLaunchViewModel wrappedItemValue;

        /// <summary>
        /// Buffered event args for the wrappedItem property changed event.
        /// </summary>
        private PropertyChangedEventArgs wrappedItemChangedEventArgs;

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuSearchContainerItem"/> class.
        /// </summary>
        /// <param name="wrappedItem">The wrapped item, not null.</param>
        public MenuSearchContainerItem(MainMenuModuleLaunchViewModel wrappedItem)
        {
            this.WrappedItem = wrappedItem;
            this.IsVisible = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this item is selected for direct execution.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected for execution; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelectedForExecution
        {
            get => this.isSelectedForExecutionValue;
            set
            {
                this.isSelectedForExecutionValue = value;
                this.NotifyPropertyChanged(this.isSelectedForExecutionChangedEventArgs ??
                                           (this.isSelectedForExecutionChangedEventArgs =
                                               new PropertyChangedEventArgs(nameof(this.IsSelectedForExecution))));
            }
        }

        /// <summary>
        /// Gets or sets the wrapped item.
        /// </summary>
        /// <value>
        /// The wrapped item.
        /// </value>
        public MainMenuModuleLaunchViewModel WrappedItem
        {
            get => this.wrappedItemValue;
            private set
            {
                this.wrappedItemValue = value;
                this.NotifyPropertyChanged(this.wrappedItemChangedEventArgs ??
                                           (this.wrappedItemChangedEventArgs =
                                               new PropertyChangedEventArgs(nameof(this.WrappedItem))));
            }
        }
    }
}
