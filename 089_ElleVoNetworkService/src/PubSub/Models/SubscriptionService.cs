/*
 * Turns subscribe and unsubscribe calls into catalog entries. Update callbacks become
 * SubscriptionInfo objects and command handlers become CommandSubscriptionInfo objects, each with
 * an optional filter. Unsubscribing builds a new entry and relies on value equality, so the caller
 * must pass the same delegate and a predicate with the same body text.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using ElleVo.NetworkService.PubSub.Interfaces;

namespace ElleVo.NetworkService.PubSub.Models
{
    public class SubscriptionService : ISubscriptionService
    {
        #region Public Properties

        /// <summary>
        /// Every call goes to this catalog; it can be swapped after construction.
        /// </summary>
        public ISubscriptionCatalog SubscriptionCatalog { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Without an argument, the service uses PubSubManager.Catalog.
        /// </summary>
        public SubscriptionService()
            : this(PubSubManager.Catalog)
        {
        }

        public SubscriptionService(ISubscriptionCatalog subscriptionCatalog)
        {
            SubscriptionCatalog = subscriptionCatalog;
        }

        #endregion

        //Subscribe
        public void Subscribe<T>(Guid topicId, Action<Guid, T> onUpdate)
        {
            Subscribe(topicId, onUpdate, null);
        }

        /// <summary>
        /// Subscribing twice with an equal delegate and the same predicate text adds no second
        /// entry. Trace shows " all " when there is no filter.
        /// </summary>
        public void Subscribe<T>(Guid topicId, Action<Guid, T> onUpdate, Expression<Func<T, bool>> predicate)
        {
            Trace.WriteLine($"Subscribing in {topicId} with expression {(predicate == null ? " all " : predicate.ToString())}");
            SubscriptionCatalog.Add(topicId, new SubscriptionInfo<T>(onUpdate, predicate));
        }

        //Unsubscribe
        public void Unsubscribe<T>(Guid topicId, Action<Guid, T> onUpdate)
        {
            Unsubscribe(topicId, onUpdate, null);
        }

        /// <summary>
        /// Removes nothing when the delegate or predicate text differs from the one used to
        /// subscribe, for example a filter written as q =&gt; ... where the subscription used p
        /// =&gt; ....
        /// </summary>
        public void Unsubscribe<T>(Guid topicId, Action<Guid, T> onUpdate, Expression<Func<T, bool>> predicate)
        {
            Trace.WriteLine($"UnSubscribing from {topicId} with expression {(predicate == null ? " all " : predicate.ToString())}");
            SubscriptionCatalog.Remove(topicId, new SubscriptionInfo<T>(onUpdate, predicate));
        }

        #region SubscribeCommand

        //Command subscribe
        public void Subscribe<T, TR>(Guid topicId, Func<Guid, T, TR> onCommand)
        {
            Subscribe(topicId, onCommand, null);
        }

        /// <summary>
        /// A command handler returns a TR. Its entry shares the topic's set with update entries and
        /// is told apart by type when read back.
        /// </summary>
        public void Subscribe<T, TR>(Guid topicId, Func<Guid, T, TR> onCommand, Expression<Func<T, bool>> predicate)
        {
            Trace.WriteLine($"Subscribing in {topicId} with expression {(predicate == null ? " all " : predicate.ToString())}");
            SubscriptionCatalog.Add(topicId, new CommandSubscriptionInfo<T, TR>(onCommand, predicate));
        }

        //Command Unsubscribe
        public void Unsubscribe<T, TR>(Guid topicId, Func<Guid, T, TR> onCommand)
        {
            Unsubscribe(topicId, onCommand, null);
        }

        /// <summary>
        /// The TR given here must match the one used to subscribe, because equality checks against
        /// ICommandSubscriptionInfo&lt;T, TR&gt;.
        /// </summary>
        public void Unsubscribe<T, TR>(Guid topicId, Func<Guid, T, TR> onCommand, Expression<Func<T, bool>> predicate)
        {
            Trace.WriteLine($"UnSubscribing from {topicId} with expression {(predicate == null ? " all " : predicate.ToString())}");
            SubscriptionCatalog.Remove(topicId, new CommandSubscriptionInfo<T, TR>(onCommand, predicate));
        }

        #endregion SubscribeCommand
    }
}
