/*
 * Implements a button whose main part runs Command and whose drop-down lists further
 * SplitButtonItem entries in Items. Picking an item sets ClickedItem, whose change handler runs
 * the item's command. When LastAsDefault is set, the picked item also swaps places with what the
 * main button shows, and the choice is saved per SettingsKey through the user settings service.
 * Initialize runs once both Loaded and OnApplyTemplate have happened, in either order, and reloads
 * the saved choice. The control reports Content and every entry of Items as its logical children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    [TemplatePart(Name = partInnerButton, Type = typeof (Button))]
    [TemplatePart(Name = partComboBox, Type = typeof (ComboBox))]
    [ContentProperty("Content")]
    public class SplitButton : ContentControl
    {
        /// <summary>
        /// Template part names; the template may omit either, and each use below checks for null.
        /// </summary>
        private const string partComboBox = "PART_ComboBox";
        private const string partInnerButton = "PART_InnerButton";

		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
			"Command",
			typeof (ICommand),
			typeof (SplitButton), null);

		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
			"CommandParameter",
			typeof (object),
			typeof (SplitButton),
			null);

		/// <summary>
		/// The change callback moves logical-child ownership and collection-change tracking from
		/// the old list to the new one.
		/// </summary>
		public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
			"Items",
			typeof (IList),
			typeof (SplitButton),
            new PropertyMetadata(ItemsPropertyChangedCallback));

		public static readonly DependencyProperty ClickedItemProperty = DependencyProperty.Register(
			"ClickedItem",
			typeof (SplitButtonItem),
			typeof (SplitButton),
			new PropertyMetadata(ClickedItemChangedHandler));

		/// <summary>
		/// Only stored here; nothing in this class reads it.
		/// </summary>
		public static readonly DependencyProperty IsDefaultProperty = DependencyProperty.Register(
			"IsDefault",
			typeof (bool),
			typeof (SplitButton),
			null);
		

		public static readonly DependencyProperty LastAsDefaultProperty = DependencyProperty.Register(
			"LastAsDefault",
			typeof(bool),
			typeof(SplitButton), new PropertyMetadata(false));

		public static readonly DependencyProperty SettingsKeyProperty = DependencyProperty.Register(
			"SettingsKey",
			typeof(string),
			typeof(SplitButton),
			new PropertyMetadata(string.Empty));

		private ComboBox comboBoxElement;
		private Button innerButton;
		/// <summary>
		/// Set once by Initialize; SaveSettings does nothing until then, so a choice restored
		/// during load is not written back.
		/// </summary>
		private bool wasInitialized;
		private bool wasLoaded;

		/// <summary>
		/// Position the current default item had in Items before SetLastAsDefault removed it; the
		/// next swap reinserts the old default there.
		/// </summary>
		private int indexOfPreviousDefaultItem;
		/// <summary>
		/// Content captured at initialization; a previous default whose Content is this same object
		/// goes back to index 0, and SaveSettings stores null while it is shown.
		/// </summary>
		private object defaultContent;

		static SplitButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof (SplitButton),
				new FrameworkPropertyMetadata(typeof (SplitButton)));
		}

		public SplitButton()
		{
			// Each instance gets its own collection; assigning it runs
			// ItemsPropertyChangedCallback, which subscribes to its changes.
			var comboBoxItemList = new ObservableCollection<SplitButtonItem>();			
			Items = comboBoxItemList;
            ClickedItem = null;
			Loaded += SplitButton_Loaded;
		}

		private void SplitButton_Loaded(object sender, RoutedEventArgs e)
		{
			this.wasLoaded = true;
			if (comboBoxElement != null)
			{
				// Unloaded detaches these; removed first, so the load after OnApplyTemplate adds nothing twice.
				this.KeyDown -= SplitButton_KeyDown;
				this.KeyDown += SplitButton_KeyDown;
				var isDropDownOpenDescriptor = DependencyPropertyDescriptor.FromProperty(ComboBox.IsDropDownOpenProperty, typeof(ComboBox));
				isDropDownOpenDescriptor.RemoveValueChanged(comboBoxElement, ComboBox_IsOpenChanged);
				isDropDownOpenDescriptor.AddValueChanged(comboBoxElement, ComboBox_IsOpenChanged);
			}
			// Loaded may come before or after the template; Initialize only acts when both have
			// happened.
			this.Initialize();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The KeyDown and drop-down handlers are hooked only when the combo box part exists.
			comboBoxElement = GetTemplateChild(partComboBox) as ComboBox;

			if (comboBoxElement != null)
			{
				this.KeyDown += SplitButton_KeyDown;
				DependencyPropertyDescriptor.FromProperty(ComboBox.IsDropDownOpenProperty, typeof(ComboBox))
					.AddValueChanged(comboBoxElement, ComboBox_IsOpenChanged);
			}

			innerButton = GetTemplateChild(partInnerButton) as Button;

			Unloaded += SplitButton_Unloaded;

			this.Initialize();
		}

		private void Initialize()
		{
			// GetTemplateChild returns null until a template with the inner button is applied, so
			// this also waits for OnApplyTemplate.
			if (!this.wasInitialized && this.wasLoaded && GetTemplateChild(SplitButton.partInnerButton) != null)
			{
				this.defaultContent = Content;

				if (LastAsDefault)
				{
					// Runs before wasInitialized is set, so the SaveSettings call inside
					// SetLastAsDefault returns early.
					this.LoadSettings();
				}

				this.wasInitialized = true;
			}
		}

		/// <summary>
		/// Trace with Items [A,B,C] and default content D: clicking B wraps D into P, inserts it at
		/// 0 ([P,A,B,C]), records index 2 for B, removes B ([P,A,C]). Clicking C next wraps B into
		/// Q, inserts it at 2 ([P,A,Q,C]), records 3, removes C.
		/// </summary>
		private void SetLastAsDefault(SplitButtonItem item)
		{
			if (!this.LastAsDefault)
			{
				return;
			}

			// Throws when SettingsKey is null or empty.
			if (string.IsNullOrEmpty(SettingsKey))
			{
				throw new InvalidOperationException(@"Wenn LastAsDefault gesetzt ist, muss auch der SettingsKey gesetzt sein");
			}

			// Captured before ApplyFromSplitButtonItem overwrites Content, Command and
			// CommandParameter.
			var previousDefaultSplitButtonItem = this.CreateSplitButtonItemFromThis();

			this.ApplyFromSplitButtonItem(item);

			var indexToInsert = previousDefaultSplitButtonItem.Content == this.defaultContent
				? 0
				: this.indexOfPreviousDefaultItem <= Items.Count ? this.indexOfPreviousDefaultItem : Items.Count;

			Items.Insert(indexToInsert, previousDefaultSplitButtonItem);

			// For an ObservableCollection, ItemsCollectionChanged already adds and removes logical
			// children; other lists need it done here.
			if (!(Items is ObservableCollection<SplitButtonItem>))
			{
				AddLogicalChild(previousDefaultSplitButtonItem); 
			}

			this.indexOfPreviousDefaultItem = Items.IndexOf(item);
			Items.Remove(item);

			if (!(Items is ObservableCollection<SplitButtonItem>))
			{
				RemoveLogicalChild(item);
			}

			this.SaveSettings();
		}

		private SplitButtonItem CreateSplitButtonItemFromThis()
		{
			var previousDefaultSplitButtonItem = new SplitButtonItem
			{
				Content = Content,
			};

			CopyDependencyProperty(this, previousDefaultSplitButtonItem, CommandProperty, SplitButtonItem.CommandProperty);
			CopyDependencyProperty(this, previousDefaultSplitButtonItem, CommandParameterProperty, SplitButtonItem.CommandParameterProperty);
			return previousDefaultSplitButtonItem;
		}

		private void ApplyFromSplitButtonItem(SplitButtonItem item)
		{
			Content = item.Content;
			CopyDependencyProperty(item, this, SplitButtonItem.CommandProperty, CommandProperty);
			CopyDependencyProperty(item, this, SplitButtonItem.CommandParameterProperty, CommandParameterProperty);
		}

	    /// <summary>
	    /// A bound source property passes its Binding to the destination, where it resolves again
	    /// against the destination; otherwise the current value is copied.
	    /// </summary>
	    private static void CopyDependencyProperty(
	        FrameworkElement sourceElement,
	        FrameworkElement destinationElement,
	        DependencyProperty sourceDependencyProperty,
	        DependencyProperty destinationDependencyProperty)
	    {
	        var bindingExpression = sourceElement.GetBindingExpression(sourceDependencyProperty);

	        if (bindingExpression != null)
	        {
	            destinationElement.SetBinding(destinationDependencyProperty, bindingExpression.ParentBinding);
	            return;
	        }

	        destinationElement.SetValue(destinationDependencyProperty, sourceElement.GetValue(sourceDependencyProperty));
	    }

	    private void LoadSettings()
		{
			if (string.IsNullOrEmpty(SettingsKey))
			{
				throw new InvalidOperationException(@"Wenn LastAsDefault gesetzt ist, muss auch der SettingsKey gesetzt sein");
			}

			// The stored value is a 1-based position in Items; null, zero or out-of-range values
			// leave the default unchanged.
			int? lastDefault = ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<int?>(
					Application.Current,
					@"SplitButton",
					SettingsKey);

			if (lastDefault != null && lastDefault > 0 && lastDefault <= Items.Count)
			{
                this.SetLastAsDefault((SplitButtonItem)Items[lastDefault.Value - 1]);
			}
		}

		private void SaveSettings()
		{
			if (!this.wasInitialized)
			{
				return;
			}

			if (string.IsNullOrEmpty(SettingsKey))
			{
				throw new InvalidOperationException(@"Wenn LastAsDefault gesetzt ist, muss auch der SettingsKey gesetzt sein");
			}

            // Null means the original default content is shown.
            int? value = (this.defaultContent != Content) ? (int?)this.indexOfPreviousDefaultItem : null;

			ClientServiceManager.Current.GetService<IUserSettingsService>().SetUserSettings(
				Application.Current,
				@"SplitButton",
                value, 
			    SettingsKey);
		}

		public ICommand Command
		{
			get { return (ICommand) GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}		

		/// <summary>
		/// Every entry of the old list stops being a logical child and every entry of the new list
		/// becomes one; a null list is skipped.
		/// </summary>
		private static void ItemsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SplitButton splitButton = (SplitButton) d;

			IList oldItemsValue = e.OldValue as IList;
			if (oldItemsValue != null)
			{
                foreach (var oldResourceObject in oldItemsValue.Cast<object>())
				{
					splitButton.RemoveLogicalChild(oldResourceObject);
				}
			}

			var oldCollection = e.OldValue as ObservableCollection<SplitButtonItem>;
			if (oldCollection != null)
			{
				oldCollection.CollectionChanged -= splitButton.ItemsCollectionChanged;
			}

			var newItemsValue = e.NewValue as IList;
			if (newItemsValue != null)
			{			
				foreach (var newItemsValueObject in newItemsValue.Cast<object>())
				{
					splitButton.AddLogicalChild(newItemsValueObject);
				}
			}

			var newCollection = e.NewValue as ObservableCollection<SplitButtonItem>;
			if (newCollection != null)
			{
				newCollection.CollectionChanged += splitButton.ItemsCollectionChanged;
			}
		}

		public IList Items
		{
			get { return (IList) GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}
		
		public SplitButtonItem ClickedItem
		{
			get { return (SplitButtonItem) GetValue(ClickedItemProperty); }
			set { SetValue(ClickedItemProperty, value); }
		}

		/// <summary>
		/// Sets PlacementTarget to this button when the item has none, runs the item's command when
		/// it can execute, applies the LastAsDefault swap, then queues a reset to null so choosing
		/// the same item again raises another change.
		/// </summary>
		private static void ClickedItemChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is SplitButtonItem)
			{
				SplitButtonItem item = (SplitButtonItem) e.NewValue;
				if (item.PlacementTarget == null && source is UIElement)
				{
					item.PlacementTarget = source as UIElement;
				}

				if (item.Command != null && item.Command.CanExecute(item.CommandParameter))
				{
					item.Command.Execute(item.CommandParameter);
				}

				var splitButton = (SplitButton)source;
				
				splitButton.SetLastAsDefault(item);

			    // The null reset calls this handler again, but a null NewValue skips the whole
			    // block.
			    Helpers.GetDispatcher().BeginInvoke(
			        new Action(delegate { splitButton.ClickedItem = null; }));
			}
		}

		public bool IsDefault
		{
			get { return (bool) GetValue(IsDefaultProperty); }
			set { SetValue(IsDefaultProperty, value); }
		}

		public bool LastAsDefault
		{
			get
			{
				return (bool) GetValue(LastAsDefaultProperty);
			}
			set { SetValue(LastAsDefaultProperty, value); }
		}

		public string SettingsKey
		{
			get
			{
				return (string)GetValue(SettingsKeyProperty);
			}
			set { SetValue(SettingsKeyProperty, value); }
		}

		/// <summary>
		/// Only raised for an ObservableCollection&lt;SplitButtonItem&gt;; entries added this way
		/// inherit this control's DataContext through a binding, which is cleared when they are
		/// removed.
		/// </summary>
		private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
                // Casting to SplitButtonItem throws InvalidCastException for any other entry type.
                foreach (SplitButtonItem newItem in e.NewItems)
				{
					this.AddLogicalChild(newItem);

					Binding binding = new Binding("DataContext") {Source = this};
					newItem.SetBinding(FrameworkElement.DataContextProperty, binding);
				}
			}

			if (e.OldItems != null)
			{
                foreach (SplitButtonItem oldItem in e.OldItems)
				{
					RemoveLogicalChild(oldItem);
					BindingOperations.ClearBinding(oldItem, FrameworkElement.DataContextProperty);
				}
			}
		}

		/// <summary>
		/// Undoes the KeyDown and drop-down subscriptions so SplitButton_Loaded can add them again.
		/// </summary>
		private void SplitButton_Unloaded(object sender, RoutedEventArgs e)
		{
			if (comboBoxElement != null)
			{
				this.KeyDown -= SplitButton_KeyDown;
				DependencyPropertyDescriptor.FromProperty(ComboBox.IsDropDownOpenProperty, typeof(ComboBox))
					.RemoveValueChanged(comboBoxElement, ComboBox_IsOpenChanged);
			}
		}

		private void ComboBox_IsOpenChanged(object sender, EventArgs e)
		{
			if (comboBoxElement != null && innerButton != null && !comboBoxElement.IsDropDownOpen)
			{
				// Background priority lets the drop-down finish closing before focus moves back to
				// the inner button.
				this.Dispatcher.BeginInvoke(
				    new Action(delegate { innerButton.Focus(); }), 
					System.Windows.Threading.DispatcherPriority.Background);
			}
		}

		/// <summary>
		/// Up or Down while focus is inside the control opens a closed drop-down and marks the key
		/// handled; with the drop-down open the key passes to the combo box.
		/// </summary>
		private void SplitButton_KeyDown(object sender, KeyEventArgs e)
		{
			if (comboBoxElement != null && this.IsKeyboardFocusWithin)
			{
				switch (e.Key)
				{
					case Key.Up:
					case Key.Down:
						if (!comboBoxElement.IsDropDownOpen)
						{
							comboBoxElement.IsDropDownOpen = true;
							e.Handled = true;
						}
						break;
					default:
						break;
				}
			}
		}

        protected override IEnumerator LogicalChildren
        {
            get
            {
                return new SplitButtonLogicalChildrenEnumerator(this);
            }
        }

        /// <summary>
        /// Yields Content first when it is not null, then each entry of Items; with Content set and
        /// two items, indexes 0, 1 and 2 are valid and index 2 returns Items[1].
        /// </summary>
        private class SplitButtonLogicalChildrenEnumerator : IEnumerator
        {
            private readonly SplitButton splitButton;
            private int index = -1;

            public SplitButtonLogicalChildrenEnumerator(SplitButton splitButton)
            {
                this.splitButton = splitButton;
            }

            public object Current
            {
                get
                {
                    if (this.splitButton.Content != null)
                    {
                        if (index == 0)
                        {
                            return this.splitButton.Content;
                        }
                        return this.splitButton.Items[index - 1];
                    }

                    return this.splitButton.Items[index];
                }
            }

            public bool MoveNext()
            {
                index++;
                // Reads Count on every call, so a change to Items during enumeration changes where
                // it stops.
                return index < this.splitButton.Items.Count + (this.splitButton.Content != null ? 1 : 0);
            }

            public void Reset()
            {
                index = -1;
            }
        }
	}
}
