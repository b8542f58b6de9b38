/*
 * A templated input box whose PART_TextBox takes the text while a list of ActionBoxItem buttons
 * sits over its right edge. CalculateBoxPadding positions those items and pads the text box by
 * their total width so text does not run beneath them. Padding is recalculated on load and when an
 * item's visibility changes. Focus given to the box itself is forwarded to the text box. The mouse
 * and focus handlers share flags so that SelectOnFocus selects all text after a click without the
 * mouse-up undoing it. Text changes are checked with the virtual IsValidInput and rolled back to
 * the last valid text and selection when it fails.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Renbevia.ModuleBase.Controls
{
    [TemplatePart(Name = partTextBox, Type = typeof(TextBox))]
    [ContentProperty("Content")]
    public class ActionsBox : ContentControl
    {
        /// <summary>
        /// Source for the default InvalidChars list. The CharList in the property metadata is
        /// created once and, as a dependency-property default, is shared by every instance that
        /// does not set its own.
        /// </summary>
        protected static char[] defaultInvalidChars = new char[] { Convert.ToChar(22), '#' };
        protected static char[] defaultValidChars = {  };
        private const string partTextBox = "PART_TextBox";

        public static readonly DependencyProperty ActionsProperty;
        public static readonly DependencyProperty SelectOnFocusProperty;
        public static readonly DependencyProperty IsValueValidProperty;
        public static readonly DependencyProperty MaxLengthProperty;
        public static readonly DependencyProperty InvalidCharsProperty;
        public static readonly DependencyProperty IsReadOnlyProperty;
        public static readonly DependencyProperty IsReadOnlyCompletelyProperty;
        public static readonly DependencyProperty IsRequiredProperty;
        public static readonly DependencyProperty IsInputFieldEnabledProperty;
        /// <summary>
        /// Last text and selection that passed IsValidInput, restored when a later change fails.
        /// </summary>
        protected string savedText = string.Empty;
        protected int savedSelectionStart;
        protected int savedSelectionLength;
        /// <summary>
        /// Set when focus arrived by mouse press, so selecting all is deferred to the mouse-up.
        /// </summary>
        protected bool selectionRequested;
        protected FrameworkElement rootElement;
        protected TextBox inputTextBox;
        /// <summary>
        /// True from a mouse press on an unfocused text box until focus arrives or the button is
        /// released.
        /// </summary>
        protected bool isMouseFocus;

        static ActionsBox()
        {
            ActionsProperty = DependencyProperty.Register(nameof(Actions), typeof(IList), typeof(ActionsBox));
            SelectOnFocusProperty = DependencyProperty.Register(nameof(SelectOnFocus), typeof(bool), typeof(ActionsBox), new PropertyMetadata(true));
            IsValueValidProperty = DependencyProperty.Register(nameof(IsValueValid), typeof(bool), typeof(ActionsBox), new PropertyMetadata(true));
            // Default MaxLength is the digit count of long.MaxValue, which is 19.
            MaxLengthProperty = DependencyProperty.Register(nameof(MaxLength), typeof(int), typeof(ActionsBox), new PropertyMetadata(long.MaxValue.ToString().Length));
            InvalidCharsProperty = DependencyProperty.Register(nameof(InvalidChars), typeof(CharList), typeof(ActionsBox), new PropertyMetadata(new CharList(defaultInvalidChars)), null);
            IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(ActionsBox));
            IsReadOnlyCompletelyProperty = DependencyProperty.Register(nameof(IsReadOnlyCompletely), typeof(bool), typeof(ActionsBox), new PropertyMetadata(false));
            IsRequiredProperty = DependencyProperty.Register(nameof(IsRequired), typeof(RequiredMode), typeof(ActionsBox), new PropertyMetadata(RequiredMode.None));
            IsInputFieldEnabledProperty = DependencyProperty.Register(nameof(IsInputFieldEnabled), typeof(bool), typeof(ActionsBox), new PropertyMetadata(true));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionsBox), new FrameworkPropertyMetadata(typeof(ActionsBox)));
        }

        public ActionsBox()
        {
            // A fresh collection per instance, set as a local value, so instances never share one
            // default list.
            Actions = new ObservableCollection<ActionBoxItem>();
            // Tab skips the wrapper, but it can still take focus programmatically, and the
            // GotKeyboardFocus handler then passes that focus on to the text box.
            this.IsTabStop = false;
            this.Focusable = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no PART_TextBox, no text-box handlers are attached and
            // inputTextBox stays null.
            inputTextBox = GetTemplateChild(partTextBox) as TextBox;
            if (inputTextBox != null)
            {
                inputTextBox.PreviewMouseLeftButtonDown += InputTextBox_PreviewMouseLeftButtonDown;
                inputTextBox.PreviewMouseLeftButtonUp += InputTextBox_PreviewMouseLeftButtonUp;
                inputTextBox.GotFocus += InputTextBox_GotFocus;
                inputTextBox.TextChanged += InputTextBox_TextChanged;
                inputTextBox.KeyDown += InputTextBox_KeyDown;
                inputTextBox.LostFocus += InputTextBox_LostFocus;
            }

            Loaded += ActionsTextBox_Loaded;
            GotKeyboardFocus += ActionsTextBox_GotKeyboardFocus;

            // Only items present in Actions at this point get a visibility handler; items added
            // later affect the padding only on the next Loaded.
            if (Actions != null && Actions.Count > 0)
            {
                foreach (ActionBoxItem item in Actions)
                {
                    item.IsVisibleChanged += (s, e) =>
                    {
                        CalculateBoxPadding();
                    };
                }
            }
        }

        public IList Actions
        {
            get => (IList)GetValue(ActionsProperty);
            set => SetValue(ActionsProperty, value);
        }

        public bool SelectOnFocus
        {
            get => (bool)GetValue(SelectOnFocusProperty);
            set => SetValue(SelectOnFocusProperty, value);
        }

        public bool IsValueValid
        {
            get => (bool)GetValue(IsValueValidProperty);
            set => SetValue(IsValueValidProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty); 
            set => SetValue(MaxLengthProperty, value); 
        }

        public CharList InvalidChars
        {
            get { return (CharList)GetValue(InvalidCharsProperty); }
            set { SetValue(InvalidCharsProperty, value); }
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public bool IsReadOnlyCompletely
        {
            get => (bool)GetValue(IsReadOnlyCompletelyProperty);
            set => SetValue(IsReadOnlyCompletelyProperty, value);
        }

        public RequiredMode IsRequired
        {
            get => (RequiredMode)GetValue(IsRequiredProperty);
            set => SetValue(IsRequiredProperty, value);
        }

        public bool IsInputFieldEnabled
        {
            get => (bool)GetValue(IsInputFieldEnabledProperty);
            set => SetValue(IsInputFieldEnabledProperty, value);
        }

        protected virtual void ActionsTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            CalculateBoxPadding();
        }

        protected virtual void ActionsTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // GotKeyboardFocus also bubbles up from the text box, so focus is forwarded only when
            // the box itself is the new focus target.
            if (inputTextBox != null && e.NewFocus != null && e.NewFocus.Equals(this))
            {
                inputTextBox.Focus();
                inputTextBox.SelectAll();
            }
        }

        protected virtual void InputTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (inputTextBox == null)
                return;

            selectionRequested = false;
            // The flag is set only when this press will move focus into the text box; clicks
            // inside an already focused box leave it false.
            if (!inputTextBox.IsFocused)
            {
                isMouseFocus = true;
            }
        }

        protected virtual void InputTextBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (inputTextBox == null)
                return;

            isMouseFocus = false; 

            // Selects all only if the user did not drag out a selection between press and release.
            if (selectionRequested)
            {
                selectionRequested = false;
                if (inputTextBox.SelectionLength == 0)
                {
                    inputTextBox.SelectAll();
                }
            }
        }

        protected virtual void InputTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (inputTextBox == null)
                return;

            if (SelectOnFocus)
            {
                if (isMouseFocus)
                {
                    isMouseFocus = false;

                    //wait for MouseUp to select, setting here would be overwritten
                    selectionRequested = true;

                    //do not select immediately, but deselect
                    inputTextBox.Select(0, 0);
                }
                else
                {
                    isMouseFocus = false;

                    inputTextBox.SelectAll();
                }
            }
            
        }

        /// <summary>
        /// Each valid change refreshes the snapshot, and an invalid one puts back the snapshot text
        /// and selection. Assigning Text during the rollback raises this handler again, and that
        /// nested call can overwrite the saved selection fields. That is why they are copied into
        /// locals first.
        /// </summary>
        protected virtual void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsValidInput())
            {
                savedText = inputTextBox.Text;
                savedSelectionStart = inputTextBox.SelectionStart;
                savedSelectionLength = inputTextBox.SelectionLength;
            }
            else
            {
                //save current values
                int selectionStart = savedSelectionStart;
                int selectionLength = savedSelectionLength;

                //undo the last change
                inputTextBox.Text = savedText;

                inputTextBox.SelectionStart = selectionStart;
                inputTextBox.SelectionLength = selectionLength;


                //if current selection is at position 0, but text is not empty and selection is not changed (and Maxlength is reached)
                if (inputTextBox.Text.Length > 0 && selectionStart == 0 && selectionLength == 0)
                {
                    // Example: with saved text "123" and a saved selection of 0,0, a rejected
                    // keystroke leaves the caret after "3" instead of at the start.
                    inputTextBox.SelectionStart = inputTextBox.Text.Length;
                }
            }
        }

        /// <summary>
        /// Items get right/center alignment and are kept out of focus navigation. Any item whose
        /// margin is all zero gets a default margin of 1 left and 3 right. Hidden items still count
        /// toward the padding; only Collapsed ones are skipped. Example: two visible items of Width
        /// 16 with the default margin give right padding (16+3+1)*2 = 40. Each counted item needs
        /// an explicit Width, since an unset Width is NaN and makes the sum NaN.
        /// </summary>
        protected virtual void CalculateBoxPadding()
        {
            if (Actions != null && Actions.Count > 0)
            {
                double rightPadding = 0;
                foreach (ActionBoxItem item in Actions)
                {
                    item.HorizontalAlignment = HorizontalAlignment.Right;
                    item.VerticalAlignment = VerticalAlignment.Center;
                    if (item.Margin == new Thickness())
                    {
                        item.Margin = new Thickness(1d, 0d, 3d, 0d);
                    }
                    item.Focusable = false;
                    if (item.Visibility != Visibility.Collapsed)
                    {
                        rightPadding += (item.Width + item.Margin.Right) + item.Margin.Left;
                    }
                }
                if (inputTextBox != null)
                {
                    inputTextBox.Padding = new Thickness(1d, 0d, rightPadding, 0d);
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no text box or it is disabled.
        /// </summary>
        public virtual void SetFocus()
        {
            if(inputTextBox != null && inputTextBox.IsEnabled)
            {
                inputTextBox.Focus();
            }
        }

        /// <summary>
        /// Empty in this class; subclasses override it to react to keys pressed in the text box.
        /// </summary>
        protected virtual void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {

        }

        protected virtual void InputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The base implementation accepts everything, so the rollback in InputTextBox_TextChanged
        /// only happens in subclasses that override this.
        /// </summary>
        protected virtual bool IsValidInput()
        {
            return true;
        }

        protected virtual void RefreshText()
        {

        }

        /// <summary>
        /// Runs only when Actions holds exactly one item, that item is an ActionBoxItem with a
        /// command, and CanExecute allows it; with several actions it does nothing.
        /// </summary>
        protected virtual void ExecuteActionCommand()
        {
            if (Actions != null && Actions.Count == 1)
            {
                if (Actions[0] is ActionBoxItem action)
                {
                    if (action.Command != null && action.Command.CanExecute(action.CommandParameter))
                    {
                        action.Command.Execute(action.CommandParameter);
                    }
                }
            }
        }
    }
}
