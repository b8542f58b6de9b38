using System;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// Fire event within descendant view-model
    /// whenever row is to be put into edit mode,
    /// whenever now viewmodel d.v.m., but another one
    /// is to be set as value for property of DataGridDoEdit-arguments
    /// </summary>
    public interface IDataGridEdit
    {
        /// <summary>
        /// Optionally bindable to viewmodel receiving commands
        /// for edtiing row or other tasks related, whatsoever.
        /// </summary>
        event EventHandler<DataGridDoEditEventArgs> DoEdit;
    }
}
