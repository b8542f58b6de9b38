/*
 * Internal contract: a settable filter value, a reset command and a filtered flag.
 */
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    internal interface IDataGridFilter
    {
        object Filter { get; set; }
        ICommand ResetFilterCommand { get; }
        bool IsFiltered { get; }
    }
}
