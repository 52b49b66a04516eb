/*
 * Builds one object per device subsystem, all sharing the same ILodestarIO, and fills them from
 * the device's own listing. SyncWithDevice sends "SYS LIST" with a 30-second timeout and passes
 * the reply to ParseConfig. ParseConfig sends each line to one subsystem's ParseLine, chosen by
 * the line's first word. The "PORT" reply then goes to PortManager. Last, FindImplicitInputPorts
 * asks PortManager which ports carry DVL, SVS and pressure input messages and stores them in those
 * subsystems' configs.
 */
using System.IO;
using System.Threading.Tasks;

namespace ElleVo.IO.Lodestar.Config
{
    internal class LodestarConfig
    {
        public LodestarConfig(ILodestarIO io)
        {
            Io = io;
            Sys = new Sys(io);
            GyroCompatt = new Gc(io);
            PortManager = new PortManager(io);
            Ins = new Ins(io);
            Dvl = new Dvl(io);
            Imu = new Imu(io);
            // Press is the only subsystem that also takes PortManager, so PortManager must be
            // created above this line.
            Pressure = new Press(io, PortManager);
            TimeSystem = new TimeSystem(io);
            Svs = new Svs(io);
            Susbl = new Susbl(io);
            Gps = new Gps(io);
            Zupt = new Zupt(io);
            Zmd = new Zmd(io);
            XPos = new XPos(io);
        }

        public ILodestarIO Io { get; }

        public Sys Sys { get; }

        public Gc GyroCompatt { get; }

        public PortManager PortManager { get; }

        /// <summary>
        /// 6-state Inertial Navigation System
        /// </summary>
        public Ins Ins { get; }

        /// <summary>
        /// Doppler Velocity Log
        /// </summary>
        public Dvl Dvl { get; }

        public Imu Imu { get; }
        public Press Pressure { get; }
        public TimeSystem TimeSystem { get; }
        public Svs Svs { get; }
        public Susbl Susbl { get; }
        public Gps Gps { get; }
        public Zupt Zupt { get; }
        public Zmd Zmd { get; }
        public XPos XPos { get; }

        public async Task SyncWithDevice()
        {
            // Get the entire LIST command and split it on newlines to send it to
            // all the submodules for parsing

            string list = await Io.SendCommandAndGetReplyAsync("SYS LIST", System.TimeSpan.FromSeconds(30));
            // The listing is parsed before the PORT reply, and both are parsed before the
            // input-port lookup, because that lookup reads what PortManager has collected.
            ParseConfig(list);


            // Get the list of all open ports.
            // PORT by itself doesn't print a $PSONCFG message, so get the list
            // of ports manually.
            // OP and LOG can take an ID 0-4000 so there isn't a way to see if
            // it is running or not, so PORT is the only way
            var output = await Io.SendCommandAndGetReplyAsync("PORT");
            PortManager.ParseConnectedPort(output);

            // Runs last because FindInputMessagePort can only see ports that the two parses above
            // have already registered.
            FindImplicitInputPorts();
        }

        /// <summary>
        /// DVL and SVS get whatever FindInputMessagePort returns, even PortManager.NonePort. For
        /// pressure, each PressureDepthMessageType is tried in the order the enum declares it, and
        /// the first one that has a port sets both InputPort and MessageType. If none has a port,
        /// the pressure config is left unchanged.
        /// </summary>
        private void FindImplicitInputPorts()
        {
            Dvl.Config.DvlPort = PortManager.FindInputMessagePort("DVL");
            Svs.Config.SvsPort = PortManager.FindInputMessagePort("SVS");
            foreach (PressureDepthMessageType type in System.Enum.GetValues(typeof(PressureDepthMessageType)))
            {
                Port port = PortManager.FindInputMessagePort(type.ToLodestarString());
                if (port != PortManager.NonePort)
                {
                    Pressure.Config.InputPort = port;
                    Pressure.Config.MessageType = type;
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the text line by line and splits each line on single spaces, so split[0] is the
        /// keyword. For example, "CPU ..." and "FIRMWARE ..." both go to Sys. Matching is
        /// case-sensitive. A blank line gives split[0] == "", and like any unknown keyword it
        /// matches no case and is skipped.
        /// </summary>
        public void ParseConfig(string value)
        {
            using (StringReader reader = new StringReader(value))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var split = line.Split(' ');
                    switch (split[0])
                    {
                        // SYS
                        case "SYS":
                        case "CPU":
                        case "PWR":
                        case "FIRMWARE":
                        case "SD":
                            Sys.ParseLine(split);
                            break;
                        // GC
                        case "GC":
                            GyroCompatt.ParseLine(split);
                            break;
                        // Ports
                        case "LOG":
                        // OP, LOG, IN, PORT and TRIG lines all describe ports, so PortManager
                        // receives every one of them.
                        case "OP":
                        case "IN":
                        case "PORT":
                        case "TRIG":
                            PortManager.ParseLine(split);
                            break;
                        // DVL
                        case "DVL":
                            Dvl.ParseLine(split);
                            break;
                        case "INS":
                            Ins.ParseLine(split);
                            break;
                        case "GPS":
                            Gps.ParseLine(split);
                            break;
                        // IMU
                        case "IMU":
                            Imu.ParseLine(split);
                            break;
                        // PRESS
                        case "PRESS":
                            Pressure.ParseLine(split);
                            break;
                        // SUSBL
                        case "SUSBL":
                            Susbl.ParseLine(split);
                            break;
                        // SVS
                        case "SVS":
                            Svs.ParseLine(split);
                            break;
                        // TSYS
                        case "TSYS":
                            TimeSystem.ParseLine(split);
                            break;
                        // XPOS
                        case "XPOS":
                            XPos.ParseLine(split);
                            break;
                        // ZMD
                        case "ZMD":
                            Zmd.ParseLine(split);
                            break;
                        // ZUPT
                        case "ZUPT":
                            Zupt.ParseLine(split);
                            break;
                    }
                }
            }
        }
    }
}
