/*
 * Holds a command, its parameter, content and a placement target as dependency properties for its
 * template to use. After a template is applied, the control hooks Loaded. On each load it asks the
 * command whether it can run with the current parameter and sets IsEnabled from the answer. It
 * does not listen for CanExecuteChanged, so enablement only reflects the command's state at load
 * time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Renbevia.ModuleBase.Controls
{
    [ContentProperty("Content")]
    public class SplitButtonItem : Control
    {
        static SplitButtonItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButtonItem), new FrameworkPropertyMetadata(typeof(SplitButtonItem)));
        }

        /// <summary>
        /// Loaded is hooked here rather than in the constructor, so the enablement check only runs
        /// for instances that actually receive a template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Loaded += SplitButtonItem_Loaded;
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(SplitButtonItem));
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(SplitButtonItem));
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(SplitButtonItem));
        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public static readonly DependencyProperty PlacementTargetProperty =
            DependencyProperty.Register("PlacementTarget", typeof(UIElement), typeof(SplitButtonItem));
        public UIElement PlacementTarget
        {
            get => (UIElement)GetValue(PlacementTargetProperty);
            set => SetValue(PlacementTargetProperty, value);
        }

        private void SplitButtonItem_Loaded(object sender, RoutedEventArgs e)
        {
            // OG91315
            if (Command != null)
            {
                // CommandParameter is read at load time, so the parameter binding must already
                // have a value when the control loads.
                bool isEnabled = Command.CanExecute(CommandParameter);
                // SetCurrentValue changes IsEnabled without replacing a binding or local value on
                // it. With a null Command, IsEnabled is left as it was.
                SetCurrentValue(IsEnabledProperty, isEnabled);
            }
        }
    }
}
