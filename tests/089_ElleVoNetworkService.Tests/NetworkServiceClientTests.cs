using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.Models;
using Xunit;

namespace ElleVo.NetworkService.Tests
{
    public class NetworkServiceClientTests
    {
        // A service switched off in the saved settings starts its links once the user switches it
        // on; the service only starts them while it is enabled.
        [Fact]
        public void ServiceSwitchedOnAfterASavedOff_StartsItsLinks()
        {
            var client = new LinkCountingClient();
            client.FromXElement(new XElement("Service", new XAttribute("Enabled", false)));

            client.IsEnabled = true;

            Assert.True(client.IsEnabled);
            Assert.Equal(1, client.Started);
        }

        private sealed class LinkCountingClient : NetworkServiceClient
        {
            public LinkCountingClient() : base(new UniqueName(Guid.NewGuid(), "Chat", "Chat service")) { }

            public int Started { get; private set; }

            public override Task LoadAsync()
            {
                if (IsEnabled)
                    Started++;
                return Task.CompletedTask;
            }

            public override Task UnloadAsync() => Task.CompletedTask;
        }
    }
}
