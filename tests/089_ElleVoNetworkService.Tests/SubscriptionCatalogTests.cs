/*
 * Stress-tests SubscriptionCatalog with concurrent adds. In each of 500 rounds, eight
 * subscriptions are added in parallel to a fresh topic, and all eight must then be listed for it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.NetworkService.PubSub.Models;
using Xunit;

namespace ElleVo.NetworkService.Tests
{
    public class SubscriptionCatalogTests
    {
        // Several subscribers that join a new topic at the same time are all kept.
        [Fact]
        public void SubscribersJoiningANewTopicTogether_AreAllKept()
        {
            var catalog = new SubscriptionCatalog();
            // Each round uses a new topic, so the parallel adds keep racing on a topic's first
            // entries.
            for (int round = 0; round < 500; round++)
            {
                var topic = Guid.NewGuid();
                var subscriptions = Enumerable.Range(0, 8)
                    .Select(i => new SubscriptionInfo<int>((id, value) => Console.Write(i)))
                    .ToArray();

                Parallel.ForEach(subscriptions, s => catalog.Add(topic, s));

                Assert.Equal(8, catalog.GetTopicSubscribers(topic).Count());
            }
        }
    }
}
