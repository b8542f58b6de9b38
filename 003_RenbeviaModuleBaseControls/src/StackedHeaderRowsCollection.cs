/*
 * Holds the stacked header rows of one grid and assigns that grid as owner to each row when it is
 * inserted or replaced. Because a row's owner can be set only once, the same row cannot be added a
 * second time.
 */
using System.Collections.ObjectModel;

using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    internal class StackedHeaderRowsCollection : ObservableCollection<StackedHeaderRow>
    {
        private readonly DataGrid dataGridOwner;

        public StackedHeaderRowsCollection(DataGrid datagridOwner)
        {
            datagridOwner.ThrowIfObjectIsNull(nameof(datagridOwner));
            this.dataGridOwner = datagridOwner;
        }

        protected override void InsertItem(int index, StackedHeaderRow item)
        {
            // The owner is assigned before the base insert, so if that assignment throws, the
            // collection stays unchanged.
            item.DataGridOwner = this.dataGridOwner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, StackedHeaderRow item)
        {
            item.DataGridOwner = this.dataGridOwner;
            base.SetItem(index, item);
        }
    }
}
