/*
 * Holds every port the device exposes and keeps them in step with it. The fixed ports are created
 * up front. SyncWithDeviceAsync then parses the PORT LIST reply line by line, adding any extra TCP
 * or UDP output ports it meets, and only afterwards asks PORT which connection is the multiplex
 * port, since that lookup searches the lists the first step fills. FindPort is the shared lookup
 * for both parsing and routing and falls back to NonePort. The input routing methods place a
 * message on one port and remove it from every other physical port that lists it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace ElleVo.IO.Lodestar.Config
{
    internal class PortManager : ConfigSection
    {
        public PortManager(ILodestarIO io) : base(io)
        {
            this.ConsolePort = LodestarSerialPort.CreateConsolePort(io);
            this.C1 = LodestarSerialPort.CreatePort("1", "C1", io);
            this.C2 = LodestarSerialPort.CreatePort("2", "C2", io);
            this.T1 = LodestarSerialPort.CreatePort("3", "T1", io);
            this.T2 = LodestarSerialPort.CreatePort("4", "T2", io);
            this.LodestarTcp = new LodestarTcpPort("4000", "4000 NET TCP", io);
            this.SdPort = new SdPort("SD", "SD", io);
            this.NonePort = new NonePort(io);
            this.additionalTcpPorts = new List<LodestarTcpPort>();
            this.additionalUdpPorts = new List<LodestarUdpPort>();
        }

        /// <summary>
        /// Null until ParseConnectedPort runs, and it can stay null if a NET reply names no known
        /// port; the multiplex methods below dereference it, so they need a completed sync.
        /// </summary>
        public Port MultiplexPort { get; private set; }

        public LodestarSerialPort ConsolePort { get; }
        public LodestarSerialPort C1 { get; }
        public LodestarSerialPort C2 { get; }
        public LodestarSerialPort T1 { get; }
        public LodestarSerialPort T2 { get; }
        public LodestarTcpPort LodestarTcp { get; }
        private readonly List<LodestarTcpPort> additionalTcpPorts;
        public IEnumerable<LodestarTcpPort> AdditionalTcpPorts => this.additionalTcpPorts;
        private readonly List<LodestarUdpPort> additionalUdpPorts;
        public SdPort SdPort { get; }
        public NonePort NonePort { get; }
        /// <summary>
        /// FindPort maps this name to MultiplexPort rather than to a fixed port.
        /// </summary>
        public const string MultiplexPortName = "Multiplex";

        public IEnumerable<Port> SerialPorts
        {
            get
            {
                yield return this.ConsolePort;
                yield return this.C1;
                yield return this.C2;
                yield return this.T1;
                yield return this.T2;
            }
        }

        public IEnumerable<LodestarTcpPort> NetworkTcpPorts
        {
            get
            {
                yield return this.LodestarTcp;
                foreach (var port in this.additionalTcpPorts)
                {
                    yield return port;
                }
            }
        }

        public IEnumerable<LodestarUdpPort> NetworkUdpPorts
        {
            get
            {
                foreach (var port in this.additionalUdpPorts)
                {
                    yield return port;
                }
            }
        }

        /// <summary>
        /// Order: NonePort, serial ports, TCP ports (port 4000 first), UDP ports, then SdPort;
        /// PhysicalIoPorts is the same without SdPort.
        /// </summary>
        public IEnumerable<Port> AllPorts
        {
            get
            {
                yield return this.NonePort;
                foreach (var port in this.SerialPorts)
                {
                    yield return port;
                }

                foreach (var port in this.NetworkTcpPorts)
                {
                    yield return port;
                }

                foreach (var port in this.NetworkUdpPorts)
                {
                    yield return port;
                }

                yield return this.SdPort;
            }
        }

        public IEnumerable<Port> PhysicalIoPorts
        {
            get
            {
                yield return this.NonePort;
                foreach (var port in this.SerialPorts)
                {
                    yield return port;
                }

                foreach (var port in this.NetworkTcpPorts)
                {
                    yield return port;
                }

                foreach (var port in this.NetworkUdpPorts)
                {
                    yield return port;
                }
            }
        }

        /// <summary>
        /// Searches serial, TCP and UDP ports in that order and returns the first whose input list
        /// holds the id, so NonePort stands for no port and SdPort is never searched.
        /// </summary>
        public Port FindInputMessagePort(string messageId) =>
            this.SerialPorts.Concat(this.NetworkTcpPorts).Concat(this.NetworkUdpPorts)
                .FirstOrDefault(i => i.InputMessages.Contains(messageId)) ?? this.NonePort;

        /// <summary>
        /// Fixed ports are checked before the additional network ports, so an extra port that
        /// shares a fixed port's id is never returned. Only the Multiplex name can yield null, when
        /// MultiplexPort is unset; every other miss returns NonePort.
        /// </summary>
        public Port FindPort(string id)
        {
            if (id == this.ConsolePort.Id)
            {
                return this.ConsolePort;
            }

            if (id == this.C1.Id)
            {
                return this.C1;
            }

            if (id == this.C2.Id)
            {
                return this.C2;
            }

            if (id == this.T1.Id)
            {
                return this.T1;
            }

            if (id == this.T2.Id)
            {
                return this.T2;
            }

            if (id == this.LodestarTcp.Id)
            {
                return this.LodestarTcp;
            }

            if (id == this.SdPort.Id)
            {
                return this.SdPort;
            }

            if (id == MultiplexPortName)
            {
                return this.MultiplexPort;
            }

            foreach (var port in this.additionalTcpPorts)
            {
                if (id == port.Id)
                {
                    return port;
                }
            }

            foreach (var port in this.additionalUdpPorts)
            {
                if (id == port.Id)
                {
                    return port;
                }
            }

            return this.NonePort;
        }

        public override async Task SyncWithDeviceAsync()
        {
            var result = await this.Io.SendCommandAndGetReplyAsync(@"PORT LIST").ConfigureAwait(false);
            this.ParseConfig(result);

            var connectedPort = await this.Io.SendCommandAndGetReplyAsync(@"PORT").ConfigureAwait(false);
            this.ParseConnectedPort(connectedPort);
        }

        private void ParseConfig(string value)
        {
            using var stringReader = new StringReader(value);

            while (stringReader.ReadLine() is { } line)
            {
                var args = line.Split(' ');
                this.ParseLine(args);
            }
        }

        public void ParseLine(string[] args)
        {
            switch (args[0])
            {
                case "OP":
                    var output = this.FindPort(args[1]);
                    // An OP line for an unknown id creates a port only when its third and fourth
                    // tokens are NET and TCP or NET and UDP. For example, "OP 4001 NET TCP" adds a
                    // TCP port with id 4001 and name "4001 NET TCP". Because FindPort then finds
                    // that port, parsing the same list again does not add it twice. Other unknown
                    // OP lines are dropped.
                    if (output == this.NonePort)
                    {
                        if (args[2] == "NET")
                        {
                            switch (args[3])
                            {
                                case "TCP":
                                    var tcp = new LodestarTcpPort($"{args[1]}", $@"{args[1]} NET TCP", this.Io);
                                    this.additionalTcpPorts.Add(tcp);
                                    tcp.ParseOutputConfig(args, 2);
                                    break;
                                case "UDP":
                                    // The UDP name also takes the fifth token, so the line must
                                    // have at least five tokens.
                                    var udp = new LodestarUdpPort($"{args[1]}", $@"{args[1]} NET UDP {args[4]}", this.Io);
                                    this.additionalUdpPorts.Add(udp);
                                    udp.ParseOutputConfig(args, 2);
                                    break;
                            }
                        }
                        break;
                    }
                    output.ParseOutputConfig(args, 2);
                    break;
                case "IN":
                    var inputIndex = 1;
                    var input = this.FindPort(args[inputIndex]);
                    // The port receives the whole line and parses it itself.
                    input?.ParseInputConfig(args);
                    break;
                case "LOG":
                    switch (args[1])
                    {
                        // LOG ROTATE and LOG PV lines are skipped rather than treated as port ids.
                        case "ROTATE":
                        case "PV":
                            break;
                        default:
                            var logPort = this.FindPort(args[1]);
                            logPort?.ParseLogConfig(args, 2);
                            break;
                    }
                    break;
                case "PORT":
                    // PORT and TRIG settings apply only to serial ports; the as cast yields null
                    // for any other port, so those lines are ignored.
                    var p = this.FindPort(args[1]) as LodestarSerialPort;
                    p?.ParsePortConfig(args, 2);
                    break;
                case "TRIG":
                    var t = this.FindPort(args[1]) as LodestarSerialPort;
                    t?.ParseTrigConfig(args);
                    break;
            }
        }

        /// <summary>
        /// TrimEnd removes the reply's trailing whitespace so the last token compares equal to a
        /// port id. For UART, the id is the third token and goes through FindPort, so a miss gives
        /// NonePort. For NET TCPIP or UDPIP, the id is the fourth token and is matched only among
        /// network ports, so a miss gives null. Any other reply leaves MultiplexPort unchanged.
        /// </summary>
        public void ParseConnectedPort(string connectedPort)
        {
            var args = connectedPort.TrimEnd().Split(' ');
            switch (args[0])
            {
                case "UART":
                    this.MultiplexPort = this.FindPort(args[2]);
                    break;
                case "NET":
                    switch (args[1])
                    {
                        case "TCPIP":
                            this.MultiplexPort = this.NetworkTcpPorts.FirstOrDefault(i => i.Id == args[3]);
                            break;
                        case "UDPIP":
                            this.MultiplexPort = this.NetworkUdpPorts.FirstOrDefault(i => i.Id == args[3]);
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes one input message to the multiplex port, to no port when given NonePort, or to a
        /// dedicated port prepared for direct use.
        /// </summary>
        public async Task SetupDirectInputMessageAsync(Port port, string messageId)
        {
            if (port == this.MultiplexPort)
            {
                // For the multiplex port, the message is added there and removed from the others,
                // leaving multiplexing and that port's outputs and logs untouched.
                await this.AddMultiplexInputMessageAsync(messageId).ConfigureAwait(false);
                return;
            }

            if (port == this.NonePort)
            {
                // Choosing NonePort removes the message from every physical port that lists it,
                // leaving it unrouted.
                foreach (var otherPort in this.PhysicalIoPorts)
                {
                    if (otherPort.InputMessages.Contains(messageId))
                    {
                        await otherPort.RemoveInputMessageAsync(messageId).ConfigureAwait(false);
                    }
                }

                return;
            }

            // set the port up to redirect
            if (port.Config.IsMultiplex)
            {
                await port.SetMultiplexAsync(false).ConfigureAwait(false);
            }

            if (!port.Config.IsEnabled)
            {
                await port.SetEnabledAsync(true).ConfigureAwait(false);
            }

            if (port.OutputMessages.Any())
            {
                await port.ClearAllOutputMessagesAsync().ConfigureAwait(false);
            }

            if (port.LogMessages.Any())
            {
                await port.ClearAllLogMessagesAsync().ConfigureAwait(false);
            }

            if (!port.InputMessages.Contains(messageId))
            {
                await port.AddInputMessageAsync(messageId).ConfigureAwait(false);
            }

            // Removal from other ports runs after the add, so the message is already on the new
            // port when it leaves the old one.
            foreach (var otherPort in this.PhysicalIoPorts)
            {
                if (otherPort != port)
                {
                    if (otherPort.InputMessages.Contains(messageId))
                    {
                        await otherPort.RemoveInputMessageAsync(messageId).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Here the order is reversed: other ports drop the message first, then the multiplex port
        /// gets it if it is missing.
        /// </summary>
        public async Task AddMultiplexInputMessageAsync(string messageId)
        {
            foreach (var port in this.PhysicalIoPorts)
            {
                if (port != this.MultiplexPort)
                {
                    if (port.InputMessages.Contains(messageId))
                    {
                        await port.RemoveInputMessageAsync(messageId).ConfigureAwait(false);
                    }
                }
            }

            if (!this.MultiplexPort.InputMessages.Contains(messageId))
            {
                await this.MultiplexPort.AddInputMessageAsync(messageId).ConfigureAwait(false);
            }
        }

        public async Task RemoveMultiplexInputMessageAsync(string messageId)
        {
            if (this.MultiplexPort.InputMessages.Contains(messageId))
            {
                await this.MultiplexPort.RemoveInputMessageAsync(messageId).ConfigureAwait(false);
            }
        }

        public async Task AddMultiplexOutputMessageAsync(string messageId, double rate = 1, MessageSource source = MessageSource.AHRS, int remotePoint = 0)
        {
            // A matching id alone is not enough: rate, source and remote point must all equal the
            // request, or the "+" command is sent again. For example, an existing entry at rate 1
            // requested at rate 2 is sent again. Rate is compared as an exact double.
            if (this.MultiplexPort?.OutputMessages.FirstOrDefault(i => i.Id == messageId) is { } msg && msg.Rate == rate && msg.Source == source && msg.RemotePoint == remotePoint)
            {
                return;
            }

            await this.MultiplexPort.AddOutputMessageAsync(messageId, rate, source, remotePoint).ConfigureAwait(false);
        }

        public async Task RemoveMultiplexOutputMessageAsync(string messageId)
        {
            if (this.MultiplexPort.OutputMessages.FirstOrDefault(i => i.Id == messageId) is { } )
            {
                await this.MultiplexPort.RemoveOutputMessageAsync(messageId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Failures are caught and written to trace output, so callers never see them; the array
        /// overload below does not catch.
        /// </summary>
        public async Task AddMultiplexLogMessageAsync(string messageId)
        {
            try
            {
                await this.MultiplexPort.AddLogMessageAsync(messageId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Trace.WriteLine($@"Error adding log message{ex}");
            }
        }

        /// <summary>
        /// All ids go into one command joined by spaces; for example, ["A", "B"] sends LOG, the
        /// command id, then "MSG + A B", and the reply replaces the whole log list.
        /// </summary>
        public async Task AddMultiplexLogMessageAsync(string[] messages, TimeSpan? timeout = null) =>
            await this.MultiplexPort.AddLogMessageAsync(string.Join(" ", messages), timeout).ConfigureAwait(false);

        /// <summary>
        /// Like the other remove methods, this sends a command only when the local list holds the
        /// id.
        /// </summary>
        public async Task RemoveMultiplexLogMessageAsync(string messageId)
        {
            if (this.MultiplexPort.LogMessages.Contains(messageId))
            {
                await this.MultiplexPort.RemoveLogMessageAsync(messageId).ConfigureAwait(false);
            }
        }
    }
}
