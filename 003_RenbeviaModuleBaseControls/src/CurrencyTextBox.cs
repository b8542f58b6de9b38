/*
 * A text box for currency amounts, kept as a nullable double in Value and shown with the culture's
 * currency pattern but with its currency symbol removed. Typed text goes through IsValidInput,
 * which strips group separators, parses the number, truncates or shifts it to the culture's
 * decimal digits and range-checks it. It then writes Value, rewrites Text and restores the caret
 * by its distance from the right end. Sign keys and typed sign characters flip the sign of Value
 * instead of inserting text. MinValue and MaxValue changes also pull FallBackValue and Value into
 * range.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
	public class CurrencyTextBox : SpecializedTextBox
	{
		// ==========================================================================================
		// PROTECTED FIELDS

		protected CultureInfo numberCulture;
		/// <summary>
		/// While true, IsValidInput accepts at once; SwitchCulture sets it around its own Text
		/// assignment.
		/// </summary>
		protected Boolean avoidValidation = false;

		// ==========================================================================================
		// DEFAULT VALUES

		protected const Double defaultMinValue = 0.0;
		protected const Double defaultMaxValue = 99999999999.99;

		protected const Double defaultValue = 0.0;
		protected const Boolean defaultAllowNullValue = false;
		protected const Boolean defaultSelectOnFocus = true;
		protected const Boolean defaultDisplayZeroValue = true;

		protected const NumberInputMode defaultInputMode = NumberInputMode.NumberAndFractions;

		protected const Boolean autoCoerceValueDefaultValue = false;


		// ==========================================================================================
		// STATIC DEPENDENCY PROPERTIES

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
		  "Value",
		  typeof(Double?),
		  typeof(CurrencyTextBox),
		  new FrameworkPropertyMetadata(defaultValue,
									    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
									    new PropertyChangedCallback(ValueChangedHandler),
									    null,
									    false,
									    System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

		public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
			"MinValue",
			typeof(Double),
			typeof(CurrencyTextBox),
			new PropertyMetadata(Double.MinValue, new PropertyChangedCallback(MinValueChangedHandler)));

		public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
			"MaxValue",
			typeof(Double),
			typeof(CurrencyTextBox),
			new PropertyMetadata(Double.MaxValue, new PropertyChangedCallback(MaxValueChangedHandler)));

		public static readonly DependencyProperty CultureProperty = DependencyProperty.Register(
			"Culture",
			typeof(CultureInfo),
			typeof(CurrencyTextBox),
			new PropertyMetadata(null, new PropertyChangedCallback(CultureChangedHandler)));

		public static readonly DependencyProperty FallBackValueProperty = DependencyProperty.Register(
			"FallBackValue",
			typeof(Double),
			typeof(CurrencyTextBox),
			new PropertyMetadata(defaultValue), null);

		public static readonly DependencyProperty InputModeProperty = DependencyProperty.Register(
			"InputMode",
			typeof(NumberInputMode),
			typeof(CurrencyTextBox),
			new PropertyMetadata(defaultInputMode), null);

		public static readonly DependencyProperty AllowNullValueProperty = DependencyProperty.Register(
			"AllowNullValue",
			typeof(Boolean),
			typeof(CurrencyTextBox),
			new PropertyMetadata(defaultAllowNullValue, new PropertyChangedCallback(AllowNullValueChangedHandler)));

		public static readonly DependencyProperty DisplayZeroValueProperty = DependencyProperty.Register(
			"DisplayZeroValue",
			typeof(Boolean),
			typeof(CurrencyTextBox),
			new PropertyMetadata(defaultDisplayZeroValue, new PropertyChangedCallback(DisplayZeroValueChangedHandler)));


		// ==========================================================================================
		// CONSTRUCTORS

		public CurrencyTextBox() : base()
		{
			// Must run first: it fills numberCulture, which SwitchCulture and every later text
			// update read when formatting.
			InitNumberCultureWithUICulture();

			// Replaces the registered defaults Double.MinValue and Double.MaxValue as the
			// effective range, using SetCurrentValue, which changes the value without setting a
			// local value.
			SetCurrentValue(MinValueProperty, defaultMinValue);
			SetCurrentValue(MaxValueProperty, defaultMaxValue);
		}

		static CurrencyTextBox()
		{
			// Points the default style lookup at this type, so a theme style keyed on
			// CurrencyTextBox applies instead of the base text box style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CurrencyTextBox), new FrameworkPropertyMetadata(typeof(CurrencyTextBox)));
		}


		// ==========================================================================================
		// PROTECTED FUNCTIONS

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// The three keys below act only in NumberAndFractions mode.
			if (InputMode == NumberInputMode.NumberAndFractions)
			{
				if (e.Key == Key.Decimal || e.Key == Key.OemComma)
				{
					e.Handled = true;
					// Moves the caret to the start of the fraction instead of inserting a
					// separator. For "12.34" with two decimal digits it lands at index 3, right
					// after the point; Math.Max keeps it at 0 for short text.
					Select(Math.Max(Text.Length - numberCulture.NumberFormat.CurrencyDecimalDigits, 0), 0);
				}
				else if (e.Key == Key.Subtract || e.Key == Key.OemMinus)
				{
					// Steps Value down by one only if the result stays at or above MinValue; a
					// null Value is left alone, and the key is consumed either way.
					if (Value != null && Value - 1.0 >= MinValue) Value = Value - 1.0;
					e.Handled = true;
				}
				else if (e.Key == Key.Add || e.Key == Key.OemPlus)
				{
					if (Value != null && Value + 1.0 <= MaxValue) Value = Value + 1.0;
					e.Handled = true;
				}
			}
		}

		protected override Boolean IsValidInput()
		{
			if (avoidValidation) return true;

			string input = Text;

			int sign = 1; // set this to 1 when valid input was negative sign to delete the number included by the sign

			bool putTheCursorRightAfterNegativSign = false;

			System.Globalization.NumberStyles styles = NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowParentheses | NumberStyles.AllowDecimalPoint;
		
			// remove number group separator because parsing doesn't allow a group separator
			string group_number_sep_free = input;

			if (!string.IsNullOrEmpty(numberCulture.NumberFormat.CurrencyGroupSeparator))
				group_number_sep_free = input.Replace(numberCulture.NumberFormat.CurrencyGroupSeparator, "");

			// Captured before any rewriting so the caret can be restored relative to the right end
			// after Text is reformatted.
			int selectionStartFromRight = GetSelectionStartFromRight();

			// if an unbalanced parenthesis was deleted this string replace delets the single parenthesis
			if ((group_number_sep_free.Contains(")") && !group_number_sep_free.Contains("(")) ||
				(group_number_sep_free.Contains("(") && !group_number_sep_free.Contains(")")))
				group_number_sep_free = group_number_sep_free.Replace("(", "").Replace(")", "");


			// remark: the replace method searches for a substring; if it does not find one, the source string is returned.


			string group_number_sep_free_without_alone_sign = group_number_sep_free.Replace(numberCulture.NumberFormat.NegativeSign, "").Replace("(", "").Replace(")", "").Trim();

			// Clears the amount: Value becomes null when AllowNullValue is set, otherwise
			// FallBackValue. The caret then goes to the right end or just before the separator and
			// fraction.
			if (group_number_sep_free.Trim().Length == 0 || // empty string
				group_number_sep_free_without_alone_sign.Length == 0) // user input only a sign
			{
				SetCurrentValue(ValueProperty, AllowNullValue ? null : FallBackValue as Double?);

				UpdateTextToCurrentNumber();

				if (InputMode == NumberInputMode.AddOnRightEnd)
				{
					SetSelectionStartFromRight(0);
				}
				else if (InputMode == NumberInputMode.NumberAndFractions)
				{
					// With separator "." and two digits, the text "0.00" gets its caret at index 4
					// - 3 = 1, just left of the point.
					SetSelectionStartFromRight(numberCulture.NumberFormat.CurrencyDecimalDigits + numberCulture.NumberFormat.CurrencyDecimalSeparator.Length);
				}

				return true;
			}

			if (InputMode == NumberInputMode.NumberAndFractions)
			{
				Double newDef = 0;

				// On success the value is truncated, not rounded, to CurrencyDecimalDigits with
				// its sign kept. For example, 12.349 with two digits scales to 1234.9, floors to
				// 1234 and gives 12.34. The added 0.001 keeps 0.29, which scales to
				// 28.999999999999996, at 0.29.
				if (Double.TryParse(group_number_sep_free, styles, numberCulture, out newDef))
				{
					// negative zero specialcase
					if (newDef == 0)
					{
						// Parsing may drop the sign of zero, so a typed minus sign or parenthesis
						// turns the result back into negative zero to keep the sign visible.
						if (group_number_sep_free.Contains(numberCulture.NumberFormat.NegativeSign) || group_number_sep_free.Contains("("))
						{
							newDef = -0.0;
						}
					}

					// cut the value to the last cent, keeping its sign (a negative zero too)
					newDef = (newDef < 0 || 1 / newDef < 0 ? -sign : sign) * Math.Floor(Math.Abs(newDef) * Math.Pow(10, numberCulture.NumberFormat.CurrencyDecimalDigits) + 0.001) / Math.Pow(10, numberCulture.NumberFormat.CurrencyDecimalDigits);

					// A zero result is replaced by FallBackValue rather than rejected when the
					// allowed range excludes zero.
					if (newDef == 0)
					{
						// it is not possible to select a value of zero when the range of selectable numbers is not containing zero
						if ((MaxValue >= 0 && MinValue <= 0) == false)
						{							
							SetCurrentValue(ValueProperty, FallBackValue);

							UpdateTextToCurrentNumber();
							SetSelectionStartFromRight(selectionStartFromRight);

							return true;
						}
					}

					// Out-of-range input is rejected with false, and this method leaves Value and
					// Text unchanged.
					if (newDef > MaxValue) return false;
					if (newDef < MinValue) return false;

					SetCurrentValue(ValueProperty, newDef);

					UpdateTextToCurrentNumber();

					if (putTheCursorRightAfterNegativSign)
					{
						SelectNumericCurrencyPart();
					}
					else
					{
						// Restores the caret at the same distance from the right, so a caret left
						// of the separator keeps its place after group separators are reinserted.
						SetSelectionStartFromRight(selectionStartFromRight);
					}

					return true;
				}
			}
			else if (InputMode == NumberInputMode.AddOnRightEnd)
			{
				// remove decimal point
				if (!string.IsNullOrEmpty(numberCulture.NumberFormat.CurrencyDecimalSeparator))
					group_number_sep_free = group_number_sep_free.Replace(numberCulture.NumberFormat.CurrencyDecimalSeparator, "");

				Double newInt = 0;

				// Every digit is part of one integer whose last CurrencyDecimalDigits digits are
				// the fraction. "12.345" loses its separator, parses as 12345 and becomes 123.45
				// after division by 10^2, so new digits shift in from the right.
				if (Double.TryParse(group_number_sep_free, styles, numberCulture, out newInt))
				{
					// negative zero specialcase
					if (newInt == 0)
					{
						if (group_number_sep_free.Contains(numberCulture.NumberFormat.NegativeSign) || group_number_sep_free.Contains("("))
						{
							newInt = -0.0;
						}
					}

					newInt = sign * (newInt / Math.Pow(10, numberCulture.NumberFormat.CurrencyDecimalDigits));

					if (newInt == 0)
					{
						// it is not possible to select a value of zero when the range of selecteable numbers is not containing zero
						if ((MaxValue >= 0 && MinValue <= 0) == false)
						{
							SetCurrentValue(ValueProperty, FallBackValue);

							UpdateTextToCurrentNumber();
							// In this mode the caret goes to the right end, where the next digit
							// is appended.
							SetSelectionStartFromRight(0);

							return true;
						}
					}

					if (newInt > MaxValue) return false;
					if (newInt < MinValue) return false;

					SetCurrentValue(ValueProperty, newInt);

					UpdateTextToCurrentNumber();

					if (putTheCursorRightAfterNegativSign)
					{
						SelectNumericCurrencyPart();
					}
					else
					{
						SetSelectionStartFromRight(selectionStartFromRight);
					}

					return true;
				}
			}

			// Reached when parsing fails, which rejects the input.
			return false;
		}


		// ==========================================================================================
		// PUBLIC FUNCTIONS

		public Double? Value
		{
			get { return (Double?)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}
		private static void ValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CurrencyTextBox control = d as CurrencyTextBox;

			// Every Value change, whether from a binding or from this control, reformats Text.
			control.UpdateTextToCurrentNumber();
		}


		public Double MinValue
		{
			get { return (Double)GetValue(MinValueProperty); }
			set { SetValue(MinValueProperty, value); }
		}
		private static void MinValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CurrencyTextBox control = (CurrencyTextBox)d;

			Double minNewValue = (Double)e.NewValue;
	
			// FallBackValue is first lifted to the new minimum, and then a Value below it is
			// replaced by that fallback. With Value 2, FallBackValue 0 and a new MinValue of 5,
			// both become 5. A null Value stays null.
			Double? val = control.Value;

			// update fallback value
			if (control.FallBackValue < minNewValue)
			{
				control.FallBackValue = minNewValue;
			}

			// update value
			if (val != null)
			{
				if (val < minNewValue)
				{
					control.SetCurrentValue(ValueProperty, control.FallBackValue);
					control.UpdateTextToCurrentNumber();
				}
			}
		}

		public Double MaxValue
		{
			get { return (Double)GetValue(MaxValueProperty); }
			set { SetValue(MaxValueProperty, value); }
		}
		private static void MaxValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CurrencyTextBox control = d as CurrencyTextBox;

			Double maxNewValue = (Double)e.NewValue;
			// Mirrors the minimum handler: FallBackValue is lowered to the new maximum, and a
			// larger Value is replaced by it.
			Double? val = control.Value;

			// update fallback value
			if (control.FallBackValue > maxNewValue)
			{
				control.FallBackValue = maxNewValue;
			}

			// update value
			if (val != null)
			{
				if (val > maxNewValue)
				{
					control.SetCurrentValue(ValueProperty, control.FallBackValue);
					control.UpdateTextToCurrentNumber();
				}
			}
		}

		public CultureInfo Culture
		{
			get { return (CultureInfo)GetValue(CultureProperty); }
			set { SetValue(CultureProperty, value); }
		}

		protected static void CultureChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CurrencyTextBox nb = (CurrencyTextBox)d;

			// A null Culture falls back to the thread's current UI culture.
			if (e.NewValue == null)
				nb.InitNumberCultureWithUICulture();
			else
				nb.SwitchCulture((CultureInfo)e.NewValue);
		}


		public Double FallBackValue
		{
			get { return (Double)GetValue(FallBackValueProperty); }
			set { SetValue(FallBackValueProperty, value); }
		}

		public NumberInputMode InputMode
		{
			get { return (NumberInputMode)GetValue(InputModeProperty); }
			set { SetValue(InputModeProperty, value); }
		}

		public Boolean AllowNullValue
		{
			get { return (Boolean)GetValue(AllowNullValueProperty); }
			set { SetValue(AllowNullValueProperty, value); }
		}
		private static void AllowNullValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CurrencyTextBox control = d as CurrencyTextBox;

			control.UpdateTextToCurrentNumber();
		}

		public Boolean DisplayZeroValue
		{
			get { return (Boolean)GetValue(DisplayZeroValueProperty); }
			set { SetValue(DisplayZeroValueProperty, value); }
		}
		private static void DisplayZeroValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CurrencyTextBox control = d as CurrencyTextBox;

			control.UpdateTextToCurrentNumber();
		}


		// ==========================================================================================
		// private FUNCTIONS

		void SwitchCulture(CultureInfo newSourceCulture)
		{
			double? val = this.Value;

			// Cloned so the source culture object is not altered and the copy's NumberFormat is
			// writable; the emptied CurrencySymbol makes "C" formatting produce sign and amount
			// without a symbol.
			CultureInfo cultureNew = (CultureInfo)newSourceCulture.Clone();
			cultureNew.NumberFormat.CurrencySymbol = "";

			numberCulture = cultureNew;

			// A null Value leaves Text as it is.
			if (val != null)
			{
				avoidValidation = true;
				Text = CurrencyToStringNegativeZeroAware((Double)val, numberCulture).Trim();
				avoidValidation = false;
			}
		}

		internal void UpdateTextToCurrentNumber()
		{
			// There are four cases: a missing value when nulls are not allowed shows
			// FallBackValue, and a missing value when nulls are allowed shows empty text. Zero
			// with DisplayZeroValue off also shows empty text, and anything else shows the
			// formatted Value.
			if (!AllowNullValue && Value == null)
				Text = CurrencyToStringNegativeZeroAware(FallBackValue, numberCulture).Trim();
			else if (AllowNullValue && Value == null)
				Text = "";
			else if (Value == 0 && !DisplayZeroValue)
				Text = "";
			else
				Text = CurrencyToStringNegativeZeroAware((Double)Value, numberCulture).Trim();
		}

		protected int GetSelectionStartFromRight()
		{
			int decimalSepCompensator = 0;
			int ret;

			// With empty text and nulls allowed, the caret is reported at the right end.
			if (AllowNullValue && Text.Length == 0)
				return 0;

			if (Text.Contains(numberCulture.NumberFormat.CurrencyDecimalSeparator))
			{
				if (InputMode == NumberInputMode.NumberAndFractions)
				{
					// Counts the fraction digits beyond CurrencyDecimalDigits. For "12.3" with two
					// digits it is 4 - 1 - 2 - 2 = -1, so the distance grows by one for the digit
					// formatting will add.
					decimalSepCompensator = Text.Length -
											numberCulture.NumberFormat.CurrencyDecimalSeparator.Length -
											numberCulture.NumberFormat.CurrencyDecimalDigits -
											Text.LastIndexOf(numberCulture.NumberFormat.CurrencyDecimalSeparator);
				}

				// Difference between length of text and Selectionstart [From the Left] (the cursor must be one character left to the decimal point)
				//  MINUS the length of the fraction part (if exists) including decimal point
				ret = Text.Length - SelectionStart - decimalSepCompensator;
			}
			else
			{
				if (InputMode == NumberInputMode.NumberAndFractions)
				{
					// Without a separator, the fraction that formatting will append is counted in
					// advance. For "1234" with the caret at 2, using "." and two digits, this
					// gives 2 + 1 + 4 - 2 = 5. In the reformatted "1,234.00", a distance of 5 puts
					// the caret at index 3, again between the 2 and the 3.
					ret = numberCulture.NumberFormat.CurrencyDecimalDigits +
						  numberCulture.NumberFormat.CurrencyDecimalSeparator.Length +
						  Text.Length - SelectionStart;
				}
				else
				{
					ret = (Text.Length - SelectionStart);
				}
			}

			return ret;
		}

		protected void SetSelectionStartFromRight(int startFromRight)
		{
			int newSelectionStartFromLeft = Text.Length - startFromRight;

			// Clamped at 0 when the distance exceeds the new text's length.
			SelectionStart = System.Math.Max(newSelectionStartFromLeft, 0);
		}

		void InitNumberCultureWithUICulture()
		{
			System.Globalization.CultureInfo city = System.Threading.Thread.CurrentThread.CurrentUICulture;
			SwitchCulture(city);
		}

		/* remark: It seems that Microsoft forgot to handle the negative zero case.
		 *       The resulting string is not cultural aware at that point.
		 *       After the string was been built it would better to replace the substring "n" 
		 *       with the string "0.00" by default, no better future unknown.
		 */
		protected string CurrencyToStringNegativeZeroAware(Double val, CultureInfo culture)
		{
			// Only negative zero gives negative infinity here, which is how this branch tells -0.0
			// from 0.0.
			if (1.0 / val == Double.NegativeInfinity)
			{
				String ret;

				// The cases follow the .NET CurrencyNegativePattern values 0 to 15, with n for the
				// amount and $ for the symbol; any other value throws ArgumentException.
				switch (culture.NumberFormat.CurrencyNegativePattern)
				{
					case 0:
						ret = "($n)";
						break;
					case 1:
						ret = "-$n";
						break;
					case 2:
						ret = "$-n";
						break;
					case 3:
						ret = "$n-";
						break;
					case 4:
						ret = "(n$)";
						break;
					case 5:
						ret = "-n$";
						break;
					case 6:
						ret = "n-$";
						break;
					case 7:
						ret = "n$-";
						break;
					case 8:
						ret = "-n $";
						break;
					case 9:
						ret = "-$ n";
						break;
					case 10:
						ret = "n $-";
						break;
					case 11:
						ret = "$ n-";
						break;
					case 12:
						ret = "$ -n";
						break;
					case 13:
						ret = "n- $";
						break;
					case 14:
						ret = "($ n)";
						break;
					case 15:
						ret = "(n $)";
						break;
					default:
						throw new ArgumentException();
				}

				// The symbol placeholder is dropped, the minus is replaced by the culture's
				// NegativeSign, and n by a formatted positive zero; leftover spaces are trimmed by
				// the callers.
				ret = ret.Replace("$", "");
				ret = ret.Replace("-", culture.NumberFormat.NegativeSign);

				return ret.Replace("n", (0.0).ToString("C", culture));
			}
			else
			{
				// Positive zero follows DisplayZeroValue, while negative zero is always written
				// out, so a typed minus sign stays visible.
				if (val == 0 && !DisplayZeroValue)
					return String.Empty;
				else
					return val.ToString("C", culture).Trim();
			}
		}

		protected void SelectNumericCurrencyPart()
		{
			String currentText = Text;

			if (Value == null)
			{
				SelectAll();
				return;
			}

			// Formats the absolute amount the same way so its text can be located inside the
			// signed or parenthesised Text.
			String numericCurrencyString = Math.Abs((Double)Value).ToString("C", numberCulture).Trim();

			int selectedIndex = currentText.IndexOf(numericCurrencyString);

			// If the amount is not found, the selection is left as it was.
			if (selectedIndex >= 0)
			{
				SelectionStart = selectedIndex;
				SelectionLength = numericCurrencyString.Length;
			}
		}


		// ==========================================================================================
		// PROTECTED OVERRIDES

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			base.OnPreviewTextInput(e);

			if (!this.IsEnabled || this.IsReadOnly)
			{
				return;
			}

			// A typed negative sign never reaches the text; it flips Value instead.
			if (e.Text == numberCulture.NumberFormat.NegativeSign)
			{
				//change the value to be negative
				if (Value != null && -(Double)Value < MinValue)
				{
					e.Handled = true;
					return;
				}
				else
				{
					// Null and zero become negative zero, so the sign is displayed with a zero
					// amount; an already negative Value stays negative.
					if (Value == null)
						SetCurrentValue(ValueProperty, -0.0);
					else if (Value == 0)
						SetCurrentValue(ValueProperty, -0.0);
					else if (Value > 0)
						SetCurrentValue(ValueProperty, -(Double)Value);
				}

				UpdateTextToCurrentNumber();
				// Selects the amount without its sign, so the next digits typed replace it.
				SelectNumericCurrencyPart();

				e.Handled = true;
			}
			else if (e.Text == numberCulture.NumberFormat.PositiveSign)
			{
				//change the value to be positive and select it so that the user might keep typing
				if (Value != null && Math.Abs((Double)Value) > MaxValue)
				{
					e.Handled = true;
					return;
				}
				else
				{
					if (Value == null)
						SetCurrentValue(ValueProperty, (double?)Value);
					else
						SetCurrentValue(ValueProperty, Math.Abs((Double)Value));
				}

				UpdateTextToCurrentNumber();
				SelectNumericCurrencyPart();

				e.Handled = true;
			}
		}
	}
}
