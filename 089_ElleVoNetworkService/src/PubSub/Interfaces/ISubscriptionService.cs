/*
 * A contract for registering and removing handlers that are keyed by a Guid topic. Update handlers
 * receive a payload of type T, and command handlers also return a TR. Each form can carry an
 * expression predicate over T, and each Unsubscribe overload matches a Subscribe overload with the
 * same parameters.
 */
using System;
using System.Linq.Expressions;

#pragma warning disable 1591

namespace ElleVo.NetworkService.PubSub.Interfaces
{
    public interface ISubscriptionService
    {
        void Subscribe<T>(Guid topicId, Action<Guid, T> onUpdate);
        void Subscribe<T>(Guid topicId, Action<Guid, T> onUpdate, Expression<Func<T, bool>> predicate);
        void Subscribe<T, TR>(Guid topicId, Func<Guid, T, TR> onCommand);
        void Subscribe<T, TR>(Guid topicId, Func<Guid, T, TR> onCommand, Expression<Func<T, bool>> predicate);
        void Unsubscribe<T>(Guid topicId, Action<Guid, T> onUpdate);
        void Unsubscribe<T>(Guid topicId, Action<Guid, T> onUpdate, Expression<Func<T, bool>> predicate);
        void Unsubscribe<T, TR>(Guid topicId, Func<Guid, T, TR> onCommand);
        void Unsubscribe<T, TR>(Guid topicId, Func<Guid, T, TR> onCommand, Expression<Func<T, bool>> predicate);
    }
}
