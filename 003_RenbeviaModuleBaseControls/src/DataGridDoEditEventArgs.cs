/*
 * Event data that names the item and member path to edit. Both values go through
 * ThrowIfObjectIsNull before they are stored.
 */
using System;

using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    public class DataGridDoEditEventArgs: EventArgs
    {
        public DataGridDoEditEventArgs(object item, string memberPath)
        {
            item.ThrowIfObjectIsNull(nameof(item));
            memberPath.ThrowIfObjectIsNull(nameof(memberPath));

            Item = item;
            MemberPath = memberPath;
        }

        #region Properties

        public object Item { get; }

        public string MemberPath { get; }
        #endregion Properties
    }
}
