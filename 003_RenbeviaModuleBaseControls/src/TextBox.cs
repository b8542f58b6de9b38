/*
 * Provides a text box that takes its default style from a style keyed by its own type. It carries
 * two styling values, a RequiredMode that defaults to None and a highlight flag that defaults to
 * false, and the class itself attaches no behaviour to either.
 */
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class TextBox : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register("IsRequired", typeof(RequiredMode), typeof(TextBox), new PropertyMetadata(RequiredMode.None));

        public static readonly DependencyProperty IsHighlightActiveProperty =
            DependencyProperty.Register("IsHighlightActive", typeof(bool), typeof(TextBox), new PropertyMetadata(false));

        static TextBox()
        {
            // Without this override the control would use the base TextBox style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBox), new FrameworkPropertyMetadata(typeof(TextBox)));
        }

        public RequiredMode IsRequired
        {
            get { return (RequiredMode)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        public bool IsHighlightActive
        {
            get { return (bool)GetValue(IsHighlightActiveProperty); }
            set { SetValue(IsHighlightActiveProperty, value); }
        }
    }
}
