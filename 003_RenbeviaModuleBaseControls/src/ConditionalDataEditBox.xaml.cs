/*
 * Holds a typed value in the Value dependency property and shows exactly one of seven overlapping
 * inputs to edit it. Setting Value runs ValueChangedHandler, which picks the input by the runtime
 * type of the new value, copies limits and content into it, and collapses the others through
 * ShowSingleControl. Edits flow back the other way: each input's change handler writes into Value
 * only while Value still holds that input's kind, and the doNotHandleValueChange flag lets such a
 * write skip the dispatch. The value holder classes check text when it is assigned and format
 * themselves for display through ToString.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Controls;

namespace Renbevia.ModuleBase.Controls
{
	public class TextStringValue
	{
		private string internalValue;

		private int maxLen;

		public string Value
		{
			get
			{
				return this.internalValue;
			}
			// Empty text is stored with no checks, so MaxLength does not apply to it. Other text
			// is refused if it holds '#' or the character Convert.ToChar(22), or if it is longer
			// than MaxLength. A null value throws at the Length check.
			set
			{
				if (value.Length == 0)
				{
					this.internalValue = value;
				}
				else if (value.Contains("#") || value.Contains(Convert.ToChar(22)))
				{
					throw new ArgumentOutOfRangeException();
				}
				else if (value.Length > this.MaxLength)
				{
					throw new ArgumentOutOfRangeException();
				}
				else
				{
					this.internalValue = value;
				}
			}
		}

		public int MaxLength
		{
			get
			{
				return this.maxLen;
			}
			set
			{
				this.maxLen = value;
			}
		}

		public TextStringValue()
		{
		}

		public TextStringValue(string val)
		{
			this.Value = val;
		}

		public TextStringValue(string val, int maxLen)
		{
			this.MaxLength = maxLen;
			this.Value = val;
		}

		public override string ToString()
		{
			return this.Value;
		}

		public TextStringValue Clone()
		{
			return new TextStringValue(this.Value, this.MaxLength);
		}
	}

	public class CurrencyValue
	{
		private Nullable<double> internalValue;

		public Nullable<double> Value
		{
			get
			{
				return this.internalValue;
			}
			set
			{
				this.internalValue = value;
			}
		}

		public CurrencyValue()
		{
		}

		public CurrencyValue(Nullable<double> val)
		{
			this.Value = val;
		}

		public override string ToString()
		{
			if (!this.Value.HasValue)
			{
				return "";
			}
			else
			{
				// A CultureInfo built from the UI culture's name is a new writable object, so its
				// currency symbol can be blanked without touching the thread's shared culture.
				System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
				culture.NumberFormat.CurrencySymbol = "";
				// With the symbol blank, en-US formats 1234.5 as "1,234.50". Trim removes the
				// space that some cultures leave where the symbol stood.
				return this.Value.Value.ToString("C", culture).Trim();
			}
		}

		public CurrencyValue Clone()
		{
			return new CurrencyValue(this.Value);
		}
	}

	public class DateValue
	{
		private Nullable<DateTime> internalValue;

		public Nullable<DateTime> Value
		{
			get
			{
				return this.internalValue;
			}
			set
			{
				this.internalValue = value;
			}
		}

		public DateValue()
		{
		}

		public DateValue(Nullable<DateTime> val)
		{
			this.Value = val;
		}

		public override string ToString()
		{
			if (!this.Value.HasValue)
			{
				return string.Empty;
			}
			// Dots in a custom format are literal, so the output is day.month.year with two, two
			// and four digits in every culture. A null date gives an empty string.
			return this.Value.Value.ToString("dd.MM.yyyy");
		}

		public DateValue Clone()
		{
			return new DateValue(this.Value);
		}
	}

	public class IntegerStringValue
	{
		private string internalValue;

		private int maxLen;

		/// <summary>
		/// Shared by all instances. It matches only the ASCII digits 0 to 9 and also matches the
		/// empty string.
		/// </summary>
		private static System.Text.RegularExpressions.Regex validCharacters = new System.Text.RegularExpressions.Regex("^[0-9]*$");

		public string Value
		{
			get
			{
				return this.internalValue;
			}
			// The checks run in order: empty text, then characters, then length. "12a" throws
			// ArgumentException whatever its length, while "123" with MaxLength 2 throws
			// ArgumentOutOfRangeException.
			set
			{
				if (value.Length == 0)
				{
					this.internalValue = value;
				}
				else if (IntegerStringValue.validCharacters.IsMatch(value))
				{
					if (value.Length > this.MaxLength)
					{
						throw new ArgumentOutOfRangeException();
					}
					this.internalValue = value;
				}
				else
				{
					throw new ArgumentException();
				}
			}
		}

		public int MaxLength
		{
			get
			{
				return this.maxLen;
			}
			set
			{
				this.maxLen = value;
			}
		}

		public IntegerStringValue()
		{
		}

		public IntegerStringValue(string val)
		{
			this.Value = val;
		}

		public IntegerStringValue(string val, int maxLength)
		{
			this.MaxLength = maxLength;
			this.Value = val;
		}

		public override string ToString()
		{
			return this.Value;
		}

		public IntegerStringValue Clone()
		{
			return new IntegerStringValue(this.Value, this.MaxLength);
		}
	}

	public partial class ConditionalDataEditBox : UserControl
	{
		/// <summary>
		/// The change callback does all of the dispatching. No default is given, so Value starts as
		/// null.
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value",
				typeof(object),
				typeof(ConditionalDataEditBox),
				new PropertyMetadata(ValueChangedHandler));

		public object Value
		{
			get
			{
				return this.GetValue(ValueProperty);
			}
			set
			{
				this.SetValue(ValueProperty, value);
			}
		}

		/// <summary>
		/// Kept in a field so FillComboList can detach and reattach the same delegate;
		/// RemoveValueChanged removes only a handler equal to one that was added.
		/// </summary>
		private EventHandler comboTextChangedEventHandler;

		protected bool doNotHandleValueChange = false;

		public ConditionalDataEditBox()
		{
			InitializeComponent();

			DependencyPropertyDescriptor.FromProperty(Xceed.Wpf.Controls.DatePicker.SelectedDateProperty, typeof(Xceed.Wpf.Controls.DatePicker))
				.AddValueChanged(this.DateDataInput, this.DateDataInput_DateChanged);

			DependencyPropertyDescriptor d = DependencyPropertyDescriptor.FromProperty(ComboBox.TextProperty, typeof(ComboBox));
			this.comboTextChangedEventHandler = new EventHandler(this.TextDataCombo_TextChanged);
			d.AddValueChanged(this.TextDataCombo, this.comboTextChangedEventHandler);
		}

		private static void ValueChangedHandler(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ConditionalDataEditBox c = d as ConditionalDataEditBox;
			// Set while the control assigns a child itself, so the Value write coming back from
			// that child's handler does not repeat the type dispatch.
			if (c.doNotHandleValueChange)
			{
				return;
			}

			// Only the type tests choose a branch. Null matches none of them and ends in the last
			// branch.
			if (e.NewValue is TextStringValue)
			{
				c.ShowSingleControl(c.TextDataInput);
				// The limit is copied before the text, so the box holds the holder's MaxLength
				// once the text arrives.
				c.TextDataInput.MaxLength = ((TextStringValue)e.NewValue).MaxLength;
				c.TextDataInput.Text = ((TextStringValue)e.NewValue).Value;
			}
			else if (e.NewValue is bool)
			{
				c.ShowSingleControl(c.BooleanDataInput);
				c.BooleanDataInput.IsChecked = (bool)e.NewValue;
			}
			else if (e.NewValue is CurrencyValue)
			{
				c.ShowSingleControl(c.CurrencyDataInput);
				c.CurrencyDataInput.Value = ((CurrencyValue)e.NewValue).Value;
			}
			else if (e.NewValue is DateValue)
			{
				c.ShowSingleControl(c.DateDataInput);
				c.DateDataInput.SelectedDate = ((DateValue)e.NewValue).Value;
			}
			else if (e.NewValue is ComboTextValue)
			{
				ComboTextValue data = e.NewValue as ComboTextValue;
				// An empty list leaves the combo's current items in place, so earlier choices
				// stay.
				if (data.List.Count > 0)
				{
					c.FillComboList(data.List);
				}
				// A value missing from the combo is added as an extra item so the SelectedItem
				// assignment below can find it. Contains uses Equals, so an equal string counts as
				// present.
				if (!c.TextDataCombo.Items.Contains(((ComboTextValue)e.NewValue).Value))
				{
					c.TextDataCombo.Items.Add(((ComboTextValue)e.NewValue).Value);
				}
				c.ShowSingleControl(c.TextDataCombo);
				// Selecting an item changes the combo text, which runs TextDataCombo_TextChanged
				// and writes to Value. The flag makes that nested change return at once.
				c.doNotHandleValueChange = true;
				c.TextDataCombo.SelectedItem = ((ComboTextValue)e.NewValue).Value;
				c.doNotHandleValueChange = false;
			}
			else if (e.NewValue is IntegerStringValue)
			{
				c.ShowSingleControl(c.IntegerDataInput);
				c.IntegerDataInput.MaxLength = ((IntegerStringValue)e.NewValue).MaxLength;
				c.IntegerDataInput.Text = ((IntegerStringValue)e.NewValue).Value;
			}
			else
			{
				// Unknown types and null show only the empty placeholder grid.
				c.ShowSingleControl(null);
			}
		}

		public double CurrencyMaxValue
		{
			get
			{
				return this.CurrencyDataInput.MaxValue;
			}
			set
			{
				this.CurrencyDataInput.MaxValue = value;
			}
		}

		public NumberInputMode CurrencyInputMode
		{
			get
			{
				return this.CurrencyDataInput.InputMode;
			}
			set
			{
				this.CurrencyDataInput.InputMode = value;
			}
		}

		/// <summary>
		/// The text listener stays off while the items are cleared and refilled, so those text
		/// changes are not written into Value. The typed text is saved first and put back
		/// afterwards.
		/// </summary>
		private void FillComboList(ArrayList list)
		{
			DependencyPropertyDescriptor d = DependencyPropertyDescriptor.FromProperty(ComboBox.TextProperty, typeof(ComboBox));
			d.RemoveValueChanged(this.TextDataCombo, this.comboTextChangedEventHandler);
			string text = this.TextDataCombo.Text;
			this.TextDataCombo.Items.Clear();
			foreach (object o in list)
			{
				this.TextDataCombo.Items.Add(o);
			}
			this.TextDataCombo.Text = text;
			d.AddValueChanged(this.TextDataCombo, this.comboTextChangedEventHandler);
		}

		public SafeTextBox TextBox
		{
			get
			{
				return this.TextDataInput;
			}
		}

		public CurrencyTextBox CurrencyTextBox
		{
			get
			{
				return this.CurrencyDataInput;
			}
		}

		public IntegerTextBox IntegerTextBox
		{
			get
			{
				return this.IntegerDataInput;
			}
		}

		public ComboBox ComboBox
		{
			get
			{
				return this.TextDataCombo;
			}
		}

		public Xceed.Wpf.Controls.DatePicker DatePicker
		{
			get
			{
				return this.DateDataInput;
			}
		}

		public CheckBox CheckBox
		{
			get
			{
				return this.BooleanDataInput;
			}
		}

		public object DatePickerTodayContent
		{
			get { return this.DateDataInput.TodayContent; }
			set
			{
				// Anything other than a DateTime is ignored without error, and the picker keeps
				// its current content.
				if (value is DateTime)
				{
					this.DateDataInput.TodayContent = value;
				}
			}
		}

		/// <summary>
		/// All seven inputs share one grid cell, and collapsing every one first leaves exactly one
		/// visible. An input added to the XAML needs its own line here, or it stays visible beside
		/// the chosen one.
		/// </summary>
		private void ShowSingleControl(Control control)
		{
			this.TextDataInput.Visibility = Visibility.Collapsed;
			this.CurrencyDataInput.Visibility = Visibility.Collapsed;
			this.BooleanDataInput.Visibility = Visibility.Collapsed;
			this.UnspecifiedDataInput.Visibility = Visibility.Collapsed;
			this.DateDataInput.Visibility = Visibility.Collapsed;
			this.TextDataCombo.Visibility = Visibility.Collapsed;
			this.IntegerDataInput.Visibility = Visibility.Collapsed;

			if (control != null)
			{
				control.Visibility = Visibility.Visible;
			}
			else
			{
				this.UnspecifiedDataInput.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// This handler and the ones below write back only when Value already holds their own kind,
		/// so an input hidden behind another kind never overwrites the value.
		/// </summary>
		private void BooleanDataInput_CheckedUnchecked(object sender, RoutedEventArgs e)
		{
			if (this.Value is bool)
			{
				this.Value = this.BooleanDataInput.IsChecked;
			}
		}

		private void CurrencyDataInput_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (this.Value is CurrencyValue)
			{
				((CurrencyValue)this.Value).Value = this.CurrencyDataInput.Value;
			}
		}

		private void TextDataInput_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (this.Value is TextStringValue)
			{
				((TextStringValue)this.Value).Value = this.TextDataInput.Text;
			}
		}

		public void DateDataInput_DateChanged(object d, EventArgs e)
		{
			if (this.Value is DateValue)
			{
				((DateValue)this.Value).Value = this.DateDataInput.SelectedDate;
			}
		}

		public void TextDataCombo_TextChanged(object d, EventArgs e)
		{
			if (this.Value is ComboTextValue)
			{
				((ComboTextValue)this.Value).Value = this.TextDataCombo.Text;
			}
		}

		private void IntegerDataInput_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (this.Value is IntegerStringValue)
			{
				((IntegerStringValue)this.Value).Value = this.IntegerDataInput.Text;
			}
		}
	}
}
