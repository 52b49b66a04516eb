/*
 * Drives the Fusion2 JSON protocol through a fake client and a recording system. The client parses
 * each sent request, keeps it, and feeds the reply the test supplies straight back into
 * ProcessMessage, so a response arrives before the send returns. Published orientations and
 * positions are routed to the system with vehicle and solution ids taken from the URI, and
 * requests are checked for method, percent-encoded URI, parsed reply and timeout. Init and Cleanup
 * surround the tests that wait for a reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.IO.Ixmebex.Fusion2.Models;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ElleVo.IO.Ixmebex.Tests
{
    public class Fusion2JsonTests
    {
        /// <summary>
        /// Answers each request at once with the reply that the test gives, as the device would.
        /// </summary>
        private class Client : IFusion2Client
        {
            public Fusion2Json Protocol;
            /// <summary>
            /// The default reply is null, which sends nothing back; the timeout test relies on
            /// this.
            /// </summary>
            public Func<JObject, string> Reply = request => null;
            public readonly List<JObject> Sent = new List<JObject>();

            public void SendMessage(string jsonString)
            {
                var request = JObject.Parse(jsonString);
                Sent.Add(request);
                var reply = Reply(request);
                // The reply is processed synchronously inside SendMessage, so Protocol must be set
                // before the protocol sends anything.
                if (reply != null) Protocol.ProcessMessage(reply);
            }
        }

        /// <summary>
        /// Records what the protocol hands to the system (the real solutions need the geodetic
        /// database, which the tests don't set up).
        /// </summary>
        private class Recorder : IFusionSystem
        {
            /// <summary>
            /// Each entry is vehicle id, solution id and the object passed on, with null for ids a
            /// call does not carry.
            /// </summary>
            public readonly List<(string, string, object)> Updates = new List<(string, string, object)>();
            public XElement ToXElement(XName name) => null;
            public void FromXElement(XElement element) { }
            public string DisplayName => "";
            public DataSource DataSource => null;
            public List<FusionVehicle> Vehicles { get; } = new List<FusionVehicle>();
            /// <summary>
            /// The event accessors do nothing, so handlers added to Changed are never kept or
            /// raised.
            /// </summary>
            public event EventHandler Changed { add { } remove { } }
            public void Init() { }
            public void Cleanup() { }
            public FusionSystemConfig GetFusionSystemConfig() => new FusionSystemConfig();
            public void SetFusionSystemConfig(FusionSystemConfig config) { }
            public void DownloadFusionConfiguration() { }
            public void UpdateSystem(SystemResponse systemResponse) => Updates.Add((null, null, systemResponse));
            public void UpdateVehicles(List<Vehicle> vehicles) => Updates.Add((null, null, vehicles));
            public void UpdateVehicle(Vehicle vehicle) => Updates.Add((vehicle.ID, null, vehicle));
            public void UpdateSolution(string vehicleId, Solution solution) => Updates.Add((vehicleId, null, solution));
            public void UpdatePosition(string vehicleId, string solutionId, Position position) => Updates.Add((vehicleId, solutionId, position));
            public void UpdateOrientation(string vehicleId, string solutionId, Orientation orientation) => Updates.Add((vehicleId, solutionId, orientation));
        }

        /// <summary>
        /// The client needs the protocol and the protocol needs the client, so the client's
        /// reference is set after construction; FusionSystem must be set before messages arrive so
        /// updates have a target.
        /// </summary>
        private static (Fusion2Json, Recorder, Client) Create()
        {
            var client = new Client();
            var protocol = new Fusion2Json(client);
            client.Protocol = protocol;
            var system = new Recorder();
            protocol.FusionSystem = system;
            return (protocol, system, client);
        }

        [Fact]
        public void PublishedOrientationAndPositionReachTheirSolution()
        {
            var (protocol, system, _) = Create();

            // The URI "/orientations/v%201/s1" names vehicle "v 1" once percent-decoded and
            // solution "s1".
            protocol.ProcessMessage("{\"Method\":\"PUBLISH\",\"URI\":\"/orientations/v%201/s1\",\"Data\":{\"Time\":1.7e9,\"Heading\":123.5,\"Pitch\":-1.25,\"Roll\":2.5}}");
            protocol.ProcessMessage("{\"Method\":\"PUBLISH\",\"URI\":\"/positions/v%201/s1\",\"Data\":{\"Time\":1.7e9,\"Latitude\":58.1,\"Longitude\":5.2,\"Height\":-250.5,\"CRSCode\":4326,\"SemiMajor\":2,\"SemiMinor\":1,\"Theta\":30}}");

            // Updates are recorded in processing order, so the orientation comes first and the
            // position second.
            Assert.Equal(2, system.Updates.Count);
            Assert.All(system.Updates, i => Assert.Equal(("v 1", "s1"), (i.Item1, i.Item2)));
            var orientation = (Orientation)system.Updates[0].Item3;
            Assert.Equal((1.7e9, 123.5, -1.25, 2.5), (orientation.Time, orientation.Heading, orientation.Pitch, orientation.Roll));
            var position = (Position)system.Updates[1].Item3;
            Assert.Equal((58.1, 5.2, -250.5, 4326), (position.Latitude, position.Longitude, position.Height, position.CRSCode));
            Assert.Equal((2.0, 1.0, 30.0), (position.SemiMajor, position.SemiMinor, position.Theta));
        }

        [Fact]
        public void PublishWithoutSolutionSegmentIsIgnored()
        {
            var (protocol, system, _) = Create();

            // The URI stops after the vehicle, with no solution segment, and the message produces
            // no update.
            protocol.ProcessMessage("{\"Method\":\"PUBLISH\",\"URI\":\"/positions/v1\",\"Data\":{\"Time\":0}}");

            Assert.Empty(system.Updates);
        }

        [Fact]
        public void SolutionRequestGetsItsReply()
        {
            var (protocol, _, client) = Create();
            // The reply copies the request's URI back so it answers that request; the periods are
            // ISO 8601 durations, PT0.5S being half a second.
            client.Reply = request => "{\"Method\":\"RESPONSE\",\"URI\":\"" + request["URI"] + "\",\"Data\":{\"Id\":\"s 1\",\"Name\":\"Main\",\"PositionPeriod\":\"PT0.5S\",\"OrientationPeriod\":\"PT1S\"}}";
            protocol.Init();

            // Blocking on Result works here because the reply was already processed inside
            // SendMessage.
            var solution = protocol.GetSolutionAsync("s 1").Result;
            protocol.Cleanup();

            Assert.Equal("GET", (string)client.Sent.Single()["Method"]);
            // The space in "s 1" is sent percent-encoded in the URI.
            Assert.Equal("/solutions/s%201", (string)client.Sent.Single()["URI"]);
            Assert.Equal("Main", solution.Name);
            Assert.Equal(TimeSpan.FromSeconds(0.5), solution.PositionPeriodTimeSpan);
            Assert.Equal(TimeSpan.FromSeconds(1), solution.OrientationPeriodTimeSpan);
        }

        [Fact]
        public void RequestWithoutReplyTimesOut()
        {
            var (protocol, _, _) = Create();
            protocol.Init();

            // No reply comes back, so the 50 ms timeout ends the request; Wait wraps the
            // TimeoutException in an AggregateException.
            var ex = Assert.Throws<AggregateException>(() => protocol.GetVehiclesAsync(TimeSpan.FromMilliseconds(50)).Wait());
            protocol.Cleanup();

            Assert.IsType<TimeoutException>(ex.InnerException);
        }

        [Fact]
        public void AcousticsUpdateSendsOnlyTheFlag()
        {
            var (protocol, _, client) = Create();

            protocol.UpdateVehicleAcoustics("v 1", false);

            // The whole compact JSON is compared, so the request must hold the method, the encoded
            // URI and a Data object with only the Acoustics flag.
            Assert.Equal("{\"Method\":\"PUT\",\"URI\":\"/vehicles/v%201\",\"Data\":{\"Acoustics\":false}}", client.Sent.Single().ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
