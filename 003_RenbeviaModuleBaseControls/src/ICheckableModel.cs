/*
 * Contract for an item with a settable IsChecked state that also raises property change
 * notifications, since it extends INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// Works only within control that is in ItemsControl/ListBox/Panel etc..
    /// To check labels/images/other controls! leave out Checkbox-part, only inherit
    /// interface and set IsChecked binding to Tag-property in
    /// ConverterParameter.
    /// </summary>
    public interface ICheckableModel : INotifyPropertyChanged
    {
        bool IsChecked { get; set; }
    }
}
