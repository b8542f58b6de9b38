/*
 * Pairs a text shown to the user with a key of type string, object or long. These are plain
 * mutable holders. None overrides ToString or equality, so a list that shows them needs
 * DisplayValue as its display member. Two items holding the same values still count as different
 * objects for Contains and for selection.
 */
using Xceed.Wpf.Controls;

namespace Renbevia.ModuleBase.Controls
{
	public class StringReferenceItem
	{
		private string displayValueValue;
		private string referenceValue;

		public string DisplayValue
		{
			get { return this.displayValueValue; }
			set { this.displayValueValue = value; }
		}

		public string Reference
		{
			get { return this.referenceValue; }
			set { this.referenceValue = value; }
		}

		public StringReferenceItem(string displayValue, string reference)
		{
			this.DisplayValue = displayValue;
			this.Reference = reference;
		}

		public StringReferenceItem()
		{
		}
	}

	public class ObjectReferenceItem
	{
		private string displayValueValue;
		private object referenceValue;

		public string DisplayValue
		{
			get { return this.displayValueValue; }
			set { this.displayValueValue = value; }
		}

		/// <summary>
		/// Any object, or null, may serve as the key; nothing checks its type.
		/// </summary>
		public object Reference
		{
			get { return this.referenceValue; }
			set { this.referenceValue = value; }
		}

		public ObjectReferenceItem(string displayValue, object reference)
		{
			this.DisplayValue = displayValue;
			this.Reference = reference;
		}

		public ObjectReferenceItem()
		{
		}
	}

	public class LongReferenceItem
	{
		private string displayValueValue;
		private long referenceValue;

		public string DisplayValue
		{
			get { return this.displayValueValue; }
			set { this.displayValueValue = value; }
		}

		public long Reference
		{
			get { return this.referenceValue; }
			set { this.referenceValue = value; }
		}

		public LongReferenceItem(string displayValue, long reference)
		{
			this.DisplayValue = displayValue;
			this.Reference = reference;
		}

		public LongReferenceItem()
		{
		}
	}
}
