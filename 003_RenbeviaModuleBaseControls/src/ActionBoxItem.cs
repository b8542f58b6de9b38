/*
 * Defines a templated control holding an icon brush, a command with its parameter, and tooltip
 * content as dependency properties. It has no logic of its own, so its look and the way the
 * command is invoked come from the style chosen by the default-style override. ActionsBox lays
 * these items out along the right edge of its text box and can run the command of a single item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Renbevia.ModuleBase.Controls
{
    public class ActionBoxItem : Control
    {
        public static readonly DependencyProperty IconProperty;
        public static readonly DependencyProperty CommandProperty;
        public static readonly DependencyProperty CommandParameterProperty;
        public static readonly DependencyProperty TooltipProperty;

        static ActionBoxItem()
        {
            IconProperty = DependencyProperty.Register(nameof(Icon), typeof(Brush), typeof(ActionBoxItem));
            CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(ActionBoxItem));
            CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(ActionBoxItem));
            TooltipProperty = DependencyProperty.Register(nameof(Tooltip), typeof(object), typeof(ActionBoxItem));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionBoxItem), new FrameworkPropertyMetadata(typeof(ActionBoxItem)));
        }

        public Brush Icon
        {
            get => (Brush)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Distinct from the inherited FrameworkElement.ToolTip property, so a style has to bind
        /// this one explicitly for its content to be shown.
        /// </summary>
        public object Tooltip
        {
            get => GetValue(TooltipProperty);
            set => SetValue(TooltipProperty, value);
        }
    }
}
