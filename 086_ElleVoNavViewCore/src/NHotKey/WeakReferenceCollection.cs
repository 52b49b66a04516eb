/*
 * Holds items through weak references so they can still be collected; enumeration yields live
 * targets only, and dead entries are pruned by Trim, Remove, or a completed enumeration.
 */
using System;
using System.Collections; 
using System.Collections.Generic;

namespace ElleVo.NavViewCore.NHotKey
{
    internal class WeakReferenceCollection<T> : IEnumerable<T> where T : class
    {
        private readonly List<WeakReference> references = new List<WeakReference>();

        public IEnumerator<T> GetEnumerator()
        {
            foreach (WeakReference reference in this.references)
            {
                object target = reference.Target;
                if (target != null)
                    yield return (T)target;
            }

            this.Trim();
        }

        public void Add(T item)
        {
            this.references.Add(new WeakReference(item));
        }

        public void Remove(T item)
        {
            // Also drops entries already collected, since a null target falls back to item and
            // compares equal.
            this.references.RemoveAll(r => (r.Target ?? item) == item);
        }

        public void Trim()
        {
            this.references.RemoveAll(r => !r.IsAlive);
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

}
