/*
 * An attached boolean property that scrolls an element into view when the property becomes true.
 * The change callback runs only when the value actually changes, so setting true again while
 * already true does nothing; the property must return to false first. The element is cast to
 * FrameworkElement before BringIntoView is called.
 */
using System.Windows;

namespace HybridShell
{
    public class BringIntoViewBehavior
    {
        public static readonly DependencyProperty BringIntoViewConditionProperty
            = DependencyProperty.RegisterAttached("BringIntoViewCondition", typeof(bool), typeof(BringIntoViewBehavior),
                new PropertyMetadata(BringIntoViewConditionChangedHandler));

        public static void SetBringIntoViewCondition(UIElement element, bool value) {
            element.SetValue(BringIntoViewConditionProperty, value);
        }

        public static bool GetBringIntoViewCondition(UIElement element) {
            return (bool)element.GetValue(BringIntoViewConditionProperty);
        }

        private static void BringIntoViewConditionChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                if (source is UIElement fe)
                {
                    ((FrameworkElement)fe).BringIntoView();
                }
            }
        }
    }
}
