/*
 * Shows a bounded list of key/value suggestions for an input element and lets the keyboard drive
 * it. The constructor hooks the input element's PreviewKeyDown, so arrow and Return keys pressed
 * while typing act on this list. Disconnect must get the same element to undo that, and it drops
 * the provider and view model; after that, Update and AddToRecentItems cannot be called. Update
 * asks the provider for at most 20 pairs, wraps the matched text in start and end markers, and
 * replaces ItemsSource. The ListBox in the XAML binds ItemsSource, SelectedItem and SelectedIndex
 * to the properties here.
 */
namespace Renbevia.ModuleBase.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    using Renbevia.Core;

    public partial class QuickSelect : UserControl
    {
        /// <summary>
        /// Update sets this to false only when it collapses the control, and to true whenever it
        /// shows the list. A mouse press on an item also sets it to true.
        /// </summary>
        public bool IsPopupSelection { get; set; }
        
        /// <summary>
        /// When true, Update collapses the control instead of showing an empty list.
        /// </summary>
        public static readonly DependencyProperty IsShowEmptyListDisabledProperty = DependencyProperty.Register(nameof(IsShowEmptyListDisabled), typeof(bool), typeof(QuickSelect), null);

        public bool IsShowEmptyListDisabled
        {
            get => (bool)this.GetValue(IsShowEmptyListDisabledProperty);
            set => this.SetValue(IsShowEmptyListDisabledProperty, value);
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(ObservableCollection<QuickSelectItem>), typeof(QuickSelect), null);
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(QuickSelectItem), typeof(QuickSelect), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Defaults to -1, meaning no selection. Update resets it to 0 after every refill, and Up
        /// and Down never move it past either end of the list.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(nameof(SelectedIndex), typeof(int), typeof(QuickSelect), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Defaults to true, so Return moves keyboard focus to the next element while the list is
        /// visible.
        /// </summary>
        public static readonly DependencyProperty IsFocusByEnterMovedProperty = DependencyProperty.Register(nameof(IsFocusByEnterMoved), typeof(bool), typeof(QuickSelect), new PropertyMetadata(true));
        /// <summary>
        /// Bound to the visibility of the key column in the item template; the constructor sets it
        /// to Visible.
        /// </summary>
        public static readonly DependencyProperty KeyVisibilityProperty = DependencyProperty.Register(nameof(KeyVisibility), typeof(Visibility), typeof(QuickSelect), null);
        /// <summary>
        /// Passed to the provider as the maximum number of results for each Update.
        /// </summary>
        private static readonly int ShowMaxItemsCount = 20;

        public ObservableCollection<QuickSelectItem> ItemsSource
        {
            get => (ObservableCollection<QuickSelectItem>)this.GetValue(ItemsSourceProperty);
            set => this.SetValue(ItemsSourceProperty, value);
        }

        public QuickSelectItem SelectedItem
        {
            get => (QuickSelectItem)this.GetValue(SelectedItemProperty);
            set => this.SetValue(SelectedItemProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)this.GetValue(SelectedIndexProperty);
            set => this.SetValue(SelectedIndexProperty, value);
        }

        public bool IsFocusByEnterMoved
        {
            get => (bool)this.GetValue(IsFocusByEnterMovedProperty);
            set => this.SetValue(IsFocusByEnterMovedProperty, value);
        }

        public Visibility KeyVisibility
        {
            get => (Visibility)this.GetValue(KeyVisibilityProperty);
            set => this.SetValue(KeyVisibilityProperty, value);
        }

        /// <summary>
        /// Passed unchanged to every provider call as its view model argument.
        /// </summary>
        private object callingViewModel;
        private QuickSelectProviderBase providerBase;

        public QuickSelect(object callingViewModel, FrameworkElement inputElement, QuickSelectProviderBase providerBase)
        {
            this.InitializeComponent();

            this.KeyVisibility = Visibility.Visible;
            this.ItemsSource = new ObservableCollection<QuickSelectItem>();
            this.callingViewModel = callingViewModel;
            this.providerBase = providerBase;
            // The tunneling PreviewKeyDown lets OnPreviewKeyDown see arrow keys before the input
            // element acts on them.
            inputElement.PreviewKeyDown += this.OnPreviewKeyDown;
        }

        /// <summary>
        /// Pass the element that was given to the constructor, because another element leaves the
        /// handler attached. With ItemsSource null, OnPreviewKeyDown ignores every key from then
        /// on.
        /// </summary>
        public void Disconnect(FrameworkElement inputElement)
        {
            inputElement.PreviewKeyDown -= this.OnPreviewKeyDown;
            this.providerBase = null;
            this.callingViewModel = null;
            this.ItemsSource = null;
        }

        public void AddToRecentItems(string key, string value)
        {
            this.providerBase.AddToRecentItems(this.callingViewModel, key, value);
        }

        public string GetSelectedKey()
        {
            return this.SelectedItem?.Key;
        }

        /// <summary>
        /// Returns the value with its markers removed and trimmed, or null when nothing is
        /// selected.
        /// </summary>
        public string GetSelectedValue()
        {
            return this.SelectedItem?.PlainValue;
        }

        /// <summary>
        /// filter must not be null. A leading apostrophe is dropped before the provider sees the
        /// filter. Leading spaces are trimmed only afterwards, for matching, so the provider still
        /// receives them.
        /// </summary>
        public async Task Update(string filter)
        {
            if (filter.StartsWith("'"))
            {
                filter = filter.Substring(1);
            }

            var results = await this.providerBase.GetValuesAsync(this.callingViewModel, filter, ShowMaxItemsCount);      
            // fix if filter contains only spaces
            filter = filter.TrimStart();
            // Only the first case-insensitive occurrence is marked. For value ABCDEF and filter cd
            // the index is 2, so the start marker gives AB|~S~|CDEF. The end marker goes at 2 + 2
            // + 5 = 9, the 5 being the start marker's length, which gives AB|~S~|CD|~E~|EF. A
            // filter of only spaces trims to empty, matches at 0 and yields two markers with
            // nothing between them.
            for (int i = 0; i < results.Count; i++)
            {
                var item = results[i];
                var filterIndex = item.Value.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase);               
                if (filterIndex > -1)
                {
                    var valueString = item.Value.Insert(filterIndex, "|~S~|");
                    valueString = valueString.Insert(Math.Min(filterIndex + filter.Length + 5, valueString.Length), "|~E~|");
                    results[i] = new KeyValuePair<string, string>(item.Key, valueString);
                }
            }

            this.ItemsSource = this.ConvertToQuickSelectItemList(results);
            this.SelectedIndex = 0;
            // The control is hidden only when the list is empty and IsShowEmptyListDisabled is
            // true. In every other case, including an empty list, it is shown and IsPopupSelection
            // becomes true.
            if (!this.ItemsSource.Any() && this.IsShowEmptyListDisabled)
            {
                this.Visibility = Visibility.Collapsed;
                this.IsPopupSelection = false;
            }
            else
            {
                this.Visibility = Visibility.Visible;
                this.IsPopupSelection = true;
            }
        }

        /// <summary>
        /// Builds one QuickSelectItem for each pair, in provider order. The marked Value is kept,
        /// and PlainValue is derived from it.
        /// </summary>
        private ObservableCollection<QuickSelectItem> ConvertToQuickSelectItemList(IEnumerable<KeyValuePair<string, string>> pairs)
        {
            var quickSelectItems = pairs.Select(item => new QuickSelectItem(item.Key, item.Value)).ToList();
            foreach (var quickSelectItem in quickSelectItems)
            {
                quickSelectItem.CanRemoveItem = this.CanRemoveItem(quickSelectItem);
            }

            return new ObservableCollection<QuickSelectItem>(quickSelectItems);
        }

        /// <summary>
        /// Stops at index 0 instead of wrapping to the bottom.
        /// </summary>
        private void Up()
        {
            if (this.SelectedIndex <= 0)
            {
                return;
            }

            this.SelectedIndex--;
        }

        /// <summary>
        /// Stops at the last index instead of wrapping. OnPreviewKeyDown calls this only when the
        /// list is not empty.
        /// </summary>
        private void Down()
        {
            if (this.SelectedIndex >= this.ItemsSource.Count - 1)
            {
                return;
            }

            this.SelectedIndex++;
        }

        /// <summary>
        /// Hovering selects the entry under the mouse; the Border's DataContext is the item from
        /// the ListBox item template.
        /// </summary>
        private void UIElement_OnMouseEnter(object sender, MouseEventArgs e)
        {
            this.SelectedItem = (QuickSelectItem)((Border)sender).DataContext;
        }

        /// <summary>
        /// Does nothing when the list is null or empty, so arrow keys then reach the input element
        /// as usual. Marking Up and Down as handled keeps the input element from also reacting to
        /// them.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.ItemsSource == null || !this.ItemsSource.Any())
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Up:
                    this.Up();
                    e.Handled = true;
                    break;
                case Key.Down:
                    this.Down();
                    e.Handled = true;
                    break;
                case Key.Return:
                    // Focus moves from whichever element has keyboard focus. Return is left
                    // unhandled when the list is hidden or the option is off.
                    if (this.IsVisible && this.IsFocusByEnterMoved)
                    {
                        var tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                        (Keyboard.FocusedElement as UIElement)?.MoveFocus(tRequest);
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void QuickSelect_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs in the preview phase, so IsPopupSelection is already true before the ListBox
        /// handles the click.
        /// </summary>
        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.IsPopupSelection = true;
        }

        public static readonly DependencyProperty RemoveItemCommandProperty = DependencyProperty.Register(nameof(RemoveItemCommand), typeof(ICommand), typeof(QuickSelect), new PropertyMetadata(null));

        public ICommand RemoveItemCommand
        {
            get => (ICommand)this.GetValue(RemoveItemCommandProperty);
            set => this.SetValue(RemoveItemCommandProperty, value);
        }

        /// <summary>
        /// False when no RemoveItemCommand is set.
        /// </summary>
        private bool CanRemoveItem(IQuickSelectItem item)
        {
            return this.RemoveItemCommand?.CanExecute(item) ?? false;
        }

        /// <summary>
        /// Acts only on items whose CanRemoveItem is true. After the command runs, the list is
        /// rebuilt without the item. Except compares by Key and Value and also drops later
        /// duplicates of any remaining entry.
        /// </summary>
        private void removeItemButton_Click(object sender, RoutedEventArgs e)
        {
            var itemToRemove = (QuickSelectItem)((InlineIconButton)sender).DataContext;
            if (!itemToRemove.CanRemoveItem)
            {
                return;
            }

            this.RemoveItemCommand.Execute(itemToRemove);
            this.ItemsSource = new ObservableCollection<QuickSelectItem>(this.ItemsSource.Except(new[] { itemToRemove }));
        }
    }
}
