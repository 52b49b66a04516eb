/*
 * Keeps a list of registered instances for each contract type in one dictionary, and every read or
 * change of it happens under a lock on that dictionary.
 */
namespace ElleVo.Framework.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    /// <summary>
    /// The program's one runtime registry, exported through MEF for the parts that import it.
    /// </summary>
    [Export(typeof(IRuntimeRegistry))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RuntimeRegistry : IRuntimeRegistry
    {
        /// <summary>
        /// Keyed by the generic argument T, not by the instance's runtime type, so one object added
        /// under two contracts sits in two lists.
        /// </summary>
        private readonly Dictionary<Type, List<object>> instances = new Dictionary<Type, List<object>>();

        public void AddInstance<T>(T instance) where T : class
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            lock (instances)
            {
                if (!instances.TryGetValue(typeof(T), out var list))
                {
                    list = new List<object>();
                    instances.Add(typeof(T), list);
                }

                // Contains uses the object's Equals, so adding an equal instance a second time is
                // ignored.
                if (!list.Contains(instance))
                    list.Add(instance);
            }
        }

        public void RemoveInstance<T>(T instance) where T : class
        {
            lock (instances)
            {
                // A list emptied by removals stays in the dictionary.
                if (instances.TryGetValue(typeof(T), out var list))
                    list.Remove(instance);
            }
        }
    }
}
