// Stand-in for System.Windows.Interactivity: the behaviours of one element, attached and detached as they are added and removed.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// The behaviours attached to one object (see <see cref="Interaction.GetBehaviors"/>). Adding a
    /// behaviour attaches it to that object; removing it detaches it.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> attached = new List<Behavior>();
        private DependencyObject associatedObject;

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject dependencyObject)
        {
            if (ReferenceEquals(associatedObject, dependencyObject))
                return;

            if (associatedObject != null)
                throw new InvalidOperationException("The behavior collection is already attached to another object.");

            associatedObject = dependencyObject;
            Sync();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Sync();
        }

        /// <summary>Detaches the behaviours that left the collection and attaches the new ones.</summary>
        private void Sync()
        {
            var current = this.ToList();

            foreach (var behavior in attached.Where(b => !current.Contains(b)).ToList())
            {
                behavior.Detach();
                attached.Remove(behavior);
            }

            if (associatedObject == null)
                return;

            foreach (var behavior in current.Where(b => b != null && !attached.Contains(b)))
            {
                behavior.Attach(associatedObject);
                attached.Add(behavior);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }
}
