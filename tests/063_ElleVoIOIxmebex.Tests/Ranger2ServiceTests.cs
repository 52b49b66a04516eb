/*
 * Drives the Ranger 2 service through a fake client that echoes each Set request's Job back as a
 * SynchStatus reply, after an optional edit by the test. Requests must write numbers with a point
 * decimal whatever the thread culture, and spans as whole seconds. A reply whose job differs from
 * the request in one attribute must fail with InvalidResponseException.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Acoustics.IO.Ranger2;
using ElleVo.IO.Ixmebex.Ranger2.Models;
using Xunit;

namespace ElleVo.IO.Ixmebex.Tests
{
    public class Ranger2ServiceTests
    {
        /// <summary>
        /// Echoes each Set request's job back as the reply, after the test's edit.
        /// </summary>
        private class Echo : IRanger2Client
        {
            public Ranger2Service Service;
            public Func<string, string> Edit = request => request;
            public string Sent;

            public void SendMessage(string request)
            {
                Sent = request;
                // The request is XML with a Set element holding a Job; the edited Job is wrapped
                // as RemoteControl/SynchStatus and handed back to the service before SendMessage
                // returns.
                var job = XElement.Parse(Edit(request)).Element("Set").Element("Job");
                Service.ProcessMessage(new XElement("RemoteControl", new XElement("SynchStatus", job)).ToString());
            }
        }

        private static (Ranger2Service, Echo) Create()
        {
            var echo = new Echo();
            // The one-second timeout bounds any wait should an echo not be accepted; Init must run
            // before requests are sent.
            echo.Service = new Ranger2Service(echo) { MessageTimeout = TimeSpan.FromSeconds(1) };
            echo.Service.Init();
            return (echo.Service, echo);
        }

        [Fact]
        public async Task RequestsCarryInvariantNumbersAndWholeSpans()
        {
            var (service, echo) = Create();
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE is active only while the request is built and sent, which happens inside the
            // call; the culture is restored before the await so the rest of the test runs under
            // the old culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Task speed;
            try
            {
                speed = service.SetSurfaceSoundSpeedAsync(1500.5);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            await speed;
            // Under de-DE, 1500.5 would be written with a comma, so the point proves the request
            // is formatted with a fixed culture.
            Assert.Contains(@"SurfaceSoundSpeed=""1500.5""", echo.Sent);

            await service.SetTimeSyncAsync(TimeSpan.FromSeconds(90), TimeSpan.FromSeconds(75), true);
            // 90 s and 75 s are written as the whole numbers "90" and "75".
            Assert.Contains(@"TimeSyncWindowSeconds=""90"" TimeSyncOffsetSeconds=""75""", echo.Sent);
            service.Cleanup();
        }

        [Fact]
        public async Task EchoWithOneValueChangedIsRejected()
        {
            var (service, echo) = Create();

            // Only one attribute of the echo is changed, which is enough for the service to reject
            // the reply.
            echo.Edit = request => request.Replace(@"AsyncAlarmOutputEnabled=""True""", @"AsyncAlarmOutputEnabled=""False""");
            await Assert.ThrowsAsync<InvalidResponseException>(() =>
                service.SetAsyncOutputAsync(true, true, true, true, true, TimeSpan.FromSeconds(1)));

            // Here the window is 5 s, so the request carries "5" and the edited echo returns "6".
            echo.Edit = request => request.Replace(@"TimeSyncWindowSeconds=""5""", @"TimeSyncWindowSeconds=""6""");
            await Assert.ThrowsAsync<InvalidResponseException>(() =>
                service.SetTimeSyncAsync(TimeSpan.FromSeconds(5), TimeSpan.Zero, true));
            service.Cleanup();
        }
    }
}
