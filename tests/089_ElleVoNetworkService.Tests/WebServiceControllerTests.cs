using System;
using System.Reflection;
using System.Threading.Tasks;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using Xunit;

namespace ElleVo.NetworkService.Tests
{
    public class WebServiceControllerTests
    {
        // A load still waiting for its servers that is stopped by an unload reports no loaded
        // service, since no clients, cache or database client were set up.
        [Fact]
        public async Task LoadCancelledByUnloadBeforeTheServersAnswer_DoesNotReportLoaded()
        {
            var controller = new WebServiceController(null);
            typeof(WebServiceController).GetField("networkJobRunner", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(controller, new NetworkJobRunner());
            // Nothing listens on port 1, so both connections keep retrying.
            controller.ServerConfig.RedisSettings.ConnectionString = "127.0.0.1:1,connectTimeout=500";
            controller.ServerConfig.RedisSettings.IsEnabled = true;
            controller.ServerConfig.MongoSettings.ConnectionString = "mongodb://127.0.0.1:1";
            controller.ServerConfig.MongoSettings.IsEnabled = true;
            int loaded = 0, unloaded = 0;
            controller.ServiceLoaded += (s, e) => loaded++;
            controller.ServiceUnloaded += (s, e) => unloaded++;

            Task load = controller.LoadAsync();
            await Task.Delay(TimeSpan.FromSeconds(1));
            controller.Unload();
            Assert.True(await Task.WhenAny(load, Task.Delay(TimeSpan.FromSeconds(30))) == load, "the load did not end");

            Assert.Equal(1, unloaded);
            Assert.Equal(0, loaded);
        }
    }
}
