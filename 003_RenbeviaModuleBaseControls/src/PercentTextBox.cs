/*
 * Edits a non-nullable percentage in the same culture-aware way as the nullable box. Value is
 * formatted with "P" in a culture copy that has a blank percent symbol and DecimalDigits
 * fractional places, and typed text is parsed back, range-checked and reformatted with the caret
 * restored. Empty text means zero rather than null, and negative values are formatted too. The
 * culture copy is made in the constructor, on Culture changes and when the control loads.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Controls;
using System.Threading;

namespace Renbevia.ModuleBase.Controls
{
    public class PercentTextBox : SpecializedTextBox
    {
        /// <summary>
        /// Shared by all conversions; ValueChangedHandler does nothing while it is null.
        /// </summary>
        protected CultureInfo numberCulture;

        protected const double defaultMinValue = 0;
        /// <summary>
        /// Also the divisor applied before "P" formatting, which multiplies by 100; the MaxValue
        /// property plays no part in display.
        /// </summary>
        protected const double defaultMaxValue = 100;
        protected const double defaultValue = 0;
        protected const int defaultDecimalDigits = 5;
        protected const NumberInputMode defaultInputMode = NumberInputMode.NumberAndFractions;

        public static readonly DependencyProperty ValueProperty
            = DependencyProperty.Register("Value", typeof(double),
                                       typeof(PercentTextBox),
                                       new PropertyMetadata(defaultValue, ValueChangedHandler));

        public static readonly DependencyProperty MinValueProperty
            = DependencyProperty.Register("MinValue", typeof(double),
                                       typeof(PercentTextBox),
                                       new PropertyMetadata(defaultMinValue));

        public static readonly DependencyProperty MaxValueProperty
            = DependencyProperty.Register("MaxValue", typeof(double),
                                       typeof(PercentTextBox),
                                       new PropertyMetadata(defaultMaxValue));

        public static readonly DependencyProperty InputModeProperty
            = DependencyProperty.Register("InputMode", typeof(NumberInputMode),
                                       typeof(PercentTextBox),
                                       new PropertyMetadata(defaultInputMode));

        public static readonly DependencyProperty CultureProperty
            = DependencyProperty.Register("Culture", typeof(string),
                                       typeof(PercentTextBox),
                                       new PropertyMetadata(Thread.CurrentThread.CurrentUICulture.Name, CultureChangedHandler));

        public static readonly DependencyProperty DecimalDigitsProperty
            = DependencyProperty.Register("DecimalDigits", typeof(int),
                                       typeof(PercentTextBox),
                                       new PropertyMetadata(defaultDecimalDigits));

        /// <summary>
        /// Built from whatever Culture and DecimalDigits hold at construction; values set later
        /// from markup are applied by the Loaded handler.
        /// </summary>
        public PercentTextBox()
            : base()
        {
            if (numberCulture == null)
            {
                numberCulture = new CultureInfo(Culture);
                numberCulture.NumberFormat.PercentSymbol = "";
                numberCulture.NumberFormat.PercentDecimalDigits = DecimalDigits;
            }
        }

        static PercentTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
               typeof(PercentTextBox), new FrameworkPropertyMetadata(typeof(PercentTextBox)));
        }

        /// <summary>
        /// The Loaded handler is attached here, once the template is applied, and not in the
        /// constructor.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Loaded += PercentTextBox_Loaded;
        }

        private void PercentTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (Culture != null)
            {
                double value = Value;
                numberCulture = new CultureInfo(Culture);
                numberCulture.NumberFormat.PercentSymbol = "";
                numberCulture.NumberFormat.PercentDecimalDigits = DecimalDigits;
                // Unlike the nullable box, every value is shown here, negatives included.
                this.Text = (value / defaultMaxValue).ToString("P", numberCulture).Trim();
            }
        }

        /// <summary>
        /// Base key handling runs first. In fraction mode the keypad decimal key is then marked
        /// handled and the caret jumps to just after the separator, for example to position 3 in
        /// "12.50000" with five digits.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if ((InputMode == NumberInputMode.NumberAndFractions) && (e.Key == Key.Decimal))
            {
                e.Handled = true;
                this.Select(Math.Max(Text.Length - numberCulture.NumberFormat.PercentDecimalDigits, 0), 0);
            }
        }

        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Redraws Text for every new Value once the culture copy exists; with five digits, 12.5
        /// shows as 12.50000.
        /// </summary>
        private static void ValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PercentTextBox target = ((PercentTextBox)d);
            if (target.numberCulture != null)
            {
                target.Text = ((double)e.NewValue / defaultMaxValue).ToString("P", target.numberCulture).Trim();
            }
        }

        public double MinValue
        {
            get
            {
                return (double)GetValue(MinValueProperty);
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
                return (double)GetValue(MaxValueProperty);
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
                return (string)GetValue(CultureProperty);
            }
            set
            {
                SetValue(CultureProperty, value);
            }
        }

        /// <summary>
        /// A null culture name is ignored; otherwise the culture copy is rebuilt with the current
        /// DecimalDigits and the current Value is redrawn.
        /// </summary>
        private static void CultureChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PercentTextBox target = ((PercentTextBox)d);
            if (e.NewValue != null)
            {
                string newCultureString = e.NewValue.ToString();
                double value = target.Value;
                CultureInfo cultureInfo = new CultureInfo(newCultureString);
                cultureInfo.NumberFormat.PercentSymbol = "";
                cultureInfo.NumberFormat.PercentDecimalDigits = target.DecimalDigits;
                target.numberCulture = cultureInfo;
                target.Text = (value / defaultMaxValue).ToString("P", target.numberCulture).Trim();
            }
        }

        public int DecimalDigits
        {
            get
            {
                return (int)GetValue(DecimalDigitsProperty);
            }
            set
            {
                SetValue(DecimalDigitsProperty, value);
            }
        }

        /// <summary>
        /// Parses the typed text into Value and rewrites it in canonical form. It returns false
        /// when the text does not parse or lies outside MinValue to MaxValue.
        /// </summary>
        protected override bool IsValidInput()
        {
            string text = Text;
            double number;
            NumberStyles styles = NumberStyles.AllowDecimalPoint;

            string replacedText = text.Replace(numberCulture.NumberFormat.PercentGroupSeparator, "");
            int startFromRight = GetSelectionStartFromRight();

            // Clearing the box sets Value to zero and shows the formatted zero, such as 0.00000,
            // instead of leaving the box empty. The caret is not restored on this path.
            if (replacedText.Trim().Length == 0)
            {
                number = 0;
                Value = number;
                Text = (number / defaultMaxValue).ToString("P", numberCulture).Trim();
                return true;
            }
            else
            {
                if (InputMode == NumberInputMode.NumberAndFractions)
                {
                    if (double.TryParse(replacedText, styles, numberCulture, out number))
                    {
                        // Truncates to the fractional digit count; the 0.001 nudge covers products
                        // that land just below a whole number. With three digits, 4.1239 gives
                        // 4123.9 plus 0.001, floored to 4123, then 4.123.
                        number = Math.Floor(number * Math.Pow(10, numberCulture.NumberFormat.PercentDecimalDigits) + 0.001) / Math.Pow(10, numberCulture.NumberFormat.PercentDecimalDigits);
                        if (number > MaxValue || number < MinValue)
                            return false;

                        // Setting Value already reformats the text through ValueChangedHandler;
                        // the text is then set again and the caret restored relative to the
                        // decimal part.
                        Value = number;
                        Text = (number / defaultMaxValue).ToString("P", numberCulture).Trim();
                        SetSelectionStartFromRight(startFromRight);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (InputMode == NumberInputMode.AddOnRightEnd)
                {
                    // Shifting mode drops the separator and reads the digits as a whole number
                    // scaled down, so with two digits "1.234" becomes 1234 and then 12.34.
                    replacedText = replacedText.Replace(numberCulture.NumberFormat.PercentDecimalSeparator, "");
                    if (double.TryParse(replacedText, styles, numberCulture, out number))
                    {
                        number = number / Math.Pow(10, numberCulture.NumberFormat.PercentDecimalDigits);
                        if (number > MaxValue || number < MinValue)
                            return false;

                        Value = number;
                        Text = (number / defaultMaxValue).ToString("P", numberCulture).Trim();
                        SetSelectionStartFromRight(startFromRight);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // Reached only for an input mode this method does not handle.
                return false;
            }
        }

        /// <summary>
        /// Caret distance from the end, adjusted for the fractional digits the reformatted text
        /// will have, and consumed by SetSelectionStartFromRight. With two digits, "5.1" with the
        /// caret at the end gives offset -1 and a result of 1, so in "5.10" the caret returns to 3,
        /// after the 1.
        /// </summary>
        protected int GetSelectionStartFromRight()
        {
            int offset = 0;
            if (Text.Contains(numberCulture.NumberFormat.PercentDecimalSeparator))
            {
                if (InputMode == NumberInputMode.NumberAndFractions)
                    offset = Text.Length - numberCulture.NumberFormat.PercentDecimalSeparator.Length - numberCulture.NumberFormat.PercentDecimalDigits - Text.LastIndexOf(numberCulture.NumberFormat.PercentDecimalSeparator);

                return Text.Length - SelectionStart - offset;
            }

            // With no separator typed yet, the separator and the full set of fractional digits
            // that formatting adds are counted in.
            if (InputMode == NumberInputMode.NumberAndFractions)
                return numberCulture.NumberFormat.PercentDecimalDigits + numberCulture.NumberFormat.PercentDecimalSeparator.Length + Text.Length - SelectionStart;

            return Text.Length - SelectionStart;
        }

        protected void SetSelectionStartFromRight(int startFromRight)
        {
            // Clamped so that a saved distance longer than the new text puts the caret at the
            // start.
            this.SelectionStart = Math.Max(Text.Length - startFromRight, 0);
        }
    }
}
