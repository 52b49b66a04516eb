using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace ElleVo.NetworkService.PubSub.Interfaces
{
    /// <summary>
    /// Interface ISubscriptionCatalog
    /// </summary>
    public interface ISubscriptionCatalog : IDisposable
    {
        /// <summary>
        /// Adds the specified subscriber.
        /// </summary>
        /// <param name="topicId">The topic id.</param>
        /// <param name="subscription">The subscription.</param>
        /// <returns><c>true</c> if added <c>false</c> if already exists <see cref="NullReferenceException"/> if argument is null</returns>
        bool Add(Guid topicId, ISubscriptionInfo subscription);
        /// <summary>
        /// Removes the specified subscriber.
        /// </summary>
        /// <param name="topicId">The topic id.</param>
        /// <param name="subscription">The subscription.</param>
        /// <returns><c>true</c> if removed <c>false</c> if doesn't exist <see cref="NullReferenceException"/> if argument is null</returns>
        bool Remove(Guid topicId, ISubscriptionInfo subscription);
        /// <summary>
        /// Checks if a subscription exists.
        /// </summary>
        /// <param name="topicId">The topic id.</param>
        /// <param name="subscription">The subscription.</param>
        /// <returns><c>true</c> if exists <c>false</c> if doesn't exist <see cref="NullReferenceException"/> if argument is null</returns>
        bool Exists(Guid topicId, ISubscriptionInfo subscription);
        /// <summary>
        /// Anies the specified topic id.
        /// </summary>
        /// <param name="topicId">The topic id.</param>
        /// <returns><c>true</c> if topic has subscriptions</returns>
        bool Any(Guid topicId);
        /// <summary>
        /// Clears the catalog of subscribers.
        /// </summary>
        /// <returns><c>true</c> if any removed</returns>
        bool ClearCatalog();
        /// <summary>
        /// Clears the topics subscribers.
        /// </summary>
        /// <param name="topicId">The topic id.</param>
        /// <returns><c>true</c> if any removed</returns>
        bool ClearTopicSubscribers(Guid topicId);
        /// <summary>
        /// Clears the topics subscribers.
        /// </summary>
        /// <param name="topicId">The topic id.</param>
        /// <returns><c>true</c> if any removed</returns>
        bool ClearTopicSubscribers<T>(Guid topicId);

        /// <summary>
        /// Gets the topic subscribers.
        /// </summary>
        /// <param name="topicId">The topic id.</param>
        IEnumerable<ISubscriptionInfo> GetTopicSubscribers(Guid topicId);
        /// <summary>
        /// Gets the topic subscribers.
        /// </summary>
        /// <param name="topicId">The topic id.</param>
        IEnumerable<ISubscriptionInfo<T>> GetTopicSubscribers<T>(Guid topicId);

        /// <summary>
        /// Gets the topic subscribers.
        /// </summary>
        /// <param name="topicId">The topic id.</param>
        /// <param name="arg">The argument.</param>
        IEnumerable<ISubscriptionInfo<T>> GetTopicSubscribers<T>(Guid topicId, T arg);

        /// <summary>
        /// Gets the command subscribers.
        /// </summary>
        /// <param name="topicId">The topic id.</param>
        /// <param name="arg">The argument.</param>
        IEnumerable<ICommandSubscriptionInfo<T, TR>> GetCommandSubscribers<T, TR>(Guid topicId, T arg);
    }
}
