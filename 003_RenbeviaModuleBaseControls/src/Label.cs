/*
 * Label that differs from the base only in using a default style keyed to this type.
 */
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class Label : System.Windows.Controls.Label
    {
        static Label()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Label), new FrameworkPropertyMetadata(typeof(Label)));
        }
    }
}
