#pragma warning disable 1591

namespace ElleVo.NetworkService.PubSub.Interfaces
{
    /// <summary>
    /// Common base of the update (<see cref="ISubscriptionInfo{T}"/>) and command
    /// (<see cref="ICommandSubscriptionInfo{T, TR}"/>) subscriptions, so that one catalog holds
    /// both kinds under a topic.
    /// </summary>
    public interface ISubscriptionInfo
    {
    }
}
