/*
 * Attached properties that add list behaviour: scroll to the end when ItemsSource is replaced,
 * follow the current item, move currency to the newest item, forward arrow and page keys from any
 * element to a Selector, scroll near the edges during drag and drop, focus the selected item on
 * load, and turn the mouse wheel into horizontal scrolling. Each change callback adds or removes a
 * static handler, so most per-element state is the attached value itself. Exceptions are a
 * ConditionalWeakTable of per-ListBox current-item handlers and one drag-over timestamp shared by
 * all elements. Several callbacks act only on a ListBox and ignore other elements; the mouse-wheel
 * one throws instead.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;
    using Renbevia.Core;

    /// <summary>
    /// ItemsControl extenders.
    /// </summary>
    public class ListBoxExtenders
    {
        public static readonly DependencyProperty AutoScrollToEndOfNewListProperty =
           DependencyProperty.RegisterAttached("AutoScrollToEndOfNewList", typeof(bool), typeof(ListBoxExtenders),
           new PropertyMetadata(false, new PropertyChangedCallback(AutoScrollToEndOfNewListChangedHandler)));

        public static readonly DependencyProperty AutoScrollToCurrentItemProperty =
           DependencyProperty.RegisterAttached("AutoScrollToCurrentItem", typeof(bool), typeof(ListBoxExtenders),
           new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnAutoScrollToCurrentItemChanged)));

        public static readonly DependencyProperty SetCurrentItemToLastAddedItemProperty =
            DependencyProperty.RegisterAttached("SetCurrentItemToLastAddedItem", typeof(bool), typeof(ListBoxExtenders),
            new PropertyMetadata(false, new PropertyChangedCallback(SetCurrentItemToLastAddedItemChangedHandler)));

        public static readonly DependencyProperty ForwardNavigationKeysToSelectorProperty =
          DependencyProperty.RegisterAttached("ForwardNavigationKeysToSelector", typeof(System.Windows.Controls.Primitives.Selector), typeof(ListBoxExtenders),
          new PropertyMetadata(null, new PropertyChangedCallback(ForwardNavigationKeysToSelectorChangedHandler)));

        public static readonly DependencyProperty IsScrollOnDragOverEnabledProperty = DependencyProperty.RegisterAttached(
            "IsScrollOnDragOverEnabled",
            typeof(bool),
            typeof(ListBoxExtenders),
            new FrameworkPropertyMetadata(false, OnIsScrollOnDragOverPropertyChanged));

        /// <summary>
        /// Shared by every element with drag scrolling enabled; holds the time of the most recent
        /// preview drag-over from any of them.
        /// </summary>
        private static DateTime _lastPreviewDragOverEvent = DateTime.MinValue;

        public static readonly DependencyProperty FocusSelectedItemOnLoadedProperty = DependencyProperty.RegisterAttached(
            "FocusSelectedItemOnLoaded",
            typeof(bool),
            typeof(ListBoxExtenders),
            new PropertyMetadata(false, FocusSelectedItemOnLoadedChangedHandler));

        public static readonly DependencyProperty IsHorizontalScrollingOnMouseWheelEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsHorizontalScrollingOnMouseWheelEnabled",
                typeof(bool),
                typeof(ListBoxExtenders),
                new PropertyMetadata(false, IsHorizontalScrollingOnMouseWheelEnabledChangedHandler));

        /// <summary>
        /// Width of the edge band, in device-independent pixels, that starts drag scrolling. It is
        /// also the largest scroll step a single drag-over event can produce.
        /// </summary>
        private const double tolerance = 40;

        /// <summary>
        /// Keeps one handler delegate per ListBox without keeping the ListBox alive, so switching
        /// off can remove the very delegate that switching on added.
        /// </summary>
        private static readonly ConditionalWeakTable<ListBox, EventHandler> AutoScrollToCurrentItemHandlers = new ConditionalWeakTable<ListBox, EventHandler>();

        #region AutoScrollToEndOfNewList

        public static void SetAutoScrollToEndOfNewList(UIElement element, bool value)
        {
            element.SetValue(AutoScrollToEndOfNewListProperty, value);
        }

        public static bool GetAutoScrollToEndOfNewList(UIElement element)
        {
            return (bool)element.GetValue(AutoScrollToEndOfNewListProperty);
        }

        private static void AutoScrollToEndOfNewListChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ListBox listBox)
            {
                if ((bool)e.NewValue)
                {
                    // The descriptor's value-changed notification fires when ItemsSource is
                    // replaced by another collection, not when items are added to the existing
                    // one.
                    TypeDescriptor.GetProperties(source)["ItemsSource"].AddValueChanged(source, OnAutoScrollToEndOfNewList);
                }
                else
                {
                    TypeDescriptor.GetProperties(source)["ItemsSource"].RemoveValueChanged(source, OnAutoScrollToEndOfNewList);
                }
            }
        }

        private static void OnAutoScrollToEndOfNewList(object sender, EventArgs e)
        {
            if (sender is ListBox listBox)
            {
                // Targets the last index; for an empty new list that is -1, and
                // AutoScrollToPosition does nothing.
                AutoScrollToPosition(listBox, listBox.Items.Count - 1);
            }
        }
        #endregion

        #region AutoScrollToCurrentItem

        public static bool GetAutoScrollToCurrentItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoScrollToCurrentItemProperty);
        }

        public static void SetAutoScrollToCurrentItem(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoScrollToCurrentItemProperty, value);
        }

        public static void OnAutoScrollToCurrentItemChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ListBox listBox)
            {
                var itemCollection = listBox.Items;
                bool autoScroll = (bool)e.NewValue;

                // One handler a list box, so that switching off removes the one switching on added.
                var eventHandler = AutoScrollToCurrentItemHandlers.GetValue(listBox, _ => new EventHandler((sender, args) =>
                {
                    // The position is read when currency changes. CurrentPosition is -1 before the
                    // first item and Count after the last, and AutoScrollToPosition's bounds check
                    // rejects both.
                    AutoScrollToPosition(listBox, listBox.Items.CurrentPosition);
                }));

                if (autoScroll)
                {
                    itemCollection.CurrentChanged += eventHandler;
                }
                else
                {
                    itemCollection.CurrentChanged -= eventHandler;
                }
            }
        }

        public static void AutoScrollToPosition(ListBox listBox, int index)
        {
            // Bounds are checked now and again inside the queued action, because items may be
            // removed before it runs. Math.Min clamps to the new last index: index 7 with 5 items
            // left scrolls to item 4, and an emptied list returns early.
            if (listBox?.Items != null && listBox.Items.Count > index && index >= 0)
            {
                // Queued at Input priority, which is below DataBind, Render and Loaded, so work
                // already queued at those priorities runs before ScrollIntoView.
                Helpers.GetDispatcher().BeginInvoke(
                    (Action)(() =>
                    {
                        int correctIndex = Math.Min(index, listBox.Items.Count - 1);

                        if (correctIndex < 0)
                        {
                            return;
                        }

                        listBox.ScrollIntoView(listBox.Items[correctIndex]);
                    }),
                    System.Windows.Threading.DispatcherPriority.Input
                );
            }
        }
        #endregion

        #region SetCurrentItemToLastAddedItem
        public static void SetSetCurrentItemToLastAddedItem(UIElement element, bool value)
        {
            element.SetValue(SetCurrentItemToLastAddedItemProperty, value);
        }

        public static bool GetSetCurrentItemToLastAddedItem(UIElement element)
        {
            return (bool)element.GetValue(SetCurrentItemToLastAddedItemProperty);
        }

        private static void SetCurrentItemToLastAddedItemChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ListBox listBox)
            {
                if ((bool)e.NewValue)
                {
                    ((System.Collections.Specialized.INotifyCollectionChanged)listBox.Items).CollectionChanged += OnSetCurrentItemToLastAddedItemCollectionChanged;
                }
                else
                {
                    ((System.Collections.Specialized.INotifyCollectionChanged)listBox.Items).CollectionChanged -= OnSetCurrentItemToLastAddedItemCollectionChanged;
                }
            }
        }

        private static void OnSetCurrentItemToLastAddedItemCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            var collectionView = sender as ItemCollection;
            // Runs on every collection change, including removals and resets, not only additions.
            collectionView?.MoveCurrentToLast();
        }
        #endregion

        #region ForwardNavigationKeysToSelector
        public static void SetForwardNavigationKeysToSelector(UIElement element, System.Windows.Controls.Primitives.Selector value)
        {
            element.SetValue(ForwardNavigationKeysToSelectorProperty, value);
        }

        public static System.Windows.Controls.Primitives.Selector GetForwardNavigationKeysToSelector(UIElement element)
        {
            return (System.Windows.Controls.Primitives.Selector)element.GetValue(ForwardNavigationKeysToSelectorProperty);
        }

        private static void ForwardNavigationKeysToSelectorChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is UIElement element)
            {
                // Removing first and then adding only for a Selector keeps at most one
                // subscription per element across repeated changes. Setting null or a non-Selector
                // value leaves the element unsubscribed.
                element.PreviewKeyDown -= FrameworkElementOnPreviewKeyDown;

                if (e.NewValue is System.Windows.Controls.Primitives.Selector)
                {
                    element.PreviewKeyDown += FrameworkElementOnPreviewKeyDown;
                }
            }
        }

        private static void FrameworkElementOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The target Selector is read from the sender's attached value at key time, so
            // assigning another Selector takes effect without resubscribing.
            var selector = GetForwardNavigationKeysToSelector((UIElement)sender);

            switch (e.Key)
            {
                case Key.Up:
                    // Up and Down move one item, PageUp and PageDown move ten. Marking these keys
                    // handled keeps them from the source element's own key handling, while all
                    // other keys pass through.
                    AddValueToSelector(selector, -1);
                    e.Handled = true;
                    break;
                case Key.Down:
                    AddValueToSelector(selector, 1);
                    e.Handled = true;
                    break;
                case Key.PageUp:
                    AddValueToSelector(selector, -10);
                    e.Handled = true;
                    break;
                case Key.PageDown:
                    AddValueToSelector(selector, 10);
                    e.Handled = true;
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private static void AddValueToSelector(System.Windows.Controls.Primitives.Selector selector, int value)
        {
            // Clamped to the range 0 to Count-1. SelectedIndex 3 plus 10 with 8 items gives 7.
            // With no selection (-1), Down gives 0 and Up gives -2, clamped to 0. With an empty
            // list the clamp yields -1, which clears the selection.
            int newIndex = selector.SelectedIndex + value;
            newIndex = Math.Min(Math.Max(0, newIndex), selector.Items.Count - 1);
            selector.SelectedIndex = newIndex;
        }
        #endregion

        #region IsScrollOnDragOverEnabled

        public static bool GetIsScrollOnDragOverEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsScrollOnDragOverEnabledProperty);
        }

        public static void SetIsScrollOnDragOverEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsScrollOnDragOverEnabledProperty, value);
        }

        private static void OnIsScrollOnDragOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                // Checking OldValue removes only the subscription an earlier true added, so
                // toggling keeps exactly one.
                if ((bool)e.OldValue)
                {
                    element.PreviewDragOver -= OnPreviewDragOver;
                }

                if ((bool)e.NewValue)
                {
                    element.PreviewDragOver += OnPreviewDragOver;
                }
            }
        }

        private static void OnPreviewDragOver(object sender, DragEventArgs e)
        {
            _lastPreviewDragOverEvent = DateTime.Now;

            if (!(sender is FrameworkElement element))
            {
                return;
            }

            // Scrolling acts on a ScrollViewer found in the element's visual children; without
            // one, the event passes through untouched.
            var scrollViewer = Renbevia.Core.Helpers.FindVisualChild<ScrollViewer>(element);
            if (scrollViewer == null)
            {
                return;
            }

            // Positions are relative to the element's top-left corner, so in a corner band both
            // axes can scroll within the same event.
            var yPosRelativeToListBox = e.GetPosition(element).Y;
            var xPosRelativeToListBox = e.GetPosition(element).X;

            // Check for scroll up / down
            if (yPosRelativeToListBox < tolerance)
            {
                // The step grows with depth into the band: y = 10 gives 10 - 40 = -30, scrolling
                // up 30 units, while y = 39 scrolls up 1.
                if (SmoothVerticalScroll(scrollViewer, yPosRelativeToListBox - tolerance))
                {
                    // Handled is set only when the scroll helper reports a change; otherwise the
                    // event continues to other drag handlers.
                    e.Handled = true;
                }
            }
            else if (yPosRelativeToListBox > element.ActualHeight - tolerance)
            {
                // The bottom band mirrors the top one: with ActualHeight 300 and y = 290, the step
                // is 290 + 40 - 300 = 30, scrolling down 30.
                if (SmoothVerticalScroll(scrollViewer, yPosRelativeToListBox + tolerance - element.ActualHeight))
                {
                    e.Handled = true;
                }
            }

            // Check for scroll left / right
            if (xPosRelativeToListBox < tolerance)
            {
                if (SmoothHorizontalScroll(scrollViewer, xPosRelativeToListBox - tolerance))
                {
                    e.Handled = true;
                }
            }
            else if (xPosRelativeToListBox > element.ActualWidth - tolerance)
            {
                if (SmoothHorizontalScroll(scrollViewer, xPosRelativeToListBox + tolerance - element.ActualWidth))
                {
                    e.Handled = true;
                }
            }
        }

        private static bool SmoothVerticalScroll(ScrollViewer scrollViewer, double offset)
        {
            var oldScrollOffset = scrollViewer.VerticalOffset;
            scrollViewer.ScrollToVerticalOffset(oldScrollOffset + offset);
            // Reports whether VerticalOffset now differs from its value before the call;
            // OnPreviewDragOver uses the result to decide whether to mark the event handled.
            return Math.Abs(oldScrollOffset - scrollViewer.VerticalOffset) > double.Epsilon;
        }

        private static bool SmoothHorizontalScroll(ScrollViewer scrollViewer, double offset)
        {
            var oldScrollOffset = scrollViewer.HorizontalOffset;
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + offset);
            return Math.Abs(oldScrollOffset - scrollViewer.HorizontalOffset) > double.Epsilon;
        }
        #endregion

        #region FocusSelectedItemOnLoaded
        public static void SetFocusSelectedItemOnLoaded(UIElement element, bool value)
        {
            element.SetValue(FocusSelectedItemOnLoadedProperty, value);
        }

        public static bool GetFocusSelectedItemOnLoaded(UIElement element)
        {
            return (bool)element.GetValue(FocusSelectedItemOnLoadedProperty);
        }

        private static void FocusSelectedItemOnLoadedChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ListBox listBox)
            {
                // The same remove-then-add pattern keeps one Loaded subscription per ListBox and
                // detaches it when set to false.
                listBox.Loaded -= ListBoxOnLoaded;
                if ((bool)e.NewValue)
                {
                    listBox.Loaded += ListBoxOnLoaded;

                    // if already loaded, update to apply to current selected item by default
                    if (listBox.IsLoaded)
                    {
                        FocusSelectedItem(listBox);
                    }
                }
            }
        }

        private static void ListBoxOnLoaded(object sender, RoutedEventArgs e)
        {
            FocusSelectedItem((ListBox)sender);
        }

        private static void FocusSelectedItem(ListBox listBox)
        {
            if (listBox.SelectedItem == null)
            {
                return;
            }

            // UpdateLayout generates item containers first, so ContainerFromItem can find the
            // selected item's ListBoxItem. A virtualized item outside the viewport may still have
            // no container, and then nothing is focused.
            listBox.UpdateLayout();

            var listBoxItem = listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem) as ListBoxItem;
            listBoxItem?.Focus();
        }
        #endregion

        #region IsHorizontalScrollingOnMouseWheelEnabled
        public static void SetIsHorizontalScrollingOnMouseWheelEnabled(UIElement element, bool value)
        {
            element.SetValue(IsHorizontalScrollingOnMouseWheelEnabledProperty, value);
        }

        public static bool GetIsHorizontalScrollingOnMouseWheelEnabled(UIElement element)
        {
            return (bool)element.GetValue(IsHorizontalScrollingOnMouseWheelEnabledProperty);
        }

        private static void IsHorizontalScrollingOnMouseWheelEnabledChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ListBox listBox)
            {
                listBox.PreviewMouseWheel -= OnPreviewMouseWheel;
                if ((bool)e.NewValue)
                {
                    listBox.PreviewMouseWheel += OnPreviewMouseWheel;
                }
            }
            else
            {
                // Unlike the other callbacks here, a source that is not a ListBox throws an
                // ArgumentException instead of being ignored.
                throw new ArgumentException("Ungültiger Typ muss eine ListBox sein", nameof(source));
            }
        }

        private static void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // When Ctrl is held, the wheel event passes through unchanged.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0 ||
                !(sender is System.Windows.Controls.ItemsControl itemsControl))
            {
                return;
            }

            var scrollViewer = Renbevia.Core.Helpers.FindVisualChild<ScrollViewer>(itemsControl);
            if (scrollViewer == null)
            {
                return;
            }

            // Only the sign of Delta is used: wheel up (positive) scrolls one line left and wheel
            // down one line right, however far the wheel turned.
            var delta = e.Delta;
            if (delta > 0)
            {
                scrollViewer.LineLeft();
            }

            if (delta < 0)
            {
                scrollViewer.LineRight();
            }

            // Resets the vertical offset to the top on every wheel event. The event is not marked
            // handled.
            scrollViewer.ScrollToTop();
        }
        #endregion
    }
}
