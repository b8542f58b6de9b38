/*
 * A behavior for a Selector that, when Return is pressed, runs a bound command with the current
 * SelectedItem as its parameter and marks the key handled. It subscribes to PreviewKeyDown when
 * attached and unsubscribes on detaching. When no command is set, Return reaches the Selector as
 * usual.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    using Microsoft.Xaml.Behaviors;

    public class OnEnterPressed : Behavior<Selector>
    {
        public static readonly DependencyProperty onEnterPressedCommand =
            DependencyProperty.Register("OnEnterPressedCommand", typeof(ICommand), typeof(OnEnterPressed));

        public ICommand OnEnterPressedCommand
        {
            get => this.GetValue(onEnterPressedCommand) as ICommand;
            set => this.SetValue(onEnterPressedCommand, value);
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
            if (e.Key == Key.Return && this.OnEnterPressedCommand != null)
            {
                e.Handled = true;
                // Execute is called directly, with null as the parameter when nothing is selected.
                this.OnEnterPressedCommand.Execute(this.AssociatedObject.SelectedItem);
            }
        }
    }
}
