/*
 * Icon button whose only addition is its own default style key, so themes can style this type
 * separately.
 */
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class InlineIconButton : IconButtonBase
    {
        static InlineIconButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InlineIconButton), new FrameworkPropertyMetadata(typeof(InlineIconButton)));
        }
    }
}
