/*
 * Lets the user step through search results with the arrow and page keys, moves focus away on
 * Return or Escape, and clears the search token when the box loses focus. Results come from the
 * selected category's Children in the enclosing MainMenuView's view model. The current result is
 * the MenuSearchContainerItem whose IsSelectedForExecution is true. Moving the selection clears
 * that flag on the old item, sets it on the new one, and copies the new item's UniqueStartupId
 * into SelectedSearchResultModule. Focus given to the control is always passed on to the text box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Renbevia.Core;

namespace HybridShell
{
    public partial class MenuSearchView
    {
        #region MenuSearchDependencyProperty

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            nameof(IsExpanded),
            typeof(bool),
            typeof(MenuSearchView),
            null);

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
        #endregion

        public MenuSearchView()
        {
            InitializeComponent();
        }

        private void SearchInputBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key.Next and Key.Prior are PageDown and PageUp.
            if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Next || e.Key == Key.Prior)
            {
                // The view model is found through the visual tree here, whereas the focus-loss
                // handler below uses this control's own DataContext.
                var mainMenuView = (sender as DependencyObject)?.FindVisualAncestor<MainMenuView>();
                var mainMenuViewModel = mainMenuView?.DataContext as MainMenuViewModel;
                if (mainMenuViewModel?.SelectedCategory == null)
                {
                    return;
                }

                var selectedSearchResultItem =
                    FindIndexOfSelectedSearchResultItem(mainMenuViewModel.SelectedCategory.Children);

                // When no result is flagged (index -1) these keys do nothing, so navigation only
                // moves an existing selection.
                if (selectedSearchResultItem >= 0)
                {
                    var newSelectionIndex = 0;
                    switch (e.Key)
                    {
                        case Key.Down:
                            newSelectionIndex = selectedSearchResultItem + 1;
                            break;

                        case Key.Up:
                            newSelectionIndex = selectedSearchResultItem - 1;
                            break;

                        case Key.Next:
                            newSelectionIndex = selectedSearchResultItem + 10;
                            break;

                        case Key.Prior:
                            newSelectionIndex = selectedSearchResultItem - 10;
                            break;
                    }

                    // Clamped into range. With 12 results and 7 selected, PageDown gives 17,
                    // clamped to 11. With 3 selected, PageUp gives -7, clamped to 0. At an edge
                    // the index stays the same and nothing changes.
                    newSelectionIndex = Math.Min(newSelectionIndex, mainMenuViewModel.SelectedCategory.Children.Count - 1);
                    newSelectionIndex = Math.Max(0, newSelectionIndex);
                    if (selectedSearchResultItem != newSelectionIndex)
                    {
                        // Clearing the old flag before setting the new one keeps at most one
                        // result flagged.
                        UnselectSearchResultItem(mainMenuViewModel.SelectedCategory.Children,
                                                 selectedSearchResultItem);
                        SelectSearchResultItem(mainMenuViewModel.SelectedCategory.Children, newSelectionIndex);

                        SetSelectedSearchResultModule(mainMenuViewModel, newSelectionIndex);
                    }
                }


                return;
            }
            else if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                // Focus moves to the window within this box's focus scope. The change is deferred
                // so that it runs after the current key handling finishes.
                var window = Window.GetWindow(this);
                var scope = FocusManager.GetFocusScope(this);
                Dispatcher.BeginInvoke(new Action(() => { FocusManager.SetFocusedElement(scope, window); }), System.Windows.Threading.DispatcherPriority.Loaded);

                return;
            }
        }

        private void SetSelectedSearchResultModule(MainMenuViewModel mainMenuViewModel, int index)
        {
            // The cast assumes the item at the index is a MenuSearchContainerItem. An item of
            // another type throws.
            mainMenuViewModel.SelectedSearchResultModule =
                ((MenuSearchContainerItem)mainMenuViewModel.SelectedCategory.Children.ElementAt(index))
                .WrappedItem.UniqueStartupId;
        }

        private void SelectSearchResultItem(IEnumerable<MainMenuItemViewModelBase> searchResults, int index)
        {
            ((MenuSearchContainerItem)searchResults.ElementAt(index)).IsSelectedForExecution = true;    
        }

        private void UnselectSearchResultItem(IEnumerable<MainMenuItemViewModelBase> searchResults, int index)
        {
            ((MenuSearchContainerItem)searchResults.ElementAt(index)).IsSelectedForExecution = false;
        }

        private int FindIndexOfSelectedSearchResultItem(IEnumerable<MainMenuItemViewModelBase> searchResults)
        {
            if (searchResults != null)
            {
                // Items that are not search containers never match. A null list gives -1, the same
                // result as no selection.
                return searchResults
                    .ToList()
                    .FindIndex(item => item is MenuSearchContainerItem && ((MenuSearchContainerItem)item).IsSelectedForExecution);
            }

            return -1;
        }

        private void SearchInputBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var newFocusedElement = Keyboard.FocusedElement;
            if (newFocusedElement != null) 
            {
                // Focus moving to the result's context menu keeps the token, so the user can still
                // act on a result.
                if (newFocusedElement is ContextMenu && ((ContextMenu)newFocusedElement).Tag is String && ((ContextMenu)newFocusedElement).Tag as String == "SearchResultItemContextMenu")
                {
                    // should never clear the search token if the focus is simply lost to the result menu
                    return;
                }
            }

            // always clear search token
            if (this.DataContext is MainMenuViewModel &&
                ((MainMenuViewModel)this.DataContext).ClearMenuSearchTokenCommand.CanExecute(null))
            {
                ((MainMenuViewModel)this.DataContext).ClearMenuSearchTokenCommand.Execute(null);
            }
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus bubbles up from the border and the text box too, so focus reaching any part
            // of the control lands in the input box.
            SearchInputBox.Focus();
        }
    }
}
