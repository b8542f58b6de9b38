/*
 * A behavior for a Selector that, when Space is pressed, runs a bound command with the current
 * SelectedItem as its parameter and marks the key handled. It subscribes to PreviewKeyDown when
 * attached and unsubscribes on detaching. When no command is set, Space reaches the Selector as
 * usual.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    using Microsoft.Xaml.Behaviors;

    public class OnSpacePressed : Behavior<Selector>
    {
        public static readonly DependencyProperty onSpacePressedCommand =
            DependencyProperty.Register("OnSpacePressedCommand", typeof(ICommand), typeof(OnSpacePressed));

        public ICommand OnSpacePressedCommand
        {
            get => this.GetValue(onSpacePressedCommand) as ICommand;
            set => this.SetValue(onSpacePressedCommand, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewKeyDown += this.PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewKeyDown -= this.PreviewKeyDown;
            base.OnDetaching();
        }

        private void PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space && this.OnSpacePressedCommand != null)
            {
                e.Handled = true;
                // Execute is called directly, with null as the parameter when nothing is selected.
                this.OnSpacePressedCommand.Execute(this.AssociatedObject.SelectedItem);
            }
        }
    }
}
