/*
 * Label that differs from the base only in using a default style keyed to this type.
 */
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class LabelTop : System.Windows.Controls.Label
    {
        static LabelTop()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LabelTop), new FrameworkPropertyMetadata(typeof(LabelTop)));
        }
    }
}
