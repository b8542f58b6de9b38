/*
 * A templated marker control whose only state is IsRequired, a RequiredMode that defaults to None.
 */
namespace Renbevia.ModuleBase.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public class RequiredFieldCorner : Control
    {
        public static readonly DependencyProperty IsRequiredProperty;

        /// <summary>
        /// The property is registered before any instance exists, and the default style key makes
        /// this type's theme style apply.
        /// </summary>
        static RequiredFieldCorner()
        {
            IsRequiredProperty = DependencyProperty.Register(nameof(IsRequired), typeof(RequiredMode), typeof(RequiredFieldCorner), new PropertyMetadata(RequiredMode.None));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(RequiredFieldCorner), new FrameworkPropertyMetadata(typeof(RequiredFieldCorner)));
        }

        public RequiredMode IsRequired
        {
            get => (RequiredMode)this.GetValue(RequiredFieldCorner.IsRequiredProperty);
            set => this.SetValue(RequiredFieldCorner.IsRequiredProperty, value);
        }
    }
}
