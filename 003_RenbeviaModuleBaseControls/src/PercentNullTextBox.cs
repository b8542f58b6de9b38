/*
 * Edits a nullable percentage, showing Value as text in a copy of the chosen culture whose percent
 * symbol is blank and whose percent decimal digits equal DecimalDigits. Text flows into Value
 * through IsValidInput, which parses, truncates or shifts, range-checks and rewrites the text in
 * canonical form, restoring the caret relative to the decimal part. Value flows back into Text
 * through ValueChangedHandler, and empty text means a null Value. The culture copy is built by the
 * constructor, the Culture change handler and the Loaded handler, while mouse and keyboard
 * handlers decide how the content is selected on focus.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Controls;
using System.Threading;

namespace Renbevia.ModuleBase.Controls
{
    public class PercentNullTextBox : SpecializedTextBox
    {
        /// <summary>
        /// Formatting and parsing culture shared by every conversion; ValueChangedHandler does
        /// nothing while it is null.
        /// </summary>
        protected CultureInfo NumberCulture;

        protected const double DefaultMinValue = 0;
        /// <summary>
        /// DefaultMaxValue is also the divisor applied before "P" formatting, because "P"
        /// multiplies by 100. A Value of 12.5 is formatted from 0.125 and shows as 12.50000 with
        /// five digits in an en-US style culture; the MaxValue property plays no part in display.
        /// </summary>
        protected const double DefaultMaxValue = 100;
        protected static double? DefaultValue = null;
        protected const int DefaultDecimalDigits = 5;
        protected const bool DefaultSelectOnFocus = true;
        protected const NumberInputMode DefaultInputMode = NumberInputMode.NumberAndFractions;

        /// <summary>
        /// Focus bookkeeping: isMouseFocus marks a mouse press that will give focus, and
        /// selectionRequested tells the following button release to select all.
        /// </summary>
        private bool selectionRequested = false;
        private bool isMouseFocus = false;

        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(double?),
                                       typeof(PercentNullTextBox),
                                       new PropertyMetadata(DefaultValue, ValueChangedHandler));

        public static readonly DependencyProperty MinValueProperty
            = DependencyProperty.Register("MinValue", typeof(double),
                                       typeof(PercentNullTextBox),
                                       new PropertyMetadata(DefaultMinValue));

        public static readonly DependencyProperty MaxValueProperty
            = DependencyProperty.Register("MaxValue", typeof(double),
                                       typeof(PercentNullTextBox),
                                       new PropertyMetadata(DefaultMaxValue));

        public static readonly DependencyProperty InputModeProperty
            = DependencyProperty.Register("InputMode", typeof(NumberInputMode),
                                       typeof(PercentNullTextBox),
                                       new PropertyMetadata(DefaultInputMode));

        /// <summary>
        /// The default culture name is read from the current thread once, when the property is
        /// registered, and is then shared by all instances.
        /// </summary>
        public static readonly DependencyProperty CultureProperty
            = DependencyProperty.Register("Culture", typeof(string),
                                       typeof(PercentNullTextBox),
                                       new PropertyMetadata(Thread.CurrentThread.CurrentUICulture.Name, CultureChangedHandler));

        public static readonly DependencyProperty DecimalDigitsProperty
            = DependencyProperty.Register("DecimalDigits", typeof(int),
                                       typeof(PercentNullTextBox),
                                       new PropertyMetadata(DefaultDecimalDigits));

        protected override bool IsValidInput()
        {
            // Before initialization finishes the text is accepted as it is, so text assigned while
            // the element is being built is not parsed or rewritten.
            if (!this.IsInitialized)
                return true;

            string text = Text;
            double? number;
            NumberStyles styles = NumberStyles.AllowDecimalPoint;
            // Group separators are stripped because the parse below allows only a decimal point,
            // with no thousands separators and no sign, so text with a minus never parses.
            string modifiedValue = text.Replace(NumberCulture.NumberFormat.PercentGroupSeparator, "");
            // The caret distance is taken from the text as typed, before it is reformatted.
            int startFromRight = GetSelectionStartFromRight();

            // Empty or whitespace-only input clears Value to null and blanks the text.
            if (modifiedValue.Trim().Length == 0)
            {
                Value = null;
                Text = "";
                return true;
            }
            else
            {
                double _number;
                switch (InputMode)
                {
                    case NumberInputMode.NumberAndFractions:
                        if (double.TryParse(modifiedValue, styles, NumberCulture, out _number))
                        {
                            number = _number;
                            // Truncates to PercentDecimalDigits places; the 0.001 nudge stops a
                            // product that lands just below a whole number from losing a unit.
                            // With two digits, 12.349 gives 1234.9 plus 0.001, floored to 1234,
                            // then 12.34.
                            number = Math.Floor(number.Value * Convert.ToInt64(Math.Pow(10, NumberCulture.NumberFormat.PercentDecimalDigits)) + 0.001) / Convert.ToInt64(Math.Pow(10, NumberCulture.NumberFormat.PercentDecimalDigits));
                            // Out-of-range input is rejected without touching Value or Text.
                            if (number > MaxValue || number < MinValue)
                                return false;

                            // Assigning Value already reformats the text through
                            // ValueChangedHandler; the explicit Text assignment and the caret
                            // restore follow it.
                            Value = number;
                            Text = (number.Value / DefaultMaxValue).ToString("P", NumberCulture).Trim();
                            SetSelectionStartFromRight(startFromRight);
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    case NumberInputMode.AddOnRightEnd:
                        // In this mode the decimal separator is ignored and digits shift in from
                        // the right. With two digits, "12.345" (a digit typed after 12.34) becomes
                        // 12345, divided by 100 to 123.45.
                        modifiedValue = modifiedValue.Replace(NumberCulture.NumberFormat.PercentDecimalSeparator, "");
                        if (double.TryParse(modifiedValue, styles, NumberCulture, out _number))
                        {
                            number = _number;
                            number = number / Math.Pow(10, NumberCulture.NumberFormat.PercentDecimalDigits);
                            if (number > MaxValue || number < MinValue)
                                return false;

                            Value = number;
                            Text = (number.Value / DefaultMaxValue).ToString("P", NumberCulture).Trim();
                            SetSelectionStartFromRight(startFromRight);
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    default:
                        // Any other input mode rejects all non-empty text.
                        return false;
                }
            }
        }

        /// <summary>
        /// Returns the caret's distance from the end of the text as it will be after reformatting,
        /// which pads the fractional part to exactly PercentDecimalDigits digits. With two digits
        /// and ".", text "12.3" with the caret at 4 gives offset -1 and a result of 1, so in
        /// "12.30" the caret returns to 4, after the 3.
        /// </summary>
        protected int GetSelectionStartFromRight()
        {
            int offset = 0;
            if (Text.Contains(NumberCulture.NumberFormat.PercentDecimalSeparator))
            {
                // offset is how many more fractional digits the text has than the formatted form
                // will have; it is negative when digits are missing.
                if (InputMode == NumberInputMode.NumberAndFractions)
                    offset = Text.Length - NumberCulture.NumberFormat.PercentDecimalSeparator.Length - NumberCulture.NumberFormat.PercentDecimalDigits - Text.LastIndexOf(NumberCulture.NumberFormat.PercentDecimalSeparator, StringComparison.InvariantCultureIgnoreCase);

                return Text.Length - SelectionStart - offset;
            }

            // With no separator yet, the separator and the fractional digits that formatting will
            // append are added in: "123" with the caret at 3 gives 2 + 1 + 3 - 3 = 3, so in
            // "123.00" the caret lands after "123".
            if (InputMode == NumberInputMode.NumberAndFractions)
                return NumberCulture.NumberFormat.PercentDecimalDigits + NumberCulture.NumberFormat.PercentDecimalSeparator.Length + Text.Length - SelectionStart;

            // In shifting mode the plain distance from the end is kept.
            return Text.Length - SelectionStart;
        }

        protected void SetSelectionStartFromRight(int startFromRight)
        {
            // Clamped at zero for when the new text is shorter than the saved distance.
            this.SelectionStart = Math.Max(Text.Length - startFromRight, 0);
        }

        /// <summary>
        /// Culture and DecimalDigits still hold their defaults here when markup sets them
        /// afterwards, so the Loaded handler builds the culture again.
        /// </summary>
        public PercentNullTextBox()
        {
            if (NumberCulture == null)
            {
                NumberCulture = new CultureInfo(Culture);
                NumberCulture.NumberFormat.PercentSymbol = "";
                NumberCulture.NumberFormat.PercentDecimalDigits = DecimalDigits;
            }

            SubscribeToEvents();
        }

        static PercentNullTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
               typeof(PercentNullTextBox), new FrameworkPropertyMetadata(typeof(PercentNullTextBox)));
        }

        public double? Value
        {
            get
            {
                return (double?)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Only non-negative values are shown; null or negative values blank the text. Nothing
        /// happens until the culture copy exists.
        /// </summary>
        public static void ValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PercentNullTextBox target = (PercentNullTextBox)d;
            if (target.NumberCulture != null)
            {
                if (e.NewValue != null && ((double?)e.NewValue).HasValue && (double?)e.NewValue >= 0)
                {
                    target.Text = ((double)e.NewValue / DefaultMaxValue).ToString("P", target.NumberCulture).Trim();
                }
                else
                {
                    target.Text = "";
                }
            }
        }

        public double MinValue
        {
            get
            {
                return Convert.ToDouble(GetValue(MinValueProperty));
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        public double MaxValue
        {
            get
            {
                return Convert.ToDouble(GetValue(MaxValueProperty));
            }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }

        public NumberInputMode InputMode
        {
            get
            {
                return (NumberInputMode)GetValue(InputModeProperty);
            }
            set
            {
                SetValue(InputModeProperty, value);
            }
        }

        public string Culture
        {
            get
            {
                return Convert.ToString(GetValue(CultureProperty));
            }
            set
            {
                SetValue(CultureProperty, value);
            }
        }

        /// <summary>
        /// Rebuilds the culture copy with the current DecimalDigits and redraws the current Value.
        /// DecimalDigits has no change handler of its own, so a new digit count takes effect only
        /// when the culture is rebuilt here, in the constructor or on Loaded.
        /// </summary>
        protected static void CultureChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PercentNullTextBox target = (PercentNullTextBox)d;
            string newCultureString = Convert.ToString(e.NewValue);
            double? value = target.Value;
            CultureInfo cultureInfo = new CultureInfo(newCultureString);
            cultureInfo.NumberFormat.PercentSymbol = "";
            cultureInfo.NumberFormat.PercentDecimalDigits = target.DecimalDigits;
            target.NumberCulture = cultureInfo;
            if (value != null)
            {
                target.Text = (Convert.ToDouble(value) / DefaultMaxValue).ToString("P", target.NumberCulture).Trim();
            }
            else
            {
                target.Text = "";
            }
        }

        public int DecimalDigits
        {
            get
            {
                return Convert.ToInt32(GetValue(DecimalDigitsProperty));
            }
            set
            {
                SetValue(DecimalDigitsProperty, value);
            }
        }

        /// <summary>
        /// Makes sure SubscribeToEvents attaches its handlers only once per instance.
        /// </summary>
        public bool EventsSubscribed;
        private void SubscribeToEvents()
        {
            if (EventsSubscribed)
                return;

            EventsSubscribed = true;

            GotFocus += PercentNullTextBox_GotFocus;
            PreviewMouseLeftButtonDown += PercentNullTextBox_PreviewMouseLeftButtonDown;
            PreviewMouseLeftButtonUp += PercentNullTextBox_PreviewMouseLeftButtonUp;

            Loaded += PercentNullTextBox_Loaded;
            KeyDown += PercentNullTextBox_KeyDown;
        }

        /// <summary>
        /// Keyboard focus selects everything at once. Focus from a mouse press instead clears the
        /// selection and leaves select-all to the button release, so the click's own caret
        /// placement happens first.
        /// </summary>
        private void PercentNullTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (SelectOnFocus)
            {
                if (isMouseFocus)
                {
                    isMouseFocus = false;
                    selectionRequested = true;

                    this.Select(0, 0);
                }
                else
                {
                    isMouseFocus = false;
                    this.SelectAll();
                }
            }
        }

        /// <summary>
        /// Runs before focus moves. A press counts as giving focus only when the box was not yet
        /// focused, so clicks inside an already focused box keep the normal caret behaviour.
        /// </summary>
        private void PercentNullTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            selectionRequested = false;
            if (!this.IsFocused)
            {
                isMouseFocus = true;
            }
        }

        /// <summary>
        /// Selects all on release only when the release follows a mouse focus and the user did not
        /// drag out a selection.
        /// </summary>
        private void PercentNullTextBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isMouseFocus = false;
            if (selectionRequested)
            {
                selectionRequested = false;
                if (SelectionLength == 0)
                {
                    this.SelectAll();
                }
            }
        }

        /// <summary>
        /// Rebuilds the culture copy from the final Culture and DecimalDigits values and redraws
        /// Value, using the same non-negative rule as ValueChangedHandler.
        /// </summary>
        private void PercentNullTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (Culture != null)
            {
                double? value = Value;
                NumberCulture = new CultureInfo(Culture);
                NumberCulture.NumberFormat.PercentSymbol = "";
                NumberCulture.NumberFormat.PercentDecimalDigits = DecimalDigits;
                if (value != null && value >= 0)
                    Text = (value.Value / DefaultMaxValue).ToString("P", NumberCulture).Trim();
                else
                    Text = "";
            }
        }

        /// <summary>
        /// In fraction mode the numeric keypad decimal key types nothing and instead moves the
        /// caret to just after the separator. For "12.50000" with five digits, the caret goes to 3,
        /// before the first fractional digit.
        /// </summary>
        private void PercentNullTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if ((InputMode == NumberInputMode.NumberAndFractions) && (e.Key == Key.Decimal))
            {
                e.Handled = true;
                Select(Math.Max(Text.Length - NumberCulture.NumberFormat.PercentDecimalDigits, 0), 0);
            }
        }
    }
}
