/*
 * A thread-safe registry that maps topic ids to sets of subscriptions and raises events when
 * entries are added or removed. SubscriptionService adds and removes entries; publishers read them
 * back filtered by payload type and, when given an argument, by each entry's compiled predicate.
 * Each topic's set is locked on itself for every read and write. Readers get copies, so a caller
 * can enumerate while other threads change the catalog.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ElleVo.NetworkService.PubSub.Interfaces;

namespace ElleVo.NetworkService.PubSub.Models
{
    public class SubscriptionCatalog : ISubscriptionCatalog, IDisposable
    {
        /// <summary>
        /// Duplicate checks in Add and Remove use the entries' Equals and GetHashCode overrides,
        /// not reference identity.
        /// </summary>
        private ConcurrentDictionary<Guid, HashSet<ISubscriptionInfo>>  Subscribers { get; set; } = new ConcurrentDictionary<Guid, HashSet<ISubscriptionInfo>>();

        public SubscriptionCatalog()
        {
        }

        /// <summary>
        /// Always returns true. A duplicate raises no event, and the event is raised after the lock
        /// is released, so a handler can call back into the catalog without deadlocking.
        /// </summary>
        public bool Add(Guid topicId, ISubscriptionInfo subscription)
        {
            // The per-topic HashSet is created atomically and only read or changed under its own lock.
            var subscribers = Subscribers.GetOrAdd(topicId, _ => new HashSet<ISubscriptionInfo>());

            lock (subscribers)
            {
                if (subscribers.Contains(subscription))
                {
                    return true;
                }

                subscribers.Add(subscription);
            }

            NotifySubscriptionAdded(subscription);

            return true;
        }

        /// <summary>
        /// Returns false when the topic is unknown or no equal entry is found. The topic key stays
        /// even when its set becomes empty.
        /// </summary>
        public bool Remove(Guid topicId, ISubscriptionInfo subscription)
        {
            if (!Subscribers.ContainsKey(topicId))
            {
                return false;
            }

            // The stored HashSet is changed under its own lock.
            var set = Subscribers[topicId];
            bool res;
            lock (set)
            {
                res = set.Remove(subscription);
            }

            if (res)
            {
                NotifySubscriptionRemoved(subscription);
            }

            return res;
        }

        /// <summary>
        /// Unlike Add and Remove, this matches only the same instance; an equal entry that was
        /// built separately returns false.
        /// </summary>
        public bool Exists(Guid topicId, ISubscriptionInfo subscription)
        {
            if (!Subscribers.ContainsKey(topicId))
            {
                return false;
            }

            var set = Subscribers[topicId];
            lock (set)
            {
                return set.Any(p => ReferenceEquals(p, subscription));
            }
        }

        /// <summary>
        /// True whenever the topic key exists, including a set emptied by Remove, because keys are
        /// dropped only by ClearCatalog.
        /// </summary>
        public bool Any(Guid topicId)
        {
            return Subscribers.ContainsKey(topicId);
        }

        /// <summary>
        /// Returns a new set copied under the lock, or an empty set for an unknown topic, so
        /// callers never hold the live set.
        /// </summary>
        public IEnumerable<ISubscriptionInfo> GetTopicSubscribers(Guid topicId)
        {
            HashSet<ISubscriptionInfo> set;
            if (!Subscribers.TryGetValue(topicId, out set))
            {
                return new HashSet<ISubscriptionInfo>();
            }

            lock (set)
            {
                return new HashSet<ISubscriptionInfo>(set);
            }
        }

        public IEnumerable<ISubscriptionInfo<T>> GetTopicSubscribers<T>(Guid topicId)
        {
            return GetTopicSubscribers(topicId).Where(p => p is ISubscriptionInfo<T>).Select(p => p as ISubscriptionInfo<T>);
        }

        /// <summary>
        /// Keeps entries with no predicate, or whose predicate accepts arg. ToList runs every
        /// predicate once, during this call.
        /// </summary>
        public IEnumerable<ISubscriptionInfo<T>> GetTopicSubscribers<T>(Guid topicId, T arg)
        {
            return GetTopicSubscribers<T>(topicId).Where(subscription => subscription.CompiledPredicate== null || subscription.CompiledPredicate(arg)).ToList();
        }

        public IEnumerable<ICommandSubscriptionInfo<T, TR>> GetCommandSubscribers<T, TR>(Guid topicId)
        {
            return GetTopicSubscribers(topicId).Where(p => p is ICommandSubscriptionInfo<T, TR>).Select(p => p as ICommandSubscriptionInfo<T, TR>);
        }

        public IEnumerable<ICommandSubscriptionInfo<T, TR>> GetCommandSubscribers<T, TR>(Guid topicId, T arg)
        {
            return GetCommandSubscribers<T, TR>(topicId).Where(subscription => subscription.CompiledPredicate== null || subscription.CompiledPredicate(arg)).ToList();
        }

        /// <summary>
        /// Drops all topics at once and raises no removal events.
        /// </summary>
        public bool ClearCatalog()
        {
            Subscribers.Clear();
            return true;
        }

        /// <summary>
        /// Each entry goes through Remove, so a removal event fires for each one; the topic key
        /// itself remains.
        /// </summary>
        public bool ClearTopicSubscribers(Guid topicId)
        {
            // GetTopicSubscribers already returns a copy, so Remove does not change the set being enumerated.
            foreach (var topicSubscriber in GetTopicSubscribers(topicId).ToList())
            {
                Remove(topicId, topicSubscriber);
            }
            return true;
        }

        /// <summary>
        /// Only entries that implement ISubscriptionInfo&lt;T&gt; are removed; command
        /// subscriptions and other payload types stay.
        /// </summary>
        public bool ClearTopicSubscribers<T>(Guid topicId)
        {
            foreach (var topicSubscriber in GetTopicSubscribers<T>(topicId).ToList())
            {
                Remove(topicId, topicSubscriber);
            }
            return true;
        }

        public event EventHandler<SubscriptionEventArgs> OnSubscriptionAdded;

        private void NotifySubscriptionAdded(ISubscriptionInfo subscriptionInfo)
        {
            OnSubscriptionAdded?.Invoke(this, new SubscriptionEventArgs(subscriptionInfo));
        }
        public event EventHandler<SubscriptionEventArgs> OnSubscriptionRemoved;

        private void NotifySubscriptionRemoved(ISubscriptionInfo subscriptionInfo)
        {
            OnSubscriptionRemoved?.Invoke(this, new SubscriptionEventArgs(subscriptionInfo));
        }

        #region IDisposable Members

        /// <summary>
        /// Drops the whole dictionary without raising removal events.
        /// </summary>
        public void Dispose()
        {
            Subscribers = null; // Empty our list of subscribers.

            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
