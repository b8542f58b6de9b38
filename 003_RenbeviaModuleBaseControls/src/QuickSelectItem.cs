/*
 * Holds one suggestion. Value keeps the highlight markers, while PlainValue strips them and trims.
 * Equality uses Key and the marked Value but ignores CanRemoveItem, and the remove handler's
 * Except relies on that.
 */
namespace Renbevia.ModuleBase.Controls
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using Renbevia.Core;

    public class QuickSelectItem : NotifyPropertyBase, IQuickSelectItem
    {
        /// <summary>
        /// value must not be null.
        /// </summary>
        public QuickSelectItem(string key, string value)
        {
            this.Key         = key;
            this.Value       = value;
            this.PlainValue  = value.Replace("|~S~|", "").Replace("|~E~|", "").Trim();
        }

        public string Key { get; }
     
        public string Value { get; }

        public string PlainValue { get; }

        public bool CanRemoveItem { get; set; }

        public override bool Equals(object obj)
        {
            return obj is QuickSelectItem other &&
                Key == other.Key &&
                Value == other.Value;
        }

        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, so equal items hash alike.
            return (unchecked(206514262 * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Key)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Value);
        }
    }
}
