/*
 * Integer entry box: typed text lives in the template's inner text box, is parsed to a nullable
 * long, and is committed to Value on Enter or when focus leaves. Changes to Value are written back
 * into the text. IsValidInput limits the text to digits and hyphens, reduces hyphens to at most
 * one leading sign, and rejects that sign unless AllowNegativeValues is set. ValueChangedHandler
 * and IsValidInput share the valueCheck flag, so text written from Value skips that filtering. F5
 * runs the base action command.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    public class ActionsIntegerBox : ActionsBox
    {
        /// <summary>
        /// Anchored pattern: the whole text may hold only digits and '-', in any order and count;
        /// where the sign may sit is settled later in IsValidInput.
        /// </summary>
        private static Regex validCharacters = new Regex(@"^[0-9\-]*$");

        /// <summary>
        /// Two-way by default and pushed to the source on every change; null stands for an empty
        /// box.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(long?), typeof(ActionsIntegerBox),
            new FrameworkPropertyMetadata((long?)null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, new PropertyChangedCallback(ValueChangedHandler), new CoerceValueCallback(CoerceValueCallbackHandler), false, UpdateSourceTrigger.PropertyChanged));
        public static readonly DependencyProperty AllowNegativeValuesProperty = DependencyProperty.Register("AllowNegativeValues", typeof(bool), typeof(ActionsIntegerBox), new PropertyMetadata(false));

        /// <summary>
        /// False only while ValueChangedHandler writes Value into the text, so IsValidInput accepts
        /// that text without filtering it.
        /// </summary>
        private bool valueCheck = true;

        static ActionsIntegerBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionsIntegerBox), new FrameworkPropertyMetadata(typeof(ActionsIntegerBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A null Value leaves whatever text the template's box already holds.
            if (Value != null)
            {
                RefreshText();
            }
        }


        public long? Value
        {
            get { return (long?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Every value passes through unchanged; no clamping or sign check happens here.
        /// </summary>
        private static object CoerceValueCallbackHandler(DependencyObject d, object baseValue)
        {
            return baseValue;
        }

        private static void ValueChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                ((ActionsIntegerBox)source).valueCheck = false;
                ((ActionsIntegerBox)source).RefreshText();
                ((ActionsIntegerBox)source).valueCheck = true;
                // A cleared Value is pushed to the binding source explicitly, so the source also
                // receives null.
                if (e.NewValue == null)
                    ((ActionsIntegerBox)source).UpdateValueSource();
            }
        }

        public bool AllowNegativeValues
        {
            get { return (bool)GetValue(AllowNegativeValuesProperty); }
            set { SetValue(AllowNegativeValuesProperty, value); }
        }

        protected override void ActionsTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            base.ActionsTextBox_Loaded(sender, e);
        }

        protected override void InputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (inputTextBox != null)
            {
                // Empty text clears Value. If parsing fails below, as with a lone "-" or a number
                // outside the long range such as 9223372036854775808, Value stays unchanged and
                // the input is marked invalid.
                if (inputTextBox.Text.Length == 0)
                {
                    // reset value
                    SetCurrentValue(ValueProperty, null);
                    return;
                }

                long newValue = default;
                if (long.TryParse(inputTextBox.Text, out newValue))
                {
                    if (newValue != Value)
                    {
                        SetCurrentValue(ValueProperty, newValue);
                    }
                    return;
                }
                SetCurrentValue(ActionsBox.IsValueValidProperty, false);
            }
        }



        protected override void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        var val = ConvertTextToValue(inputTextBox.Text);
                        // Value is committed only when the parsed value differs and either parsing
                        // succeeded or the text is blank, which clears Value. Unparseable text was
                        // already flagged invalid by ConvertTextToValue and keeps the old Value.
                        // Unlike losing focus, Enter also pushes to the binding source.
                        if (val != Value && (val != null || string.IsNullOrWhiteSpace(inputTextBox.Text)))
                        {
                            SetCurrentValue(ValueProperty, val);
                            UpdateValueSource();
                        }
                        break;
                    }

                case Key.F5:
                    {
                        ExecuteActionCommand();
                        break;
                    }
            }
        }

        protected override void RefreshText()
        {
            if (inputTextBox != null)
            {
                inputTextBox.Text = Value == null ? string.Empty : Value.ToString();
            }
        }

        protected override bool IsValidInput()
        {
            //Any of the values used in the key handling may raise an invalid binding because the current data doesn't match to the allowed values.
            if (!valueCheck)
                return true;

            if (inputTextBox == null ||
                inputTextBox.Text.Length == 0)
                return true;

            if (!validCharacters.IsMatch(inputTextBox.Text)) return false;

            // With an odd hyphen count, one leading sign is kept: "12-3" becomes "-123", while
            // "-5" stays as it is. With an even count, all hyphens are removed, so "--5" becomes
            // "5". Any rewritten text puts the caret at the end.
            if (inputTextBox.Text.Count(p => p == '-') % 2 == 1) // front check for valid '-' input
            {
                if (inputTextBox.Text.LastIndexOf("-") > 0) //if a '-' is not the first char move it to front
                {
                    inputTextBox.Text = "-" + inputTextBox.Text.Replace("-", "");
                    inputTextBox.Select(inputTextBox.Text.Length, 0);
                }
            }
            else //no front '-' --> remove all
            {
                inputTextBox.Text = inputTextBox.Text.Replace("-", "");
                inputTextBox.Select(inputTextBox.Text.Length, 0);
            }

            // This check runs after normalization, so with negatives disallowed, "5-" first
            // becomes "-5" and is then rejected.
            if (!AllowNegativeValues)
                if (inputTextBox.Text.Contains('-')) return false;
            return true;
        }

        /// <summary>
        /// Blank or whitespace text yields null without flagging anything; other unparseable text
        /// yields null and sets IsValueValid to false as a side effect.
        /// </summary>
        private long? ConvertTextToValue(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;


            long val = default;
            if (long.TryParse(text, out val))
            {
                return val;
            }
            SetCurrentValue(ActionsBox.IsValueValidProperty, false);
            return null;
        }

        private void UpdateValueSource()
        {
            // If Value has no binding, nothing is pushed.
            var exp = GetBindingExpression(ValueProperty);
            if (exp != null)
                exp.UpdateSource();
        }
    }
}
