/*
 * Numeric spinner for a nullable int: a templated text box plus up and down buttons, bounded by
 * Minimum and Maximum and stepped by Increment. Typed text goes through InputTextBox_TextChanged
 * and IsValidInput, which sorts out minus signs, rejects leading zeros and parses the number into
 * inputValue. Text that passes is saved in savedText and pushed into Value, and text that fails is
 * reverted to savedText. Buttons, arrow and page keys and the mouse wheel change Value directly,
 * and ValueChangedHandler writes it back to the text through SetNewValue. Validate both checks a
 * number against the bounds and enables or disables the buttons, so every path that validates also
 * refreshes them.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    [TemplatePart(Name = PART_TextBox, Type = typeof(SpecializedTextBox))]
    [TemplatePart(Name = PART_IncreaseButton, Type = typeof(Button))]
    [TemplatePart(Name = PART_DecreaseButton, Type = typeof(Button))]
    public class IntegerUpDown : Control
    {
        /// <summary>
        /// Matches digits and minus signs in any order, and also the empty string; where the minus
        /// goes is settled later in IsValidInput.
        /// </summary>
        private static Regex validCharacters = new Regex("^[0-9\\-]*$");

        private const string PART_TextBox = "PART_TextBox";

        private const string PART_IncreaseButton = "PART_IncreaseButton";

        private const string PART_DecreaseButton = "PART_DecreaseButton";

        /// <summary>
        /// Last text that passed IsValidInput; invalid edits are reverted to it.
        /// </summary>
        protected string savedText = string.Empty;

        protected int savedSelectionStart = 0;

        protected int savedSelectionLength = 0;

        /// <summary>
        /// Number parsed from the text by the last IsValidInput run, or null when the text was
        /// empty, unparsable or above Maximum. It stays set for a number below Minimum, so
        /// InputTextBox_LostFocus can still act on it.
        /// </summary>
        private int? inputValue;

        private SpecializedTextBox inputTextBox;

        private Button increaseButton;

        private Button decreaseButton;

        /// <summary>
        /// Registered without metadata, so it defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(IntegerUpDown), null);

        /// <summary>
        /// Binds two-way by default; every change runs ValueChangedHandler, which rewrites the
        /// text.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(IntegerUpDown), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChangedHandler));

        /// <summary>
        /// Defaults span the whole int range. If set to null, Validate rejects every number, the
        /// decrease button is disabled and Decrease takes no step.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int?), typeof(IntegerUpDown), new PropertyMetadata(int.MinValue, MinimumChangedHandler));

        /// <summary>
        /// Mirror of Minimum: null makes Validate reject every number, disables the increase button
        /// and stops Increase from stepping.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int?), typeof(IntegerUpDown), new PropertyMetadata(int.MaxValue, MaximumChangedHandler));

        /// <summary>
        /// Step per button click, arrow key or wheel notch; PageUp and PageDown use ten times this.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(1));

        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(IntegerUpDown), new PropertyMetadata(TextAlignment.Right));

        public static readonly DependencyProperty IsRequiredProperty = DependencyProperty.Register("IsRequired", typeof(RequiredMode), typeof(IntegerUpDown), new PropertyMetadata(RequiredMode.None));

        static IntegerUpDown()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(IntegerUpDown), new FrameworkPropertyMetadata(typeof(IntegerUpDown)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Loaded -= IntegerUpDown_Loaded;
            Loaded += IntegerUpDown_Loaded;
            inputTextBox = GetTemplateChild(PART_TextBox) as SpecializedTextBox;
            if (inputTextBox != null)
            {
                // Removing before adding keeps a single subscription when the template is applied
                // again or Loaded repeats the lookup.
                inputTextBox.TextChanged -= InputTextBox_TextChanged;
                inputTextBox.TextChanged += InputTextBox_TextChanged;
                inputTextBox.PreviewKeyDown -= InputTextBox_KeyDown;
                inputTextBox.PreviewKeyDown += InputTextBox_KeyDown;
                inputTextBox.MouseWheel -= InputTextBox_MouseWheel;
                inputTextBox.MouseWheel += InputTextBox_MouseWheel;
                inputTextBox.LostFocus -= InputTextBox_LostFocus;
                inputTextBox.LostFocus += InputTextBox_LostFocus;
            }
            increaseButton = GetTemplateChild(PART_IncreaseButton) as Button;
            if (increaseButton != null)
            {
                increaseButton.Click -= IncreaseButton_Click;
                increaseButton.Click += IncreaseButton_Click;
            }
            decreaseButton = GetTemplateChild(PART_DecreaseButton) as Button;
            if (decreaseButton != null)
            {
                decreaseButton.Click += DecreaseButton_Click;
            }
            // Pushes an already bound Value into the new text box and refreshes the button states.
            if (Value.HasValue)
            {
                SetNewValue(Value);
            }
        }

        /// <summary>
        /// Commits a typed number that differs from Value once focus leaves. Example with Minimum
        /// 10 and Value 20: typing 5 leaves inputValue 5 and Value unchanged, so here Validate
        /// fails and SetNewValue(Value) puts 20 back into the text. Empty or rejected text leaves
        /// inputValue null and nothing happens.
        /// </summary>
        private void InputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (inputValue.HasValue && inputValue != Value)
            {
                if (Validate(inputValue.Value))
                {
                    SetValue(ValueProperty, inputValue.Value);
                }
                else
                {
                    SetNewValue(Value);
                }
            }
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public int? Value
        {
            get => (int?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Null clears the text; any other value goes through SetNewValue, which rewrites the text
        /// in invariant culture. When SetNewValue sets Value to the same number again this callback
        /// is not re-entered, because dependency properties raise change callbacks only for a real
        /// change.
        /// </summary>
        private static void ValueChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is IntegerUpDown self)
            {
                if (e.NewValue == null)
                {
                    if (self.Value.HasValue)
                    {
                        self.SetValue(ValueProperty, null);
                    }
                    if (self.inputTextBox != null)
                    {
                        self.inputTextBox.Text = string.Empty;
                    }
                }
                else
                {
                    self.SetNewValue(e.NewValue);
                }
            }
        }

        /// <summary>
        /// Checks val against both bounds and, when both buttons exist, enables each button only
        /// while the bound in its direction is not yet reached. Lifted nullable comparisons are
        /// false against a null bound. Example: Minimum 0, Maximum 10, val 10 returns true, enables
        /// decrease and disables increase.
        /// </summary>
        private bool Validate(int val)
        {
            if (increaseButton != null && decreaseButton != null)
            {
                increaseButton.IsEnabled = (val < Maximum) && Maximum.HasValue;
                decreaseButton.IsEnabled = (val > Minimum) && Minimum.HasValue;
            }
            return (val >= Minimum) && (val <= Maximum) && Minimum.HasValue && Maximum.HasValue;
        }

        /// <summary>
        /// Converts newVal to int; within range it sets Value and writes the invariant text, out of
        /// range it clears the text but keeps Value. Any exception is swallowed, leaving text and
        /// Value as they were.
        /// </summary>
        private void SetNewValue(object newVal)
        {
            try
            {
                int value = Convert.ToInt32(newVal);
                if (Validate(value))
                {
                    SetValue(ValueProperty, value);
                    if (inputTextBox != null)
                    {
                        inputTextBox.Text = value.ToString(CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    if (inputTextBox != null)
                    {
                        inputTextBox.Text = null;
                    }
                }
            }
            catch
            {
            }
        }

        public int? Minimum
        {
            get => (int?)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        /// <summary>
        /// Ignores null. Otherwise it re-checks the current text against the new bound, which
        /// refreshes inputValue, and when Value is set re-runs Validate to refresh the buttons.
        /// Value itself is not clamped to the new bound.
        /// </summary>
        private static void MinimumChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is IntegerUpDown self && e.NewValue != null && e.NewValue != e.OldValue)
            {
                try
                {
                    _ = Convert.ToInt32(e.NewValue);
                    self.IsValidInput();
                    if (self.Value.HasValue)
                    {
                        self.Validate(self.Value.Value);
                    }
                }
                catch (Exception)
                {
                    // If anything in the try block throws, the previous bound is restored, or null
                    // (the default of int?) when there was none.
                    if (e.OldValue == null)
                    {
                        self.Minimum = default;
                    }
                    else
                    {
                        self.Minimum = Convert.ToInt32(e.OldValue);
                    }
                }
            }
        }

        public int? Maximum
        {
            get => (int?)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// Same steps as MinimumChangedHandler, for the upper bound.
        /// </summary>
        private static void MaximumChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is IntegerUpDown self && e.NewValue != null && e.NewValue != e.OldValue)
            {
                try
                {
                    _ = Convert.ToInt32(e.NewValue);
                    self.IsValidInput();
                    if (self.Value.HasValue)
                    {
                        self.Validate(self.Value.Value);
                    }
                }
                catch (Exception)
                {
                    if (e.OldValue == null)
                    {
                        self.Maximum = default;
                    }
                    else
                    {
                        self.Maximum = Convert.ToInt32(e.OldValue);
                    }
                }
            }
        }

        public int Increment
        {
            get => (int)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public RequiredMode IsRequired
        {
            get => (RequiredMode)GetValue(IsRequiredProperty);
            set => SetValue(IsRequiredProperty, value);
        }

        /// <summary>
        /// Marks the click handled and steps up once; the mouse wheel calls this with null
        /// arguments, hence the null check.
        /// </summary>
        private void IncreaseButton_Click(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
            Increase(1);
        }

        /// <summary>
        /// A null Value starts at 0 clamped into the bounds: Minimum 5 gives 5, Maximum -3 gives
        /// -3. Otherwise the sum is done in long so int.MaxValue plus 1 cannot wrap. The step is
        /// taken only if it stays at or below a non-null Maximum, without clamping: Value 95,
        /// Increment 10, Maximum 100 stays 95.
        /// </summary>
        private void Increase(int factor = 1)
        {
            if (Value == null)
            {
                Value = Math.Min(Math.Max(0, Minimum ?? int.MinValue), Maximum ?? int.MaxValue);
                return;
            }
            long? val = (long?)Value + (long)Increment * factor;
            if (Maximum != null && (val <= Maximum))
            {
                SetValue(ValueProperty, (int?)val);
            }
        }

        private void DecreaseButton_Click(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
            Decrease(1);
        }

        /// <summary>
        /// Mirror of Increase: a null Value starts at 0 clamped into the bounds, so Maximum -5 with
        /// Minimum -10 gives -5, and a step is taken only if it stays at or above a non-null
        /// Minimum.
        /// </summary>
        private void Decrease(int factor = 1)
        {
            if (Value == null)
            {
                Value = Math.Max(Math.Min(0, Maximum ?? int.MaxValue), Minimum ?? int.MinValue);
                return;
            }
            long? val = (long?)Value - (long)Increment * factor;
            if (Minimum != null && (val >= Minimum))
            {
                SetValue(ValueProperty, (int?)val);
            }
        }

        private void IntegerUpDown_Loaded(object sender, RoutedEventArgs e)
        {
            //we need to re-read the inputTextBox here because
            //in the case of the contextMenu edit mode, the pop-up is the visual parent
            //not the control itself.
            if (inputTextBox == null)
            {
                inputTextBox = GetTemplateChild(PART_TextBox) as SpecializedTextBox;
                if (inputTextBox != null)
                {
                    inputTextBox.TextChanged -= InputTextBox_TextChanged;
                    inputTextBox.TextChanged += InputTextBox_TextChanged;
                    inputTextBox.PreviewKeyDown -= InputTextBox_KeyDown;
                    inputTextBox.PreviewKeyDown += InputTextBox_KeyDown;
                    inputTextBox.MouseWheel -= InputTextBox_MouseWheel;
                    inputTextBox.MouseWheel += InputTextBox_MouseWheel;
                    inputTextBox.LostFocus -= InputTextBox_LostFocus;
                    inputTextBox.LostFocus += InputTextBox_LostFocus;
                }
            }
            if (increaseButton == null)
            {
                increaseButton = GetTemplateChild(PART_IncreaseButton) as Button;
                if (increaseButton != null)
                {
                    increaseButton.Click -= IncreaseButton_Click;
                    increaseButton.Click += IncreaseButton_Click;
                }
            }
            if (decreaseButton == null)
            {
                decreaseButton = GetTemplateChild(PART_DecreaseButton) as Button;
                if (decreaseButton != null)
                {
                    decreaseButton.Click += DecreaseButton_Click;
                }
            }
            // As in OnApplyTemplate, writes the current Value into the text box and refreshes the
            // buttons.
            if (Value.HasValue)
            {
                SetNewValue(Value);
            }
        }

        /// <summary>
        /// Up and Down step by Increment, PageUp and PageDown by ten times it, none of them marking
        /// the key handled. Shift+Tab is handled here and moves focus to the previous element; a
        /// plain Tab and all other keys go on to the text box.
        /// </summary>
        private void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    Increase();
                    return;

                case Key.Down:
                    Decrease();
                    return;

                case Key.PageUp:
                    Increase(10);
                    return;

                case Key.PageDown:
                    Decrease(10);
                    return;

                case Key.Tab:
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.None)
                    {
                        e.Handled = true;
                        MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                    return;

                default:
                    return;
            }
        }

        /// <summary>
        /// Steps only while keyboard focus is inside this control, one Increment per event whatever
        /// the size of Delta; a zero Delta is consumed but changes nothing.
        /// </summary>
        private void InputTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!IsKeyboardFocusWithin)
            {
                return;
            }
            e.Handled = true;
            if (e.Delta > 0)
            {
                IncreaseButton_Click(null, null);
                return;
            }
            if (e.Delta < 0)
            {
                DecreaseButton_Click(null, null);
            }
        }

        /// <summary>
        /// Clears inputValue, then checks and normalises the text box contents. Returns true for
        /// empty text or a number inside the bounds; inputValue is set for any parseable number
        /// that is not above Maximum.
        /// </summary>
        private bool IsValidInput()
        {
            inputValue = null;

            if (inputTextBox == null)
            {
                return false;
            }
            // Empty text is valid and leaves inputValue null, which TextChanged turns into a null
            // Value.
            if (inputTextBox.Text.Length == 0)
            {
                inputTextBox.Text = string.Empty;
                return true;
            }
            if (!validCharacters.IsMatch(inputTextBox.Text))
            {
                return false;
            }
            // An odd count of minus signs makes the number negative wherever they were typed:
            // "12-" becomes "-12", and "-" alone stays "-". An even count removes them all, so
            // "--5" becomes "5". The text is rewritten only when it differs, and the caret moves
            // to the end.
            if ((from p in inputTextBox.Text
                 where p == '-'
                 select p).Count() % 2 == 1)
            {
                string text = inputTextBox.Text.Replace("-", "");
                if (text == string.Empty)
                {
                    inputTextBox.Text = "-";
                    inputTextBox.SelectionStart = inputTextBox.Text.Length;
                }
                else
                {
                    // Digits beyond the int range fail TryParse and the whole text is rejected.
                    if (int.TryParse(text, out int value))
                    {
                        value *= -1;
                        text = value.ToString(CultureInfo.InvariantCulture);
                        if (!inputTextBox.Text.Equals(text, StringComparison.InvariantCultureIgnoreCase))
                        {
                            inputTextBox.Text = text;
                        }
                        inputTextBox.SelectionStart = inputTextBox.Text.Length;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            else
            {
                // Parsing and printing back drops leading zeros, so "007" becomes "7".
                string text = inputTextBox.Text.Replace("-", "");
                if (int.TryParse(text, out int value))
                {
                    text = value.ToString(CultureInfo.InvariantCulture);
                    if (!inputTextBox.Text.Equals(text, StringComparison.InvariantCultureIgnoreCase))
                    {
                        inputTextBox.Text = text;
                    }
                    inputTextBox.SelectionStart = inputTextBox.Text.Length;
                }
                else
                {
                    return false;
                }
            }
            // With a non-negative Minimum any minus sign, a lone "-" included, is rejected.
            if ((Minimum >= 0) && inputTextBox.Text.Contains('-'))
            {
                return false;
            }
            if (inputTextBox.Text.StartsWith("00"))
            {
                return false;
            }
            if (inputTextBox.Text.StartsWith("0") && (inputTextBox.Text.Length > 1))
            {
                return false;
            }
            // A lone "-" parses as 0 here, so inputValue becomes 0 for it unless 0 is above
            // Maximum.
            if (!TryParseAndAcceptMinus(inputTextBox.Text, out int parsedValue))
            {
                return false;
            }
            if (Maximum.HasValue && (parsedValue > Maximum))
            {
                return false;
            }

            // Set before the Minimum check, so a number below Minimum still reaches inputValue
            // while the method returns false.
            inputValue = parsedValue;

            if (Minimum.HasValue && (parsedValue < Minimum))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Valid text becomes savedText and, when it differs from the invariant text of Value, is
        /// pushed into Value: empty text clears Value, and a number is set only if Validate accepts
        /// it. Invalid text is reverted only while inputValue is null; a number below Minimum stays
        /// in the box until focus leaves.
        /// </summary>
        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsValidInput())
            {
                savedText = inputTextBox.Text;
                if (Value?.ToString(CultureInfo.InvariantCulture) != savedText)
                {
                    if (string.IsNullOrEmpty(savedText))
                    {
                        inputValue = null;
                        SetValue(ValueProperty, null);
                    }
                    else
                    {
                        if (int.TryParse(savedText, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsedValue) && Validate(parsedValue))
                        {
                            inputValue = parsedValue;
                            SetValue(ValueProperty, parsedValue);
                        }
                    }
                }
            }
            else
            {
                if (inputTextBox != null && inputValue is null)
                {
                    // special edge case handling for two edge cases:

                    // 1st: the user added a character - 
                    // expected behavior we revert the text to the last valid input value (savedText)

                    // 2nd: the user removed a character 
                    // for example, clearing the contents of the textbox (savedText == string.Empty)
                    // we cheat here and do not revert the text to its last valid value
                    // but rather remove one character from the end of the text-string
                    // this is to avoid forcing the text-box to have an initial valid-value 
                    if (string.IsNullOrEmpty(savedText))
                    {
                        // Example: with savedText empty, typing "a" into the empty box fails the
                        // regex and the last character is cut, leaving the box empty again.
                        if (e.Changes.All(x => x.AddedLength >= 1))
                        {
                            inputTextBox.Text = inputTextBox.Text.Substring(0, inputTextBox.Text.Length - 1);
                            return;
                        }
                    }

                    // just restore the prior text value to revert the user's last change.
                    inputTextBox.Text = savedText;
                }
            }
        }

        /// <summary>
        /// Counts the text "-" as 0 so that it passes as valid input; anything else must parse as
        /// an invariant-culture int.
        /// </summary>
        private static bool TryParseAndAcceptMinus(string text, out int val)
        {
            if (text == "-")
            {
                val = 0;
                return true;
            }
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out val);
        }
    }
}
