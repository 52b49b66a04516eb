// Stand-in for System.Windows.Interactivity: the untyped base of a behaviour that attaches to one element.
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A reusable piece of element behaviour. A behaviour is attached to one object at a time:
    /// <see cref="OnAttached"/> runs when it is attached and <see cref="OnDetaching"/> before it is
    /// detached, with <see cref="AssociatedObject"/> set in between. It is a Freezable so that its
    /// own dependency properties can be bound.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        /// <summary>The object this behaviour is attached to, or null.</summary>
        protected DependencyObject AssociatedObject
        {
            get
            {
                ReadPreamble();
                return associatedObject;
            }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(dependencyObject, associatedObject))
                return;

            if (associatedObject != null)
                throw new InvalidOperationException("A behavior can only be attached to one object; detach it first.");

            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"{GetType().Name} can only be attached to a {associatedType.Name}, not to a {dependencyObject.GetType().Name}.");

            WritePreamble();
            associatedObject = dependencyObject;
            WritePostscript();

            if (dependencyObject != null)
                OnAttached();
        }

        internal void Detach()
        {
            if (associatedObject == null)
                return;

            OnDetaching();

            WritePreamble();
            associatedObject = null;
            WritePostscript();
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }
}
