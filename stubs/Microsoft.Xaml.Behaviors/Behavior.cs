// Stand-in for Microsoft.Xaml.Behaviors.Behavior / Behavior<T> (Microsoft.Xaml.Behaviors.Wpf):
// a piece of attachable logic that hooks itself onto one element while it sits in that
// element's Interaction.GetBehaviors collection.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Base of all behaviors. A Freezable, so that bindings on a behavior's properties find the
    /// DataContext of the element that holds the behavior collection.
    /// </summary>
    public abstract class Behavior : Freezable
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject
        {
            get
            {
                this.ReadPreamble();
                return this.associatedObject;
            }
        }

        protected Type AssociatedType => this.associatedType;

        /// <summary>
        /// Hooks the behavior onto <paramref name="dependencyObject"/>; a behavior serves one element at a time.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == this.associatedObject)
            {
                return;
            }

            if (this.associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }

            if (dependencyObject != null && !this.associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException(
                    $"{this.GetType().Name} can only be attached to a {this.associatedType.Name}, not to a {dependencyObject.GetType().Name}.");
            }

            this.WritePreamble();
            this.associatedObject = dependencyObject;
            this.WritePostscript();
            this.OnAttached();
        }

        /// <summary>
        /// Unhooks the behavior from its element.
        /// </summary>
        public void Detach()
        {
            if (this.associatedObject == null)
            {
                return;
            }

            this.OnDetaching();
            this.WritePreamble();
            this.associatedObject = null;
            this.WritePostscript();
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(this.GetType());
        }
    }

    /// <summary>
    /// A behavior for elements of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
