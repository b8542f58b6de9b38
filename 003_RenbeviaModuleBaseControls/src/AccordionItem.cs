/*
 * Extends Expander with two behaviours wired through event handlers. Once the item has loaded,
 * every expansion schedules a focus move into its content. When ExpandOnFocus is true, gaining
 * keyboard focus expands a collapsed item. The static constructor registers the dependency
 * properties and points the default style at this type. AccordionPanel fills in DesiredHeight
 * during its measure pass and reads it back when arranging.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Timer = System.Threading.Timer;
using System.Threading;

namespace Renbevia.ModuleBase.Controls
{
    public class AccordionItem : Expander
    {
        public static readonly DependencyProperty DisableAutoScrollbarProperty;
        public static readonly DependencyProperty ExpandOnFocusProperty;

        public AccordionItem()
        {
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// Detaches itself first so the Expanded handler is attached only once, even if the item is
        /// unloaded and loaded again.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= OnLoaded;
            Expanded += AccordionItem_Expanded;
        }

        /// <summary>
        /// AccordionPanel sets this in each measure pass and uses it as the arranged height. When
        /// height is finite, the panel keeps it at least the header height of 22.62.
        /// </summary>
        internal double DesiredHeight;

        public bool DisableAutoScrollbar
        {
            get => (bool)GetValue(DisableAutoScrollbarProperty);
            set => SetValue(DisableAutoScrollbarProperty, value);
        }

        public bool ExpandOnFocus
        {
            get => (bool)GetValue(ExpandOnFocusProperty);
            set => SetValue(ExpandOnFocusProperty, value);
        }

        /// <summary>
        /// Property-changed callbacks run only when the effective value changes, so each add here
        /// is matched by a later remove and the static handler is not attached twice.
        /// </summary>
        private static void ExpandOnFocusChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var accordionItem = (AccordionItem)source;
            if ((bool)e.NewValue)
            {
                accordionItem.GotKeyboardFocus += AccordionItemOnGotKeyboardFocus;
            }
            else
            {
                accordionItem.GotKeyboardFocus -= AccordionItemOnGotKeyboardFocus;
            }
        }

        /// <summary>
        /// GotKeyboardFocus is a bubbling routed event, so this also fires when focus lands on a
        /// descendant of the item, such as its header toggle.
        /// </summary>
        private static void AccordionItemOnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            var accordionItem = (AccordionItem)sender;
            if (!accordionItem.IsExpanded)
            {
                accordionItem.IsExpanded = true;
            }
        }

        static AccordionItem()
        {
            DisableAutoScrollbarProperty = DependencyProperty.Register(nameof(DisableAutoScrollbar), typeof(bool), typeof(AccordionItem));
            ExpandOnFocusProperty = DependencyProperty.Register(
                nameof(ExpandOnFocus), 
                typeof(bool), 
                typeof(AccordionItem), 
                new PropertyMetadata(ExpandOnFocusChangedHandler));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(AccordionItem), new FrameworkPropertyMetadata(typeof(AccordionItem)));
        }

        /// <summary>
        /// The timer has due time 0 and period -1, so its callback runs once on a thread-pool
        /// thread. It marshals back with Invoke at Background priority, which waits until
        /// higher-priority dispatcher work such as layout has run. Only then is the content asked
        /// to move focus to the next element in tab order.
        /// </summary>
        private static void AccordionItem_Expanded(object sender, RoutedEventArgs e)
        {
            AccordionItem accordionItem = (AccordionItem)sender;
            var timer = new Timer((state) =>
            {
                accordionItem.Dispatcher.Invoke(() =>
                {
                    (accordionItem.Content as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }, DispatcherPriority.Background);
            }, null, 0, -1);
        }
    }
}
