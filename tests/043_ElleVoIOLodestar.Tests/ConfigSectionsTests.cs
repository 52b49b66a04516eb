/*
 * Exercises the Lodestar configuration sections through a fake link that records each command,
 * with no unit attached. Reply text given to ParseConfig fills the sections, and setter calls are
 * checked by the exact command strings they send. Under a comma-decimal culture, both directions
 * are checked to keep dot decimals. Further tests cover copying INS settings, routing an input
 * onto a multiplex port, priority-based subsea aiding, and an XML round trip of the providers'
 * latency.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Lodestar.Config;
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Lodestar.Tests
{
    public class ConfigSectionsTests
    {
        // Records each command and answers with an empty reply.
        private sealed class RecordingLink : ILodestarIO
        {
            /// <summary>
            /// Commands in the order they were sent; tests index it by position, so the order of
            /// the calls is part of what they check.
            /// </summary>
            public readonly List<string> Sent = new List<string>();
            /// <summary>
            /// Neither no-reply send is supported, so a test whose code path reaches one fails with
            /// NotSupportedException.
            /// </summary>
            public void SendMessageNoReply(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public Task<bool> SendMessageNoReplyAsync(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            /// <summary>
            /// Returns an already completed task, so a Wait() on a command cannot block, whatever
            /// the section does with the empty reply.
            /// </summary>
            public Task<string> SendCommandAndGetReplyAsync(string message, TimeSpan? timeout = null, CancellationToken ct = default)
            {
                Sent.Add(message);
                return Task.FromResult(string.Empty);
            }
        }

        /// <summary>
        /// German formats and parses 1.5 as "1,5", which exposes any culture-sensitive conversion.
        /// The finally block restores the saved culture even when the action throws, so later tests
        /// on the same thread are unaffected.
        /// </summary>
        private static void InGerman(Action action)
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = saved; }
        }

        [Fact]
        public void DotDecimalRepliesAreReadUnderCommaCulture()
        {
            var config = new LodestarConfig(new RecordingLink());

            // Each newline-separated line is one section's reply; OP 1 fills port C1.
            InGerman(() => config.ParseConfig("GPS LA 1.5 0.25 2.0\nIMU MA 0.5 1.5 90.25\nZUPT MAXVEL 0.5\nOP 1 MSG NAV 0.5 SRC 1"));

            Assert.Equal(1.5, config.Gps.Config.Forward.Metres, 9);
            Assert.Equal(90.25, config.Imu.Config.Heading.DecimalDegrees, 9);
            Assert.Equal(0.5, config.Zupt.Config.MaxVelocity.MetresPerSecond, 9);
            Assert.Equal(0.5, config.PortManager.C1.OutputMessages[0].Rate, 9);
        }

        [Fact]
        public void CommandsCarryDotDecimalsUnderCommaCulture()
        {
            var link = new RecordingLink();
            var config = new LodestarConfig(link);
            var point = new LodestarRemotePointConfig("1") { X = Length.FromMetres(1.5), Y = Length.FromMetres(0), Z = Length.FromMetres(0) };
            string pointLine = null;

            InGerman(() =>
            {
                // Each call is waited on inside the action, so its command is built and sent
                // before InGerman restores the culture.
                config.Gps.SetLeverArmAsync(Length.FromMetres(1.5), Length.FromMetres(0.25), Length.FromMetres(2)).Wait();
                config.Zupt.SetMaxVelocityLimitAsync(Speed.FromMetersPerSecond(0.5)).Wait();
                config.PortManager.C1.AddOutputMessageAsync("NAV", 0.5).Wait();
                pointLine = point.GetLeverArmString();
            });

            // The lever arm is written with five decimals: 1.5 becomes "1.50000" and 2 becomes
            // "2.00000".
            Assert.Equal("GPS LA 1.50000 0.25000 2.00000", link.Sent[0]);
            // Max velocity is written with seven decimals, and the output message gets "+", SRC 0
            // and RP 0.
            Assert.Equal("ZUPT MAXVEL 0.5000000", link.Sent[1]);
            Assert.Equal("OP 1 MSG + NAV 0.5 SRC 0 RP 0", link.Sent[2]);
            // GetLeverArmString only returns the line, so this line is not in Sent; it uses six
            // decimals.
            Assert.Equal("SYS LA 1 1.500000 0.000000 0.000000", pointLine);
        }

        [Fact]
        public void PpsPortIsReadFromTheUnit()
        {
            var config = new LodestarConfig(new RecordingLink());
            config.ParseConfig("TSYS PPS C1");
            Assert.Equal(PpsPort.C1, config.TimeSystem.Config.PpsPort);
        }

        [Fact]
        public void InsConfigCopyEqualsItsSource()
        {
            var config = new LodestarConfig(new RecordingLink());
            config.ParseConfig("INS KFREJFILT GPS 3 DVL 2");
            Assert.True(new InsConfig(config.Ins.Config).Equals(config.Ins.Config));
        }

        [Fact]
        public async Task RoutingToTheMultiplexPortKeepsItsOutputs()
        {
            var link = new RecordingLink();
            var config = new LodestarConfig(link);
            var ports = config.PortManager;
            // C1 is marked multiplex, enabled and given one NAV output before the input is routed
            // to it.
            config.ParseConfig("OP 1 MULTIPLEX 1\nOP 1 EN 1\nOP 1 MSG NAV 1.0");
            ports.ParseConnectedPort("UART C1 1");

            await ports.SetupDirectInputMessageAsync(ports.C1, "SVS");

            // Routing sends one IN command and nothing that clears C1's multiplex flag or its
            // outputs.
            Assert.Equal(new[] { "IN 1 MSG + SVS" }, link.Sent);
            Assert.True(ports.C1.Config.IsMultiplex);
            Assert.Single(ports.C1.OutputMessages);
        }

        [Fact]
        public async Task SubseaPriorityKeepsAFreshSubseaSource()
        {
            var link = new RecordingLink();
            var system = new LodestarSystem(new DataSource(new UniqueCategory("Test")), link);
            var switching = system.LodestarAiding.PositionAidingSwitching;
            // Initialize is called before UpdateConfig, as in normal use.
            switching.Initialize();
            switching.UpdateConfig(new PositionAidingSwitchingConfig { SwitchingMethod = SwitchingMethod.PrioritySubsea });

            // An accepted SUSBL status received just now.
            system.SUsblObservationStatus = new SUsblObservationStatus(TimeController.SystemNow, new byte[33], 0, 33);
            // A status stamped with the current system time counts as fresh, so priority switching
            // selects SUSBL and sends one INS USE command.
            await switching.CheckSources();

            Assert.Equal(new[] { "INS USE + SUSBL" }, link.Sent);
        }

        [Fact]
        public void ProvidersReadBackWhatTheyWrite()
        {
            var elevation = new ElevationProvider();
            elevation.Config.Latency = TimeSpan.FromSeconds(0.5);
            var position = new Geographic2DProvider(null);
            position.Config.Latency = TimeSpan.FromSeconds(0.25);

            var elevationCopy = new ElevationProvider();
            // The copy starts from a default provider, so the latency can only come from the XML;
            // the element name is arbitrary.
            elevationCopy.FromXElement(elevation.ToXElement("E"));
            var positionCopy = new Geographic2DProvider(null);
            positionCopy.FromXElement(position.ToXElement("P"));

            Assert.Equal(TimeSpan.FromSeconds(0.5), elevationCopy.Config.Latency);
            Assert.Equal(TimeSpan.FromSeconds(0.25), positionCopy.Config.Latency);
        }
    }
}
