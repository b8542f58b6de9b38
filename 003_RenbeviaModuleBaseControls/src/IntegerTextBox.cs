/*
 * Restricts a text box to digits with an optional leading minus sign, and rewrites the text while
 * it is validated. IsValidInput moves or cancels minus signs, rejects negatives when they are not
 * allowed, and trims surplus leading zeros according to two flags. Where the caret was at the end
 * before a rewrite, it is kept at the end. Pressing Return pushes the Text binding to its source.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    public class IntegerTextBox : SpecializedTextBox
    {
        /// <summary>
        /// Allows only digits and minus signs, in any position; where the signs sit is sorted out
        /// further down.
        /// </summary>
        private static Regex validCharacters = new Regex(@"^[0-9\-]*$");

        protected const bool defaultSelectOnFocus = true;
        protected const bool defaultAllowLeadingZeros = true;
        protected const bool defaultAllowSingleZero = true;

        public static readonly DependencyProperty AllowNegativeValuesProperty
           = DependencyProperty.Register("AllowNegativeValues", typeof(bool),
                                       typeof(IntegerTextBox),
                                       new PropertyMetadata(false));

        public static readonly DependencyProperty AllowLeadingZerosProperty
           = DependencyProperty.Register("AllowLeadingZeros", typeof(bool),
                                       typeof(IntegerTextBox),
                                       new PropertyMetadata(defaultAllowLeadingZeros), null);

        public static readonly DependencyProperty AllowSingleZeroProperty
           = DependencyProperty.Register("AllowSingleZero", typeof(bool),
                                       typeof(IntegerTextBox),
                                       new PropertyMetadata(defaultAllowSingleZero), null);

        public IntegerTextBox()
            : base()
        { }

        static IntegerTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
               typeof(IntegerTextBox), new FrameworkPropertyMetadata(typeof(IntegerTextBox)));
        }

        public bool AllowNegativeValues
        {
            get
            {
                return (bool)GetValue(AllowNegativeValuesProperty);
            }
            set
            {
                SetValue(AllowNegativeValuesProperty, value);
            }
        }

        public bool AllowLeadingZeros
        {
            get
            {
                return (bool)GetValue(AllowLeadingZerosProperty);
            }
            set
            {
                SetValue(AllowLeadingZerosProperty, value);
            }
        }

        public bool AllowSingleZero
        {
            get
            {
                return (bool)GetValue(AllowSingleZeroProperty);
            }
            set
            {
                SetValue(AllowSingleZeroProperty, value);
            }
        }

        protected override bool IsValidInput()
        {
            // Empty text is accepted and stored as null rather than as an empty string.
            if (Text.Length == 0)
            {
                Text = null;
                return true;
            }

            if (!validCharacters.IsMatch(Text))
            {
                return false;
            }

            // An odd number of minus signs means negative. Any sign not alone in front is
            // gathered into one leading minus, so "5-" becomes "-5", and the caret moves to the
            // end. An even number cancels out, so "-5-" or "--5" becomes "5".
            if (Text.Count(p => p == '-') % 2 == 1)
            {
                if (Text.LastIndexOf("-") > 0)
                {
                    Text = "-" + Text.Replace("-", "");
                    this.SelectionStart = Text.Length;
                }
            }
            else if (Text.Contains("-"))
            {
                Text = Text.Replace("-", "");
                this.SelectionStart = Text.Length;
            }

            // Checked after the signs are normalised, so what is rejected here is a single leading
            // minus.
            if (!AllowNegativeValues && Text.Contains('-'))
            {
                return false;
            }

            // With AllowLeadingZeros off, "007" becomes "7", and "000" trims to nothing and is
            // kept as "0" only when AllowSingleZero is on. A signed value such as "-007" does not
            // start with zeros and passes unchanged.
            if (!AllowLeadingZeros)
            {
                if (Text.StartsWith("00"))
                {
                    var trimmed = Text.TrimStart('0');
                    if (trimmed.Length == 0 && AllowSingleZero)
                        trimmed = "0";

                    // The caret stays at the end only if it was there before the trim; otherwise
                    // the text is replaced and the caret is left where the text box puts it.
                    if (this.SelectionStart == Text.Length)
                    {
                        this.Text = trimmed;
                        this.SelectionStart = Text.Length;
                    }
                    else
                        this.Text = trimmed;
                }

                // Without single zeros, any leading zero is stripped as well, so "05" becomes "5"
                // and "0" becomes empty.
                if (!AllowSingleZero && Text.StartsWith("0"))
                {
                    this.Text = Text.TrimStart('0');
                    this.SelectionStart = Text.Length;
                }

            }
            return true;
        }

        /// <summary>
        /// Return commits the typed text to the bound source at once and skips the base key
        /// handling; other keys go through normally.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                BindingExpression binding = GetBindingExpression(TextBox.TextProperty);
                if (binding != null)
                {
                    binding.UpdateSource();
                }
                return;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }
    }
}
