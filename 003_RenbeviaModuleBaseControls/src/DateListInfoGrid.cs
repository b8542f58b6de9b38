/*
 * Implements a templated drop-down control that pairs a combo box for a long PrimaryValue with a
 * toggle button and a popup holding an Xceed DataGridControl. OnApplyTemplate finds the named
 * template parts and hooks their events, and the key handlers flip IsDropDownOpen with the
 * configurable open and close keys. The popup's Opened, Closed and IsOpen-changed handlers share
 * the readyToReopen flag and switch Popup.StaysOpen, so that a click on the drop-down button does
 * not immediately reopen a popup it just closed. They also raise the DropDownOpened and
 * DropDownClosed routed events, and the first grid column is re-fitted whenever the popup opens or
 * the grid lays out.
 */
using Renbevia.ModuleBase.Localization;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// OnApplyTemplate wires up parts only when RootElement exists, and every other part is
    /// optional and null-checked before use.
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = DropDownButtonElementName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = PrimaryComboBoxElementName, Type = typeof(ComboBox))]
    [TemplatePart(Name = popupElementName, Type = typeof(Popup))]
    [TemplatePart(Name = dataGridElementName, Type = typeof(Xceed.Wpf.DataGrid.DataGridControl))]
    public class DateListInfoGrid : Control
    {
        #region Static members

        /// <summary>
        /// These are declared above the dependency properties because static initializers run in
        /// textual order, so the defaults are already set when DropDownOpenKeyProperty and
        /// DropDownCloseKeyProperty read them.
        /// </summary>
        protected static Key defaultDropDownOpenKey = Key.Return;
        protected static Key defaultDropDownCloseKey = Key.Escape;

        #endregion

        #region Events
        /// <summary>
        /// Raised from PopUp_IsOpenChanged each time the popup's IsOpen becomes false, and bubbles
        /// up from this control.
        /// </summary>
        public static readonly RoutedEvent DropDownClosedEvent = EventManager.RegisterRoutedEvent("DropDownClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateListInfoGrid));
        public event RoutedEventHandler DropDownClosed
        {
            add { AddHandler(DropDownClosedEvent, value); }
            remove { RemoveHandler(DropDownClosedEvent, value); }
        }

        private void RaiseDropDownClosedEvent()
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(DropDownClosedEvent);
            RaiseEvent(routedEventArgs);
        }

        /// <summary>
        /// Raised from PopUp_Opened after the column fit and the grid focus, so handlers see the
        /// grid already focused.
        /// </summary>
        public static readonly RoutedEvent DropDownOpenedEvent = EventManager.RegisterRoutedEvent("DropDownOpened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateListInfoGrid));
        public event RoutedEventHandler DropDownOpened
        {
            add { AddHandler(DropDownOpenedEvent, value); }
            remove { RemoveHandler(DropDownOpenedEvent, value); }
        }

        private void RaiseDropDownOpenedEvent()
        {
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(DropDownOpenedEvent);
            RaiseEvent(routedEventArgs);
        }

        public static readonly RoutedEvent PrimaryValueChangedEvent = EventManager.RegisterRoutedEvent("PrimaryValueChanged", RoutingStrategy.Bubble, typeof(PrimaryValueChangedEventHandler), typeof(DateBox));
        public delegate void PrimaryValueChangedEventHandler(object sender, DateListInfoGridPropertyChangedEventArgs e);
        public event PrimaryValueChangedEventHandler PrimaryValueChanged
        {
            add { AddHandler(PrimaryValueChangedEvent, value); }
            remove { RemoveHandler(PrimaryValueChangedEvent, value); }
        }

        /// <summary>
        /// Copies the old and new values out of the non-routed DependencyPropertyChangedEventArgs
        /// into routed args, so they can bubble through the element tree.
        /// </summary>
        private void RaisePrimaryValueChangedEvent(DependencyPropertyChangedEventArgs e)
        {
            var newEventArgs = new DateListInfoGridPropertyChangedEventArgs(
                DateListInfoGrid.PrimaryValueChangedEvent,
                DateListInfoGrid.PrimaryValueProperty,
                e.OldValue,
                e.NewValue);            

            RaiseEvent(newEventArgs);
        }

        #endregion

        #region Dependency Properties
        /// <summary>
        /// Defaults to false. The key handlers set it, and it decides whether the close key, the
        /// focus redirect and the StaysOpen switch apply.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DateListInfoGrid));
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values", typeof(Object), typeof(DateListInfoGrid));
        /// <summary>
        /// Defaults to 0, and every change raises PrimaryValueChanged through OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty PrimaryValueProperty = DependencyProperty.Register("PrimaryValue", typeof(long), typeof(DateListInfoGrid));
        public static readonly DependencyProperty DropDownOpenKeyProperty = DependencyProperty.Register("DropDownOpenKey", typeof(Key), typeof(DateListInfoGrid), new PropertyMetadata(defaultDropDownOpenKey));
        public static readonly DependencyProperty DropDownCloseKeyProperty = DependencyProperty.Register("DropDownCloseKey", typeof(Key), typeof(DateListInfoGrid), new PropertyMetadata(defaultDropDownCloseKey));
        public static readonly DependencyProperty ButtonToolTipProperty = DependencyProperty.Register("ButtonToolTip", typeof(Object), typeof(DateListInfoGrid));
        public static readonly DependencyProperty ListsItemsSourceProperty = DependencyProperty.Register("ListsItemsSource", typeof(Object), typeof(DateListInfoGrid));
        public static readonly DependencyProperty LabelColumnTitleProperty = DependencyProperty.Register("LabelColumnTitle", typeof(String), typeof(DateListInfoGrid));
        public static readonly DependencyProperty ContentColumnTitleProperty = DependencyProperty.Register("ContentColumnTitle", typeof(String), typeof(DateListInfoGrid));

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public Object Values
        {
            get { return GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }
        public long PrimaryValue
        {
            get { return (long)GetValue(PrimaryValueProperty); }
            set { SetValue(PrimaryValueProperty, value); }
        }
        public Key DropDownOpenKey
        {
            get { return (Key)GetValue(DropDownOpenKeyProperty); }
            set { SetValue(DropDownOpenKeyProperty, value); }
        }
        public Key DropDownCloseKey
        {
            get { return (Key)GetValue(DropDownCloseKeyProperty); }
            set { SetValue(DropDownCloseKeyProperty, value); }
        }
        public Object ButtonToolTip
        {
            get { return GetValue(ButtonToolTipProperty); }
            set { SetValue(ButtonToolTipProperty, value); }
        }
        public Object ListsItemsSource
        {
            get { return GetValue(ListsItemsSourceProperty); }
            set { SetValue(ListsItemsSourceProperty, value); }
        }
        public String LabelColumnTitle
        {
            get { return (String)GetValue(LabelColumnTitleProperty); }
            set { SetValue(LabelColumnTitleProperty, value); }
        }
        public String ContentColumnTitle
        {
            get { return (String)GetValue(ContentColumnTitleProperty); }
            set { SetValue(ContentColumnTitleProperty, value); }
        }

        #endregion

        #region Static Constructor
        static DateListInfoGrid()
        {
            // Makes WPF look up the theme style keyed by this type, which supplies the template
            // and parts that OnApplyTemplate searches for.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DateListInfoGrid), new FrameworkPropertyMetadata(typeof(DateListInfoGrid)));
        }
        #endregion

        #region Member Variables
        protected FrameworkElement rootElement;
        protected const String RootElementName = "RootElement";

        protected ToggleButton dropDownButtonElement;
        protected const String DropDownButtonElementName = "DropDownButton";

        protected ComboBox primaryComboBoxElement;
        protected const String PrimaryComboBoxElementName = "MainValueComboBox";

        protected Popup popupElement;
        protected const String popupElementName = "ListPopup";

        protected Xceed.Wpf.DataGrid.DataGridControl dataGridElement;
        protected const String dataGridElementName = "InfoDataGrid";
        #endregion

        #region Variables and functions to adjust widths

        /// <summary>
        /// Template parts are looked up again each time a template is applied, and the fields are
        /// replaced with whatever the new template contains.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            rootElement = GetTemplateChild(RootElementName) as FrameworkElement;//해당 Template 부분에 있는 것 가져오기
            if (null != rootElement)
            {
                dropDownButtonElement = GetTemplateChild(DropDownButtonElementName) as ToggleButton;
                if (null != dropDownButtonElement) dropDownButtonElement.IsMouseCapturedChanged += dropDownButtonElement_IsMouseCapturedChanged;
                primaryComboBoxElement = GetTemplateChild(PrimaryComboBoxElementName) as ComboBox;
                // Removes the IsOpen listener from the previous template's popup while
                // popupElement still points to it, so that popup is released before the field is
                // replaced.
                DateListInfoGrid_Unloaded(this, null); // the popup of a former template
                popupElement = GetTemplateChild(popupElementName) as Popup;
                if (null != popupElement)
                {
                    popupElement.Closed += new EventHandler(PopUp_Closed);
                    popupElement.Opened += new EventHandler(PopUp_Opened);
                    DependencyPropertyDescriptor popUpIsOpenDP = DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup));
                    // This listener is added at once, and DateListInfoGrid_Loaded later removes
                    // and re-adds it, so the popup ends up with exactly one listener after
                    // loading.
                    popUpIsOpenDP.AddValueChanged(popupElement, new EventHandler(PopUp_IsOpenChanged));                    
                }
                dataGridElement = GetTemplateChild(dataGridElementName) as Xceed.Wpf.DataGrid.DataGridControl;
                if (null != dataGridElement)
                {
                    dataGridElement.PreviewKeyDown += new KeyEventHandler(dataGridElement_PreviewKeyDown);
                    dataGridElement.LayoutUpdated += new EventHandler(DataGridElement_LayoutUpdated);
                }

                GotKeyboardFocus += new KeyboardFocusChangedEventHandler(DateListInfoGrid_GotKeyboardFocus);
                KeyDown += new KeyEventHandler(DateListInfoGrid_KeyDown);
                // Removing each handler before adding it keeps repeated template applications from
                // attaching Loaded and Unloaded more than once.
                Loaded -= DateListInfoGrid_Loaded;
                Loaded += DateListInfoGrid_Loaded;
                Unloaded -= DateListInfoGrid_Unloaded;
                Unloaded += DateListInfoGrid_Unloaded;
            }          
        }

        // The descriptor keeps the popup and this control while its handler is added: only while loaded.
        private void DateListInfoGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing first makes the add idempotent, including the listener that OnApplyTemplate
            // already attached.
            DateListInfoGrid_Unloaded(sender, e);
            if (null != popupElement)
            {
                DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup)).AddValueChanged(popupElement, PopUp_IsOpenChanged);
            }
        }

        private void DateListInfoGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            if (null != popupElement)
            {
                DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup)).RemoveValueChanged(popupElement, PopUp_IsOpenChanged);
            }
        }

        /// <summary>
        /// The PrimaryValue check is done in this override instead of in property metadata, so
        /// every change to the value passes through here, whether it comes from a binding or from
        /// code.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property.Equals(PrimaryValueProperty))
            {
                RaisePrimaryValueChangedEvent(e);
            }
        }
       
        /**
         * This function handles the case when the popup is closed or opened by a dropDownToggleButton and not by a click on the DateListInfoGrid.
         */
        private void PopUp_IsOpenChanged(object d, EventArgs e)
        {
            // The null-conditional makes a null popup fall into the else branch, because null ==
            // false is false.
            if (popupElement?.IsOpen == false)
            {
                if (dataGridElement != null)
                    dataGridElement.EndEdit();
                // StaysOpen is set back to true so the next opening stays open until the button
                // releases mouse capture or PopUp_Opened clears it.
                popupElement.StaysOpen = true;
                RaiseDropDownClosedEvent();
            }
            else
            {
                // If the popup opens while no Closed event has arrived since the last opening, the
                // button is unchecked and the flag is re-armed instead of consuming the opening.
                // After that, the next opening is allowed through.
                if (!readyToReopen)
                {
                    readyToReopen = true;                    
                    dropDownButtonElement.IsChecked = false;
                    return;
                }
                readyToReopen = false;
            }
        }

        /// <summary>
        /// Once the button releases mouse capture with the drop-down open, StaysOpen is cleared so
        /// that a later click outside the popup closes it.
        /// </summary>
        private void dropDownButtonElement_IsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false && IsDropDownOpen)
                popupElement.StaysOpen = false;
        }

        /**
         * If user closed the popup, the DateListInfoGrid knows that the dropDownButton is off.
         * This function was needed to know whether there was a need to turn off the Mouse capture.
         */
        private void PopUp_Closed(object sender, EventArgs e)
        {
            // Re-arms the flag so the next IsOpen=true change is treated as a normal opening.
            readyToReopen = true;            
        }

        /**
         * After popup opens, we need to adjust the column width.
         * 
         */
        private void PopUp_Opened(object sender, EventArgs e)
        {            
            // Passing false applies the fitted width even when it is narrower, so the column
            // shrinks to its content each time the popup opens.
            FitLabelColumn(false);
            // When the popup was opened without the button holding the mouse, for example by the
            // open key, StaysOpen is cleared at once. Otherwise this waits for
            // dropDownButtonElement_IsMouseCapturedChanged.
            if (!dropDownButtonElement.IsMouseCaptured)
                popupElement.StaysOpen = false;

            if(dataGridElement != null)
                dataGridElement.Focus();
            RaiseDropDownOpenedEvent();
        }

        /**
         * This function allows you to adjust the width of the LabelColumn. 
         */
        private void FitLabelColumn(bool allowBiggerCol)
        {
            // Only the first column is fitted. With allowBiggerCol true the width can only grow,
            // so an old width of 80 with a fitted 60 stays at 80 while a fitted 120 becomes 120.
            // With false, both fitted values are applied.
            if (dataGridElement != null)
            {
                if (dataGridElement.Columns.Count > 0)
                {
                    double oldColWidth = (double)dataGridElement.Columns[0].Width;

                    var newColWidth = dataGridElement.Columns[0].GetFittedWidth();
                    double value = newColWidth;
                    // A fitted width of -1 or less is ignored, and the column keeps its width.
                    if (value > -1)
                    {
                        if (oldColWidth < value || !allowBiggerCol)
                            dataGridElement.Columns[0].Width = value;
                    }
                }
            }
        }
        #endregion

        /**
        * [menuItemsGrid]
        * This method controls the behavior of the secondary viewer that works when the control key (escape key) special key and return key are pressed.
        */
        private void dataGridElement_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The close key closes the drop-down only when no cell is being edited. While editing,
            // it is left unhandled so the grid receives it.
            if (e.Key == DropDownCloseKey)
            {
                if (IsDropDownOpen && !dataGridElement.IsBeingEdited)
                {
                    IsDropDownOpen = false;
                    // Focus goes back to the combo box so keyboard input continues in the control
                    // after the popup closes.
                    if (primaryComboBoxElement != null)
                        primaryComboBoxElement.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Return)
            {
                if (IsDropDownOpen && dataGridElement.SelectedItem != null && e.OriginalSource is Xceed.Wpf.DataGrid.DataCell)
                {
                    dataGridElement.BeginEdit();
                    e.Handled = true;
                }
            }            
        }

        private void DataGridElement_LayoutUpdated(object sender, EventArgs e)
        {
            if (dataGridElement != null)
            {                
                // Runs on every layout pass in grow-only mode, so rows loaded after the popup
                // opened can widen the column but never narrow it.
                FitLabelColumn(true);
                // The grid's template part PART_ScrollViewer is looked up on each pass, and its
                // vertical scroll bar is hidden whenever it is found.
                var scrollViewer = dataGridElement.Template.FindName("PART_ScrollViewer", dataGridElement) as ScrollViewer;
                if (scrollViewer != null)
                {
                    scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }             
            }
        }

        private void DateListInfoGrid_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Acts only when focus lands on this control itself, not on one of its children, and
            // then forwards focus to the combo box.
            if (primaryComboBoxElement != null && e.NewFocus != null && e.NewFocus.Equals(this))
            {
                //Allows you to control priority with the focus if it moves to the whole control.
                if (IsDropDownOpen)
                {
                    // Focus is forwarded when it comes from something that is not a
                    // FrameworkElement, or from an element that ElementHelpers.IsChildElement does
                    // not report as inside this control.
                    if (!(e.OldFocus is FrameworkElement) || (!ElementHelpers.IsChildElement(this, e.OldFocus as FrameworkElement) && !e.NewFocus.Equals(primaryComboBoxElement)))
                    {
                        primaryComboBoxElement.Focus();
                    }
                }
                else
                {
                    // With the drop-down closed, the same outside-origin test decides the
                    // redirect, so focus returning from a child element is left alone.
                    if (!e.NewFocus.Equals(primaryComboBoxElement))
                    {
                        if (!(e.OldFocus is FrameworkElement) || !ElementHelpers.IsChildElement(this, e.OldFocus as FrameworkElement))
                            primaryComboBoxElement.Focus();
                    }
                }
            }
        }

        private void DateListInfoGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // The key is marked handled only when it changes IsDropDownOpen, so an open key
            // pressed while already open keeps bubbling.
            if (e.Key == DropDownOpenKey)
            {
                if(!IsDropDownOpen)
                {
                    IsDropDownOpen = true;
                    e.Handled = true;
                }
            }
            else if (e.Key == DropDownCloseKey)
            {
                if (IsDropDownOpen)
                {
                    IsDropDownOpen = false;
                    e.Handled = true;
                }
            }
        }

        /**
         * This variable determines whether a new popup can be brought up or not.
         * Implemented in this way is that no matter how to close the popup is closed.
         * PopUp_Closed does not bring up the pop-up when dropDownToggleButton is pressed.
         * If the primary combo box is closed by clicking the mouse, the popup is closed, but 
         * the Open status of primary combo box is changed, not the dropDownToggleButton.
         * Popup_IsOpenChanged is designed to check if toggleButton is out of IsChecked.
         * In this case, it does not reopen after instantly closing the popup.
         */
        private bool readyToReopen = true;
    }

    /// <summary>
    /// Routed args that carry the changed dependency property and its old and new values. For
    /// PrimaryValueChanged, the values are boxed longs.
    /// </summary>
    public class DateListInfoGridPropertyChangedEventArgs : RoutedEventArgs
    {
        private Object oldValueValue;
        private Object newValueValue;
        private DependencyProperty dependencyPropertyValue;

        public Object OldValue
        {
            get { return oldValueValue; }
        }

        public Object NewValue
        {
            get { return newValueValue; }
        }

        public DependencyProperty DependencyProperty
        {
            get { return dependencyPropertyValue; }
        }

        /// <summary>
        /// The routed event is assigned through the RoutedEvent property, and the base constructor
        /// is left parameterless.
        /// </summary>
        public DateListInfoGridPropertyChangedEventArgs(RoutedEvent routedEvent, DependencyProperty dependencyProperty, object oldValue, object newValue)
        {
            this.dependencyPropertyValue = dependencyProperty;
            this.oldValueValue = oldValue;
            this.newValueValue = newValue;
            this.RoutedEvent = routedEvent;
        }
    }
}
