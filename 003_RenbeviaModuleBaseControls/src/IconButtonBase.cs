/*
 * Base for icon buttons: it holds the icon brush and supplies an automation peer that UI
 * automation clients see as a Button supporting Invoke. Invoke either runs the first attached
 * behavior, if that behavior is a ContextMenuLeftClickBehavior, or otherwise raises Click and
 * executes the button's command.
 */
using Microsoft.Xaml.Behaviors;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Renbevia.ModuleBase.Controls
{
    public abstract class IconButtonBase : ButtonBase
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(Brush), typeof(IconButtonBase), null);

        /// <summary>
        /// The icon on the button.
        /// </summary>
        public Brush Icon
        {
            get
            {
                return (Brush)GetValue(IconProperty);
            }
            set
            {
                SetValue(IconProperty, value);
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new IconButtonBaseAutomationPeer(this);
        }
    }

    internal class IconButtonBaseAutomationPeer : FrameworkElementAutomationPeer, IInvokeProvider
    {
        public IconButtonBaseAutomationPeer(ButtonBase owner)
          : base(owner) { }

        protected override string GetNameCore()
        {
            // The accessible name is the runtime type name, such as "InlineIconButton", not the
            // button's content.
            return Owner.GetType().Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Button;
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Returning the peer itself exposes its Invoke method for the Invoke pattern.
            if (patternInterface == PatternInterface.Invoke)
                return this;
            return base.GetPattern(patternInterface);
        }

        public void Invoke()
        {
            // Invoke does nothing while the owner is disabled.
            if (Owner.IsEnabled)
            {
                // Only the first attached behavior is checked; a ContextMenuLeftClickBehavior
                // placed later in the list is not found.
                ContextMenuLeftClickBehavior behavior = Interaction.GetBehaviors(Owner).FirstOrDefault() as ContextMenuLeftClickBehavior;
                if (behavior != null)
                {
                    behavior.Execute();
                }
                else
                {
                    ButtonBase localOwner = (ButtonBase)Owner;
                    // Click and the command are raised separately here; the command runs with
                    // CommandParameter, and a null Command is skipped.
                    localOwner.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    localOwner.Command?.Execute(localOwner.CommandParameter);
                }
            }
        }

        /// <summary>
        /// Marks the element as content, so it appears in the content view of the automation tree.
        /// </summary>
        protected override bool IsContentElementCore()
        {
            return true;
        }
    }
}
