/*
 * Implements a button that shows a templated Popup, whose content comes from PopupContent and
 * whose open state is the two-way bindable IsOpen. OnApplyTemplate fetches the popup part, and
 * NotifyMouseLeft later uses it when the mouse leaves the content. The PopupContent callback wires
 * that content into the logical tree and attaches visibility and mouse handlers. Changing IsOpen
 * raises Opened or Closed, and on opening it may run OpenCommand. Escape closes an open popup, and
 * the automation peer exposes the template's ToggleButton so UI automation can toggle it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// ContentProperty makes a child element written inside this button in XAML become PopupContent
    /// rather than the button's own content.
    /// </summary>
    [ContentProperty("PopupContent")]
    public class DropDownPopupButton : IconButtonBase
    {
        /// <summary>
        /// Name the control template must give its Popup; if no element by that name exists, popup
        /// stays null and NotifyMouseLeft does nothing.
        /// </summary>
        private const string popupName = "DropDownPopupButton_Popup";
        private Popup popup;

        public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register("PopupContent", typeof(object), typeof(DropDownPopupButton), new PropertyMetadata(PopupContentPropertyChangedCallback));
        /// <summary>
        /// Two-way by default, so a binding on IsOpen receives changes made by the control or its
        /// template without Mode=TwoWay in XAML.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(DropDownPopupButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsOpenPropertyChangedCallback));
        public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register("IconWidth", typeof(double), typeof(DropDownPopupButton), new PropertyMetadata());
        public static readonly DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(double), typeof(DropDownPopupButton), new PropertyMetadata());
        public static readonly DependencyProperty HoverBackgroundProperty = DependencyProperty.Register("HoverBackground", typeof(Brush), typeof(DropDownPopupButton), new PropertyMetadata());
        public static readonly DependencyProperty HasInnerBorderProperty = DependencyProperty.Register("HasInnerBorder", typeof(bool), typeof(DropDownPopupButton), new PropertyMetadata(true));
        public static readonly DependencyProperty HasBorderProperty = DependencyProperty.Register("HasBorder", typeof(bool), typeof(DropDownPopupButton), new PropertyMetadata(false));
        public event EventHandler Opened;
        public event EventHandler Closed;
        /// <summary>
        /// Optional command run when IsOpen turns true, after Opened is raised; a null command
        /// means nothing is executed.
        /// </summary>
        public static readonly DependencyProperty OpenCommandProperty = DependencyProperty.Register("OpenCommand", typeof(ICommand), typeof(DropDownPopupButton), new PropertyMetadata(null));

        static DropDownPopupButton()
        {
            // Makes WPF look up the default style keyed by this type instead of the base type's
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownPopupButton), new FrameworkPropertyMetadata(typeof(DropDownPopupButton)));
        }

        public DropDownPopupButton()
        {
            // handle ESCAPE key for closing popup
            PreviewKeyDown += DropDownPopupButton_PreviewKeyDown;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The cast throws InvalidCastException if the template names a non-Popup element this
            // way; a missing element gives null.
            popup = (Popup)GetTemplateChild(popupName);
        }

        private void DropDownPopupButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handled in the preview phase, so the key is consumed before the focused element
            // inside the popup content sees it; while closed, Escape passes through untouched.
            if (e.Key == Key.Escape && IsOpen)
            {
                IsOpen = false;
                e.Handled = true;
            }
        }

        public object PopupContent
        {
            get 
            { 
                return GetValue(PopupContentProperty); 
            }
            set 
            { 
                SetValue(PopupContentProperty, value); 
            }
        }

        /// <summary>
        /// Adding the content to this control's logical tree lets resources and inherited values
        /// such as DataContext reach it although it is displayed inside the Popup. Handlers are
        /// detached from the old content before they are attached to the new, so a replaced element
        /// stops reacting.
        /// </summary>
        private static void PopupContentPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownPopupButton)d;
            var oldContent = e.OldValue as UIElement;
            if (null != oldContent)
            {
                button.RemoveLogicalChild(oldContent);
                oldContent.IsVisibleChanged -= PopupContent_IsVisibleChanged;
                oldContent.MouseLeave -= button.PopupContent_MouseLeave;
            }
            var newContent = e.NewValue as UIElement;
            if (null != newContent)
            {
                button.AddLogicalChild(newContent);
                // Makes the content its own focus scope, so focus inside the popup is tracked
                // apart from the window's scope; SetCurrentValue leaves any style or binding on
                // the property in place.
                newContent.SetCurrentValue(FocusManager.IsFocusScopeProperty, true);
                newContent.IsVisibleChanged += PopupContent_IsVisibleChanged;
                newContent.MouseLeave += button.PopupContent_MouseLeave;
            }
        }

        /// <summary>
        /// Must report the same element the PopupContent callback adds with AddLogicalChild, or
        /// logical tree walks would miss it; null content yields an empty enumerator.
        /// </summary>
        protected override System.Collections.IEnumerator LogicalChildren
        {
            get
            {
                if (PopupContent == null)
                {
                    return Enumerable.Empty<object>().GetEnumerator();
                }
                return (new object[] { PopupContent }).GetEnumerator();
            }
        }

        private void PopupContent_MouseLeave(object sender, MouseEventArgs e)
        {
            NotifyMouseLeft();
        }

        /// <summary>
        /// Static because it needs only the sender: when the content becomes visible, for example
        /// as the popup shows it, keyboard focus moves into it; false or non-bool values are
        /// ignored.
        /// </summary>
        private static void PopupContent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool && (bool)e.NewValue)
            {
                Keyboard.Focus((UIElement)sender);
            }
        }

        public bool IsOpen
        {
            get 
            { 
                return (bool)GetValue(IsOpenProperty); 
            }
            set 
            { 
                SetValue(IsOpenProperty, value); 
            }
        }

        private static void IsOpenPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownPopupButton)d;
            if (e.NewValue is bool)
            {
                var isOpen = (bool)e.NewValue;
                if (isOpen)
                {
                    button.OnOpened();
                    // The command runs with a null parameter only when it is set and
                    // CanExecute(null) returns true; Opened handlers run first and already see
                    // IsOpen as true.
                    if (button.OpenCommand?.CanExecute(null) ?? false)
                    {
                        button.OpenCommand.Execute(null);
                    }
                    
                }
                else
                {
                    // Closing raises Closed but runs no command.
                    button.OnClosed();
                }
            }
        }

        private void OnOpened()
        {
            Opened?.Invoke(this, EventArgs.Empty);
        }

        private void OnClosed()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public double IconWidth
        {
            get
            {
                return (double) GetValue(IconWidthProperty);
            }
            set
            {
                SetValue(IconWidthProperty, value);
            }
        }

        public double IconHeight
        {
            get
            {
                return (double) GetValue(IconHeightProperty);
            }
            set
            {
                SetValue(IconHeightProperty, value);
            }
        }

        public Brush HoverBackground
        {
            get
            {
                return (Brush) GetValue(HoverBackgroundProperty);
            }
            set
            {
                SetValue(HoverBackgroundProperty, value);
            }
        }

        public bool HasInnerBorder
        {
            get
            {
                return (bool) GetValue(HasInnerBorderProperty);
            }
            set
            {
                SetValue(HasInnerBorderProperty, value);
            }
        }

        public bool HasBorder
        {
            get
            {
                return (bool)GetValue(HasBorderProperty);
            }
            set
            {
                SetValue(HasBorderProperty, value);
            }
        }

        public ICommand OpenCommand
        {
            get 
            { 
                return (ICommand)GetValue(OpenCommandProperty); 
            }
            set 
            { 
                SetValue(OpenCommandProperty, value); 
            }
        }

        private void NotifyMouseLeft()
        {
            if (null != popup)
            {
                // Popup contains a private method that captures the mouse.
                // Because the mouse can go over the popup content once, we need to set the capture to false manually
                // in order to enable click events on the controls we temporarily had the mouse over.
                try
                {
                    // If the method is not found, GetMethod returns null and Invoke throws
                    // NullReferenceException; that, or an exception from the invoked method
                    // wrapped in TargetInvocationException, lands in the catch below.
                    var method = typeof(Popup).GetMethod("EstablishPopupCapture", BindingFlags.NonPublic | BindingFlags.Instance);
                    method.Invoke(this.popup, new object[] { false });
                }
                catch (Exception e)
                {
                    // The message and exception go to the logging service and nothing is rethrown,
                    // so the popup keeps its capture state.
                    ClientServiceManager.Current.GetService<ILoggingService>().Log("Die Definition der privaten Methode Popup.EstablishPopupCapture hat sich offensichtlich in einer neuen .NET-Version geändert. Entwicklerseitig muss dies angepasst werden. Fehler: " + e);
                }
            }
        }

        /// <summary>
        /// Returns a peer for the ToggleButton inside the template so automation clients see a
        /// toggle pattern; before the template has produced one, the base peer is used.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            var toggleButton = Renbevia.Core.Helpers.FindVisualChild<ToggleButton>(this);
            if (null == toggleButton)
            {
                return base.OnCreateAutomationPeer();
            }
            return new DropDownPopupToggleButtonAutomationPeer(toggleButton);
        }

        /// <summary>
        /// Replaces the inherited IToggleProvider.Toggle with one that writes IsChecked through
        /// SetCurrentValue, which keeps any binding on IsChecked in place.
        /// </summary>
        private class DropDownPopupToggleButtonAutomationPeer : ToggleButtonAutomationPeer, IToggleProvider
        {
            public DropDownPopupToggleButtonAutomationPeer(ToggleButton owner) : base(owner)
            {
            }

            void IToggleProvider.Toggle()
            {
                ToggleButton toggleButton = (ToggleButton)Owner;
                // Cycles the value: true becomes null for a three-state button or false otherwise,
                // false becomes true because HasValue is true, and null becomes false because
                // HasValue is false; so a three-state button goes true, null, false, true.
                toggleButton.SetCurrentValue(ToggleButton.IsCheckedProperty,
                    toggleButton.IsChecked == true ? (toggleButton.IsThreeState ? (bool?)null : false) : toggleButton.IsChecked.HasValue);
            }
        }
    }
}
