/*
 * Keeps a process-wide registry that maps a type to a list of instances registered under it, with
 * all changes and reads taken under one lock. Lookups go by the exact type used at registration,
 * so an instance added under a base type is found only by asking for that same type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Interfaces
{
    public class ControlServiceLocator : IMultiServiceLocator
    {
        private static readonly ControlServiceLocator instance = new ControlServiceLocator();

        private readonly IDictionary<Type, List<object>> services;

        private readonly object syncLock;

        public static ControlServiceLocator Instance => instance;

        internal ControlServiceLocator()
        {
            syncLock = new object();
            services = new Dictionary<Type, List<object>>();
        }

        public void AddItem(Type type, object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException();
            }

            lock (syncLock)
            {
                // Duplicates are kept, since the list does not check whether the instance is
                // already present.
                if (services.TryGetValue(type, out var value))
                {
                    value.Add(instance);
                    return;
                }

                value = new List<object>();
                value.Add(instance);
                services[type] = value;
            }
        }

        public void RemoveItem(Type type, object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException();
            }

            lock (syncLock)
            {
                if (services.TryGetValue(type, out var value))
                {
                    // Removes one matching entry and drops the type's key once its list is empty,
                    // so GetServices then returns an empty sequence.
                    value.Remove(instance);
                    if (value.Count == 0)
                    {
                        services.Remove(type);
                    }
                }
            }
        }

        public IEnumerable<T> GetServices<T>()
        {
            lock (syncLock)
            {
                if (services.TryGetValue(typeof(T), out var value))
                {
                    // The array snapshot lets callers enumerate after the lock is released. The
                    // cast is applied lazily during enumeration, so an instance that is not a T
                    // throws only at that point.
                    return value.ToArray().Cast<T>();
                }
            }

            return Enumerable.Empty<T>();
        }
    }
}
