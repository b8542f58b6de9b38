// Stand-in for Microsoft.Xaml.Behaviors.BehaviorCollection (Microsoft.Xaml.Behaviors.Wpf):
// the behaviors of one element; a behavior is attached when it is added and detached when removed.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> attachedBehaviors = new List<Behavior>();
        private DependencyObject associatedObject;

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += this.OnCollectionChanged;
        }

        internal DependencyObject AssociatedObject => this.associatedObject;

        internal void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == this.associatedObject)
            {
                return;
            }

            this.Detach();
            this.associatedObject = dependencyObject;
            foreach (Behavior behavior in this)
            {
                this.AttachBehavior(behavior);
            }
        }

        internal void Detach()
        {
            foreach (Behavior behavior in this.attachedBehaviors.ToArray())
            {
                this.DetachBehavior(behavior);
            }

            this.associatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.associatedObject == null)
            {
                return;
            }

            // Compare with what is attached rather than trusting the event's item lists,
            // which a Reset leaves empty.
            foreach (Behavior behavior in this.attachedBehaviors.ToArray())
            {
                if (!this.Contains(behavior))
                {
                    this.DetachBehavior(behavior);
                }
            }

            foreach (Behavior behavior in this)
            {
                if (!this.attachedBehaviors.Contains(behavior))
                {
                    this.AttachBehavior(behavior);
                }
            }
        }

        private void AttachBehavior(Behavior behavior)
        {
            behavior.Attach(this.associatedObject);
            this.attachedBehaviors.Add(behavior);
        }

        private void DetachBehavior(Behavior behavior)
        {
            this.attachedBehaviors.Remove(behavior);
            behavior.Detach();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }
}
