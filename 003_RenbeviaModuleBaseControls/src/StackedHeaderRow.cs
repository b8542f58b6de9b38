/*
 * A collection of stacked headers laid out left to right over the grid's columns. The owner grid
 * can be set once. On the owner's Loaded event, the row subscribes to column collection changes,
 * column size changes and each header's SpanChanged, then computes widths. CalculateWidth walks
 * the headers in order, each using Span columns, and the last header takes every remaining column.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    public class StackedHeaderRow : ObservableCollection<StackedHeader>
    {
        private DataGrid dataGridOwnerValue;

        #region DataGridOwner
        internal DataGrid DataGridOwner
        {
            get { return dataGridOwnerValue; }
            set
            {
                // The owner must not be null and can be assigned only once; a second assignment
                // throws.
                value.ThrowIfObjectIsNull(nameof(value));

                if (this.dataGridOwnerValue != null)
                {
                    throw new InvalidOperationException("Der Owner darf nur einmalig festgelegt werden");
                }

                this.dataGridOwnerValue = value;

                // Work is deferred to Loaded because widths come from the columns' ActualWidth.
                this.dataGridOwnerValue.Loaded += this.DataGridOwner_Loaded;
            }
        }
        #endregion .DataGridOwner

        #region .Event Handler
        private void DataGridOwner_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataGridOwner.Columns.CollectionChanged += (s, _) =>
            {
                this.CalculateWidth();
            };

            this.DataGridOwner.ColumnSizeChanged += (s, _) =>
            {
                this.CalculateWidth();
            };

            this.CalculateWidth();

            // Only headers present at Loaded get a SpanChanged handler. Headers added later do not
            // trigger a recalculation when their span changes.
            foreach (StackedHeader stackedHeader in this.Items)
            {
                stackedHeader.SpanChanged += (s, _) =>
                {
                    this.CalculateWidth();
                };
            }
        }
        #endregion Event Handler

        private void CalculateWidth()
        {
            if (DataGridOwner?.IsLoaded != true)
            {
                return;
            }
            int alreadyUsedColIndex = 0;

            foreach (StackedHeader stackedHeader in Items)
            {
                // With 5 columns and spans 2, 1, 1, the counts are 2, 1 and then 2, because the
                // last header takes columns 3 and 4. With 3 columns and spans 2, 2, 1, the counts
                // are 2, 1 (capped at the columns left) and 0. Max keeps the count at zero or
                // above.
                int count = System.Math.Max(
                    0,
                    IndexOf(stackedHeader) == Count - 1 || alreadyUsedColIndex + stackedHeader.Span > DataGridOwner.Columns.Count
                        ? DataGridOwner.Columns.Count - alreadyUsedColIndex
                        : stackedHeader.Span);

                // Columns are taken in collection order, not DisplayIndex order. Columns that are
                // not Visible add 0 to the width.
                stackedHeader.Width = DataGridOwner.Columns
                    .Skip(alreadyUsedColIndex)
                    .Take(count)
                    .Sum(col => col.Visibility == Visibility.Visible ? col.ActualWidth : 0);

                alreadyUsedColIndex += count;
            }
        }
    }
}
