// Stand-in for System.Windows.Interactivity: the typed behaviour base whose AssociatedObject is a T.
namespace System.Windows.Interactivity
{
    /// <summary>A behaviour that can only be attached to a <typeparamref name="T"/>.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        /// <summary>The object this behaviour is attached to, or null.</summary>
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }
}
