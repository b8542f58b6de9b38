/*
 * RadioButton that only adds its own default style key, so themes can style this type.
 */
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class RadioButton : System.Windows.Controls.RadioButton
    {
        static RadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButton), new FrameworkPropertyMetadata(typeof(RadioButton)));
        }
    }
}
