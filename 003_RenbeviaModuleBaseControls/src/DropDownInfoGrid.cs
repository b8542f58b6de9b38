/*
 * Builds a WPF templated control that pairs a text box and a toggle button with a popup holding an
 * Xceed data grid, plus a small dependency-object type with two string properties. OnApplyTemplate
 * looks up the named template parts and wires their events, but wires nothing when the root part
 * is missing. The popup's IsOpen listener, its Opened and Closed events and the button's mouse
 * capture share the readyToReopen flag and the popup's StaysOpen setting. Key handlers on the
 * control and the grid open and close the drop-down, move the grid selection and start cell edits.
 * Left clicks on images in grid cells and actions from the text box are raised again as the
 * bubbling ActionTriggered event.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using Helpers = Renbevia.Core.Helpers;
using Renbevia.ModuleBase.Resources;
using Xceed.Wpf.DataGrid;
using System.ComponentModel;
using Xceed.Wpf.DataGrid.Views;
using Renbevia.ModuleBase.API.Interfaces;
using Renbevia.ModuleBase;

namespace Renbevia.ModuleBase.Controls
{
	[TemplatePart(Name = RootElementName, Type=typeof(FrameworkElement)), 
	TemplatePart(Name = DropDownButtonElementName, Type = typeof(ToggleButton)),
	TemplatePart(Name = TextBoxElementName, Type = typeof(ActionsTextBox)),
	TemplatePart(Name = popupElementName, Type = typeof(Popup)),
	TemplatePart(Name = dataGridElementName, Type = typeof(DataGridControl))]
	public partial class DropDownInfoGrid : Control
	{
		#region ---------- Default properties ----------
		/// <summary>
		/// Default set of two characters for InvalidChars; it becomes the metadata default below.
		/// </summary>
		protected static char[] defaultInvalidChars = { (char)22, '#' };
		protected const bool defaultIsLabelEditable = true;
		/// <summary>
		/// Nothing in this class assigns this field, and its current value is read when the
		/// ActionImageSource metadata is built.
		/// </summary>
		protected static ImageSource defaultActionImageSource;
		protected static Cursor defaultActionImageCursor = Cursors.Hand;
		protected static Key defaultDropDownOpenKey = Key.Return;
		protected static Key defaultDropDownCloseKey = Key.Escape;
		protected const bool defaultAutoEnableEditor = false;
		#endregion

		#region ---------- Template Part properties ----------
		/// <summary>
		/// Template parts are looked up by these names in OnApplyTemplate; each field stays null
		/// when the template lacks the part or the part has another type.
		/// </summary>
		protected FrameworkElement rootElement;			
		protected const string RootElementName = "RootElement";
		protected System.Windows.Controls.Primitives.ToggleButton dropDownButtonElement;
		protected const string DropDownButtonElementName = "DropDownButton";
		protected ActionsTextBox textBoxElement;
		protected const string TextBoxElementName = "MainValueTextBox";	
		protected Popup popupElement;
		protected const string popupElementName = "ListPopup";
		protected DataGridControl dataGridElement;
		protected const string dataGridElementName = "InfoDataGrid";
		#endregion

		#region ---------- Events setup ----------
		/// <summary>
		/// Raised from the popup's IsOpen listener when IsOpen turns false, after the grid's edit
		/// is ended.
		/// </summary>
		public static readonly RoutedEvent DropDownClosedEvent = EventManager.RegisterRoutedEvent("DropDownClosed", RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(DropDownInfoGrid));
		public event RoutedEventHandler DropDownClosed
		{
			add { this.AddHandler(DropDownClosedEvent, value); }
			remove { this.RemoveHandler(DropDownClosedEvent, value); }
		}

		/// <summary>
		/// Raised from the popup's Opened handler, after the label column is fitted and the grid is
		/// focused.
		/// </summary>
		public static readonly RoutedEvent DropDownOpenedEvent = EventManager.RegisterRoutedEvent("DropDownOpened", RoutingStrategy.Bubble, typeof(System.Windows.RoutedEventHandler), typeof(DropDownInfoGrid));

		public event RoutedEventHandler DropDownOpened
		{
			add { this.AddHandler(DropDownOpenedEvent, value); }
			remove { this.RemoveHandler(DropDownOpenedEvent, value); }
		}

		/// <summary>
		/// Handlers get the action text and a context object: the clicked cell's DataContext for
		/// grid images, null for text box actions.
		/// </summary>
		public delegate void ActionTriggeredEventHandler(object sender, ActionEventArgs e);
		public static readonly RoutedEvent ActionTriggeredEvent = EventManager.RegisterRoutedEvent("ActionTriggered", RoutingStrategy.Bubble, typeof(ActionTriggeredEventHandler), typeof(DropDownInfoGrid));

		public event ActionTriggeredEventHandler ActionTriggered
		{
			add { this.AddHandler(ActionTriggeredEvent, value); }
			remove { this.RemoveHandler(ActionTriggeredEvent, value); }
		}

		private void RaiseDropDownClosedEvent()
		{
			RoutedEventArgs newArgs = new RoutedEventArgs(DropDownInfoGrid.DropDownClosedEvent);

			RaiseEvent(newArgs);
		}
		private void RaiseDropDownOpenedEvent()
		{
			RoutedEventArgs newArgs = new RoutedEventArgs(DropDownInfoGrid.DropDownOpenedEvent);

			RaiseEvent(newArgs);
		}
		private void RaiseActionTriggeredEvent(string actionContent, object actionContext)
		{
			ActionEventArgs newArgs = new ActionEventArgs(DropDownInfoGrid.ActionTriggeredEvent, actionContent, actionContext);

			RaiseEvent(newArgs);
		}
		#endregion
		#region ---------- Dependency properties setup ----------
		/// <summary>
		/// Registered with null metadata, so it starts false. The class only reads and writes it
		/// and never links it to the popup.
		/// </summary>
		public static readonly DependencyProperty IsDropDownOpenProperty
			= DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DropDownInfoGrid), null);
		public bool IsDropDownOpen
		{
			get { return (bool)GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, value); }
		}

		public static readonly DependencyProperty ValuesProperty
			= DependencyProperty.Register("Values", typeof(object), typeof(DropDownInfoGrid), null);
		public object Values
		{
			get { return GetValue(ValuesProperty); }
			set { SetValue(ValuesProperty, value); }
		}
		
		public static readonly DependencyProperty PrimaryTextProperty
					= DependencyProperty.Register("PrimaryText", typeof(string), typeof(DropDownInfoGrid), null);
		public string PrimaryText
		{
			get { return (string)GetValue(PrimaryTextProperty); }
			set { SetValue(PrimaryTextProperty, value); }
		}

		/// <summary>
		/// Null metadata gives this and the other max-length properties a default of 0.
		/// </summary>
		public static readonly DependencyProperty LabelTextMaxLengthProperty
			= DependencyProperty.Register("LabelTextMaxLength", typeof(int), typeof(DropDownInfoGrid), null);
		/// <summary>
		/// The maximum number of characters that can be entered in the textbox.
		/// </summary>
		public int LabelTextMaxLength
		{
			get { return (int)GetValue(LabelTextMaxLengthProperty); }
			set { SetValue(LabelTextMaxLengthProperty, value); }
		}

		/// <summary>
		/// The CharList built here is the single default instance, shared by every control that
		/// doesn't set its own value.
		/// </summary>
		public static readonly DependencyProperty InvalidCharsProperty
			= DependencyProperty.Register("InvalidChars", typeof(CharList), typeof(DropDownInfoGrid),
				new PropertyMetadata(new CharList(defaultInvalidChars)));

		/// <summary>
		/// The collection of invalid characters.
		/// </summary>
		public CharList InvalidChars
		{
			get { return (CharList)GetValue(InvalidCharsProperty); }
			set { SetValue(InvalidCharsProperty, value); }
		}

		public static readonly DependencyProperty ContentTextMaxLengthProperty
					= DependencyProperty.Register("ContentTextMaxLength", typeof(int), typeof(DropDownInfoGrid), null);
		public int ContentTextMaxLength
		{
			get { return (int)GetValue(ContentTextMaxLengthProperty); }
			set { SetValue(ContentTextMaxLengthProperty, value); }
		}

		public static readonly DependencyProperty PrimaryTextMaxLengthProperty
					= DependencyProperty.Register("PrimaryTextMaxLength", typeof(int), typeof(DropDownInfoGrid), null);
		public int PrimaryTextMaxLength
		{
			get { return (int)GetValue(PrimaryTextMaxLengthProperty); }
			set { SetValue(PrimaryTextMaxLengthProperty, value); }
		}

		public static readonly DependencyProperty IsLabelEditableProperty
		= DependencyProperty.Register("IsLabelEditable", typeof(bool), typeof(DropDownInfoGrid), new PropertyMetadata(defaultIsLabelEditable));
		/// <summary>
		/// Determines whether or not it is possible to edit the text value of the control.
		/// </summary>
		public bool IsLabelEditable
		{
			get { return (bool)GetValue(IsLabelEditableProperty); }
			set { SetValue(IsLabelEditableProperty, value); }
		}

		public static readonly DependencyProperty ActionImageToolTipProperty
					= DependencyProperty.Register("ActionImageToolTip", typeof(object), typeof(DropDownInfoGrid), null);
		public object ActionImageToolTip
		{
			get { return GetValue(ActionImageToolTipProperty); }
			set { SetValue(ActionImageToolTipProperty, value); }
		}

		public static readonly DependencyProperty ActionImageSourceProperty
				= DependencyProperty.Register("ActionImageSource", typeof(ImageSource), typeof(DropDownInfoGrid), new PropertyMetadata(defaultActionImageSource));
		/// <summary>
		/// The image displayed as the action image.
		/// </summary>		
		public ImageSource ActionImageSource
		{
			get { return (ImageSource)GetValue(ActionImageSourceProperty); }
			set { SetValue(ActionImageSourceProperty, value); }
		}

		public static readonly DependencyProperty ActionImageCursorProperty
			= DependencyProperty.Register("ActionImageCursor", typeof(Cursor), typeof(DropDownInfoGrid), new PropertyMetadata(defaultActionImageCursor));
		/// <summary>
		/// The cursor to display while the action image is hovered.
		/// </summary>
		public Cursor ActionImageCursor
		{
			get { return (Cursor)GetValue(ActionImageCursorProperty); }
			set { SetValue(ActionImageCursorProperty, value); }
		}
				
		public static readonly DependencyProperty DropDownOpenKeyProperty
						= DependencyProperty.Register("DropDownOpenKey", typeof(Key), typeof(DropDownInfoGrid), new PropertyMetadata(defaultDropDownOpenKey));
		public Key DropDownOpenKey
		{
			get { return (Key)GetValue(DropDownOpenKeyProperty); }
			set { SetValue(DropDownOpenKeyProperty, value); }
		}

		public static readonly DependencyProperty DropDownCloseKeyProperty
						= DependencyProperty.Register("DropDownCloseKey", typeof(Key), typeof(DropDownInfoGrid), new PropertyMetadata(defaultDropDownCloseKey));
		public Key DropDownCloseKey
		{
			get { return (Key)GetValue(DropDownCloseKeyProperty); }
			set { SetValue(DropDownCloseKeyProperty, value); }
		}
	
		public static readonly DependencyProperty ButtonToolTipProperty
			= DependencyProperty.Register("ButtonToolTip", typeof(object), typeof(DropDownInfoGrid), null);
		public object ButtonToolTip
		{
			get { return GetValue(ButtonToolTipProperty); }
			set { SetValue(ButtonToolTipProperty, value); }
		}
		
		/// <summary>
		/// Defaults to defaultAutoEnableEditor, which is false.
		/// </summary>
		public static readonly DependencyProperty AutoEnableEditorProperty
			= DependencyProperty.Register("AutoEnableEditor", typeof(bool), typeof(DropDownInfoGrid), new PropertyMetadata(defaultAutoEnableEditor));
		public bool AutoEnableEditor
		{
			get { return (bool)GetValue(AutoEnableEditorProperty); }
			set { SetValue(AutoEnableEditorProperty, value); }
		}

		public static readonly DependencyProperty IconProperty
			= DependencyProperty.Register("Icon", typeof(System.Windows.Media.Brush), typeof(DropDownInfoGrid), null);
		public System.Windows.Media.Brush Icon
		{
			get { return (System.Windows.Media.Brush)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		public static readonly DependencyProperty CommandProperty
			= DependencyProperty.Register("Command", typeof(ICommand), typeof(DropDownInfoGrid), null);
		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public static readonly DependencyProperty CommandParameterProperty
			= DependencyProperty.Register("CommandParameter", typeof(object), typeof(DropDownInfoGrid), null);
		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}
		#endregion
		#region ---------- Constructors ----------		
		/// <summary>
		/// Overriding the default style key makes WPF look up the style, and so the template, keyed
		/// by this type.
		/// </summary>
		static DropDownInfoGrid()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownInfoGrid), new FrameworkPropertyMetadata(typeof(DropDownInfoGrid)));
		} 
		#endregion
		#region ---------- Life Cycle ----------
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			rootElement = GetTemplateChild(RootElementName) as FrameworkElement;
			// Every other part lookup and all handler wiring happen inside this block. A template
			// without the root part yields a control with no behaviour.
			if (rootElement != null) // control doesn't work if rootElement is not set. 
			{
				dropDownButtonElement = GetTemplateChild(DropDownButtonElementName) as System.Windows.Controls.Primitives.ToggleButton;
				if (dropDownButtonElement != null)
				{
					dropDownButtonElement.IsMouseCapturedChanged += new DependencyPropertyChangedEventHandler(dropDownButtonElement_IsMouseCapturedChanged);
				}

				textBoxElement = GetTemplateChild(TextBoxElementName) as ActionsTextBox;
				if (textBoxElement != null)
				{
					textBoxElement.ActionTriggered += new ActionsTextBox.ActionTriggeredEventHandler(TextBoxElement_ActionTriggered);
				}

				// Must run before popupElement is reassigned, because it detaches the IsOpen
				// listener from whatever popup the field still holds.
				DropDownInfoGrid_Unloaded(this, null); // the popup of a former template
				popupElement = GetTemplateChild(popupElementName) as Popup;
				if (popupElement != null)
				{
					popupElement.Closed += new EventHandler(PopUp_Closed);
					popupElement.Opened += new EventHandler(PopUp_Opened);
					DependencyPropertyDescriptor popUpIsOpenPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup));
					// Loaded later removes this subscription before adding it again, so the popup
					// ends up with one listener and not two.
					popUpIsOpenPropertyDescriptor.AddValueChanged(popupElement, new EventHandler(PopUp_IsOpenChanged));
				}

				dataGridElement = GetTemplateChild(dataGridElementName) as DataGridControl;
				if (dataGridElement != null)
				{
					dataGridElement.LayoutUpdated += new EventHandler(DataGridElement_LayoutUpdated);
					dataGridElement.MouseDown += new MouseButtonEventHandler(DataGridElement_MouseDown);
					dataGridElement.PreviewKeyDown += new KeyEventHandler(dataGridElement_PreviewKeyDown);
				}

				GotKeyboardFocus += new KeyboardFocusChangedEventHandler(DropDownInfoGrid_GotKeyboardFocus);
				KeyDown += new KeyEventHandler(DropDownInfoGrid_KeyDown);
				// Removing before adding keeps these two handlers from stacking when the template
				// is applied more than once.
				Loaded -= DropDownInfoGrid_Loaded;
				Loaded += DropDownInfoGrid_Loaded;
				Unloaded -= DropDownInfoGrid_Unloaded;
				Unloaded += DropDownInfoGrid_Unloaded;
			}
		}

		// The descriptor keeps the popup and this control while its handler is added: only while loaded.
		private void DropDownInfoGrid_Loaded(object sender, RoutedEventArgs e)
		{
			// Removing first means a second Loaded event without an Unloaded between them still
			// leaves one listener.
			DropDownInfoGrid_Unloaded(sender, e);
			if (popupElement != null)
			{
				DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup)).AddValueChanged(popupElement, PopUp_IsOpenChanged);
			}
		}

		private void DropDownInfoGrid_Unloaded(object sender, RoutedEventArgs e)
		{
			if (popupElement != null)
			{
				DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup)).RemoveValueChanged(popupElement, PopUp_IsOpenChanged);
			}
		}

		/// <summary>
		/// Set to false by the first IsOpen=true change and back to true when the popup raises
		/// Closed. It is still false when the popup opens again without a Closed event in between.
		/// </summary>
		private bool readyToReopen = true;
		#endregion
		#region ---------- Event Handlers ----------
		/// <summary>
		/// On close, StaysOpen is set back to true so the next opening starts in that state. On an
		/// opening while readyToReopen is still false, the flag is reset and the drop-down button
		/// is unchecked.
		/// </summary>
		private void PopUp_IsOpenChanged(object d, EventArgs e)
		{
			if (!popupElement.IsOpen)
			{
				if (dataGridElement != null)
					dataGridElement.EndEdit();
				popupElement.StaysOpen = true;
				RaiseDropDownClosedEvent();
			}
			else if (!readyToReopen)
			{
				readyToReopen = true;
				dropDownButtonElement.IsChecked = false;
			}
			else
				readyToReopen = false;
		}

		/// <summary>
		/// When the button releases the mouse while the drop-down is open, StaysOpen turns false,
		/// so a later click outside the popup can close it.
		/// </summary>
		private void dropDownButtonElement_IsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(bool)e.NewValue && IsDropDownOpen)
			{
				popupElement.StaysOpen = false;
			}
		}

		private void PopUp_Closed(object sender, EventArgs e)
		{
			readyToReopen = true;
		}

		/// <summary>
		/// With StaysOpen false, WPF closes the popup on a click outside it. It stays true while
		/// the button still holds the mouse capture from the press that opened it, and the capture
		/// handler changes it on release.
		/// </summary>
		private void PopUp_Opened(object sender, EventArgs e)
		{
			FitLabelColumn(false);

			if (!dropDownButtonElement.IsMouseCaptured)
			{
				popupElement.StaysOpen = false;
			}

			if (dataGridElement != null)
				dataGridElement.Focus();

			RaiseDropDownOpenedEvent();
		}

		/// <summary>
		/// With allowBiggerCol false the first column is always set to its fitted width. With true
		/// it only ever grows. Example: current 120, fitted 90 keeps 120 when true and sets 90 when
		/// false. A fitted width of 150 sets 150 either way.
		/// </summary>
		private void FitLabelColumn(bool allowBiggerCol)
		{
			if (dataGridElement != null && dataGridElement.Columns.Count > 0)
			{
				double currentWidth = (double)dataGridElement.Columns[0].Width;

				double fittedWidth = dataGridElement.Columns[0].GetFittedWidth();
				// GetFittedWidth can return -1 if the available space width is infinity

				if (fittedWidth > -1)
				{
					if (currentWidth < fittedWidth || !allowBiggerCol)
						dataGridElement.Columns[0].Width = fittedWidth;
				}
			}
		}

		/// <summary>
		/// Runs in the tunnelling phase, before the grid handles the key. The checks are
		/// independent ifs, so one key can match more than one of them if DropDownCloseKey is set
		/// to Return, Down or Up.
		/// </summary>
		private void dataGridElement_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Skipped while a cell is being edited, so the close key reaches the grid's editor and
			// doesn't close the drop-down.
			if (e.Key == DropDownCloseKey && IsDropDownOpen && !dataGridElement.IsBeingEdited)
			{
				IsDropDownOpen = false;
				if (textBoxElement != null)
					textBoxElement.Focus();

				e.Handled = true;
			}
			if (e.Key == Key.Return && IsDropDownOpen && dataGridElement.SelectedItem != null)
			{
				// Return on a cell starts editing it. Return from an editor text box moves to the
				// next row.
				if (e.OriginalSource is DataCell)
				{
					dataGridElement.BeginEdit();
					e.Handled = true;
				}
				else if (e.OriginalSource is SafeTextBox)
				{
					SelectNextItem();
					e.Handled = true;
				}
			}
			if (e.Key == Key.Down && IsDropDownOpen && dataGridElement.SelectedItem != null && e.OriginalSource is SafeTextBox)
			{
				SelectNextItem();
				e.Handled = true;
			}
			if (e.Key == Key.Up && IsDropDownOpen && dataGridElement.SelectedItem != null && e.OriginalSource is SafeTextBox)
			{
				SelectPreviousItem();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Sets both SelectedItem and CurrentItem so the selection and the current row move
		/// together. At index 0 nothing changes. If IndexOf returns -1, the test -1 &gt; 0 fails
		/// and nothing changes either.
		/// </summary>
		internal void SelectPreviousItem()
		{
			object selectedRow = dataGridElement.SelectedItem;

			if (selectedRow != null)
			{
				int selectedRowIndex = dataGridElement.Items.IndexOf(selectedRow);
				if (selectedRowIndex > 0)
				{
					dataGridElement.SelectedItem = dataGridElement.Items[selectedRowIndex - 1];
					dataGridElement.CurrentItem = dataGridElement.Items[selectedRowIndex - 1];
				}
			}
		}

		/// <summary>
		/// The bound stops at the last row: with 3 items and index 2, the test 2 &lt; 2 fails and
		/// nothing changes. If IndexOf returns -1 and there is at least one item, the test passes
		/// and row 0 becomes selected.
		/// </summary>
		internal void SelectNextItem()
		{
			object selectedRow = dataGridElement.SelectedItem;

			if (selectedRow != null)
			{
				int selectedRowIndex = dataGridElement.Items.IndexOf(selectedRow);
				if (selectedRowIndex < dataGridElement.Items.Count - 1)
				{
					dataGridElement.SelectedItem = dataGridElement.Items[selectedRowIndex + 1];
					dataGridElement.CurrentItem = dataGridElement.Items[selectedRowIndex + 1];
				}
			}
		}

		/// <summary>
		/// LayoutUpdated fires after every layout pass, so the label column can only grow here.
		/// FitLabelColumn(false), called when the popup opens, is the only call that shrinks it.
		/// </summary>
		private void DataGridElement_LayoutUpdated(object sender, EventArgs e)
		{
			if (dataGridElement != null)
			{
				FitLabelColumn(true);

				// Set the VerticalScrollBarVisibility as auto, in order to avoid bugs
				if (dataGridElement.Template.FindName("PART_ScrollViewer", dataGridElement) is ScrollViewer view)
				{
					// The value is compared first, so the property is only written when it differs
					// from Auto.
					if (view.VerticalScrollBarVisibility != ScrollBarVisibility.Auto)
						view.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
				}
			}
		}

		private void DataGridElement_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Only left clicks whose original source is an Image count. The cell found above the
			// image supplies both the action text, taken from its Content's ToString, and the
			// context object. Marking the event handled keeps the click from going further.
			if (e.OriginalSource is System.Windows.Controls.Image && e.ChangedButton == MouseButton.Left)
			{
				System.Windows.Controls.Image originalImage = e.OriginalSource as System.Windows.Controls.Image;
				Cell originalCell = GetDataGridParentCell(originalImage);

				object datacontext = originalCell.DataContext;

				RaiseActionTriggeredEvent(originalCell.Content.ToString(), datacontext);
				e.Handled = true;
			}
		}

		private void DropDownInfoGrid_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// Runs only when focus lands on the control itself. NewFocus is then this control and
			// never the text box, so both branches come down to one rule: forward focus to the
			// text box when the old focus is not a FrameworkElement or
			// ElementHelpers.IsChildElement reports it as outside this control.
			if (textBoxElement != null && e.NewFocus != null && e.NewFocus.Equals(this))
			{
				if ((IsDropDownOpen && (!(e.OldFocus is FrameworkElement) ||
						(!ElementHelpers.IsChildElement(this, e.OldFocus as FrameworkElement) & !e.NewFocus.Equals(textBoxElement))))
					|| (!IsDropDownOpen && !e.NewFocus.Equals(textBoxElement) && (!(e.OldFocus is FrameworkElement)
						|| !ElementHelpers.IsChildElement(this, e.OldFocus as FrameworkElement))))
				{
					textBoxElement.Focus();
				}
			}
		}

		private void DropDownInfoGrid_KeyDown(object sender, KeyEventArgs e)
		{
			// The open key is only handled while closed. Pressed while the drop-down is open, it
			// is left unhandled.
			if (e.Key == DropDownOpenKey)
			{
				if (!IsDropDownOpen)
				{
					IsDropDownOpen = true;
					e.Handled = true;
				}
			}
			else if (e.Key == DropDownCloseKey && IsDropDownOpen)
			{
				IsDropDownOpen = false;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Text box actions carry no row, so the context passed on is null.
		/// </summary>
		private void TextBoxElement_ActionTriggered(object sender, ActionEventArgs e)
		{
			RaiseActionTriggeredEvent(e.ActionContent, null);
		}
		#endregion
	}

	#region ---------- Helpers ---------- 	
	/// <summary>
	/// Both strings are dependency properties, so bindings to them get change notification. The
	/// parameterless constructor leaves both null.
	/// </summary>
	public class InfoGridItem : DependencyObject
	{
		public InfoGridItem()
		{

		}

		public InfoGridItem(string labelText, string contentText)
		{
			LabelText = labelText;
			ContentText = contentText;
		}

		public static readonly DependencyProperty LabelTextProperty
			= DependencyProperty.Register("LabelText", typeof(string), typeof(InfoGridItem), null);

		public string LabelText
		{
			get { return (string)GetValue(LabelTextProperty); }
			set { SetValue(LabelTextProperty, value); }
		}

		public static readonly DependencyProperty ContentTextProperty
			= DependencyProperty.Register("ContentText", typeof(string), typeof(InfoGridItem), null);

		public string ContentText
		{
			get { return (string)GetValue(ContentTextProperty); }
			set { SetValue(ContentTextProperty, value); }
		}
	}
	#endregion
}
