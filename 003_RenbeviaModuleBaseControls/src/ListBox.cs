/*
 * List box that differs from the base only in using a default style keyed to this type.
 */
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class ListBox : System.Windows.Controls.ListBox
    {
        static ListBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ListBox), new FrameworkPropertyMetadata(typeof(ListBox)));
        }
    }
}
