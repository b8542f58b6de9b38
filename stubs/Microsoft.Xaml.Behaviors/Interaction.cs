// Stand-in for Microsoft.Xaml.Behaviors.Interaction (Microsoft.Xaml.Behaviors.Wpf):
// the attached Behaviors collection of an element, created on first use.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        // Registered under another name than "Behaviors", so XAML reaches the collection only
        // through GetBehaviors, which creates it and ties it to its element.
        private static readonly DependencyProperty BehaviorsStoreProperty =
            DependencyProperty.RegisterAttached("BehaviorsStore", typeof(BehaviorCollection), typeof(Interaction),
                new FrameworkPropertyMetadata(null, OnBehaviorsStoreChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsStoreProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsStoreProperty, behaviors);
            }

            return behaviors;
        }

        private static void OnBehaviorsStoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A change inside the collection or one of its behaviors arrives here with the same
            // collection as old and new value; the attachment stays as it is.
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            (e.OldValue as BehaviorCollection)?.Detach();
            (e.NewValue as BehaviorCollection)?.Attach(d);
        }
    }
}
