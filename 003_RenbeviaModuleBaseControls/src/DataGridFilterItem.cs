/*
 * A fixed string value with an IsFiltered flag that raises change notifications through
 * SetProperty.
 */
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    public class DataGridFilterItem : NotifyPropertyBase
    {
        private bool isFilteredValue;

        public DataGridFilterItem(string value)
        {
            Value = value;
        }

        public bool IsFiltered
        {
            get { return isFilteredValue; }
            set { this.SetProperty(ref this.isFilteredValue, value, nameof(IsFiltered)); }
        }

        public string Value { get; }
    }
}
