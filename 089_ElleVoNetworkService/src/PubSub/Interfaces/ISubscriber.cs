/*
 * A contract for receiving a typed payload that is published on a Guid topic.
 */
using System;

#pragma warning disable 1591

namespace ElleVo.NetworkService.PubSub.Interfaces
{
    public interface ISubscriber<T>
    {
        void OnTopicPublished(Guid id, T args);
    }
}
