/*
 * Event arguments carrying the ISubscriptionInfo that a catalog has just added or removed.
 */
using System;

namespace ElleVo.NetworkService.PubSub.Interfaces
{
    public class SubscriptionEventArgs : EventArgs
    {
        public ISubscriptionInfo SubscriptionInfo { get; set; }

        public SubscriptionEventArgs() { }

        public SubscriptionEventArgs(ISubscriptionInfo subscriptionInfo) { this.SubscriptionInfo = subscriptionInfo; }
    }
}
