/*
 * Reads the unit's network and auto-shutdown settings and wraps its system commands.
 * SyncWithDeviceAsync sends SYS NET and passes each SYS reply line to ParseSysLine. ParseSysLine
 * stores the IP address, net mask, MAC and auto-shutdown state, and hands lever arm and remote
 * point lines to a RemotePointManager built on the same IO. The commands send fixed strings and
 * await the reply; only SetAutoShutdownAsync also updates cached state.
 */
using System;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using ElleVo.IO.Lodestar.Models;

namespace ElleVo.IO.Lodestar.Config
{
    internal class Sys : ConfigSection
    {
        public Sys(ILodestarIO io)
            : base(io)
        {
            RemotePointManager = new RemotePointManager(io);
        }

        public IPAddress IpAddress { get; private set; }

        public IPAddress NetMask { get; private set; }

        public string MacAddress { get; private set; }

        public bool AutoShutdownEnabled { get; private set; }

        public TimeSpan? AutoShutdownDelay { get; private set; }

        public string FirwareVersion { get; private set; }

        public string FirwareTimeStamp { get; private set; }

        public RemotePointManager RemotePointManager { get; private set; }

        public override async Task SyncWithDeviceAsync()
        {
            var value = await Io.SendCommandAndGetReplyAsync("SYS NET");
            ParseConfig(value);
        }

        private void ParseConfig(string value)
        {
            using (var reader = new StringReader(value))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var args = line.Split(' ');
                    if (args[0] == "SYS")
                        ParseLine(args);
                }
            }
        }

        public void ParseLine(string[] args)
        {
            // Dispatches on the first word. ParseConfig forwards only SYS lines, but ParseLine is
            // public and also takes FIRMWARE lines, storing args[1] as the version and args[2] as
            // the timestamp.
            switch (args[0])
            {
                case "SYS":
                    ParseSysLine(args);
                    break;

                case "FIRMWARE":
                    FirwareVersion = args[1];
                    FirwareTimeStamp = args[2];
                    break;

                case "CPU":
                case "PWR":
                case "SD":
                    // NO PARSER
                    break;
            }
        }

        private void ParseSysLine(string[] args)
        {
            switch (args[1])
            {
                case "NET":
                    // IPAddress.Parse throws FormatException if either word is not a valid
                    // address.
                    IpAddress = IPAddress.Parse(args[2]);
                    NetMask = IPAddress.Parse(args[3]);
                    break;
                case "MAC":
                    MacAddress = args[2];
                    break;
                // Keywords with an empty case are accepted and ignored, the same as keywords not
                // listed.
                case "LTL": break;
                case "LA":
                case "MA":
                case "RP":
                case "RPHV":
                    RemotePointManager.ParseLine(args);
                    break;
                case "CMDS": break;
                case "PTPENABLE": break;
                case "AUTOSHUTDOWN":
                    // args[2] is the on/off flag. The delay is read only from a line of five or
                    // more words, taking args[4] in milliseconds, so AUTOSHUTDOWN 1 DELAY 5000
                    // gives 5 s; a shorter line keeps the previous delay.
                    AutoShutdownEnabled = args[2].FromLodestarBool();
                    if (args.Length > 4)
                        AutoShutdownDelay = TimeSpan.FromMilliseconds(int.Parse(args[4]));
                    break;
                case "IMUSENS": break;
                case "GYROCOMPATT": break;
                case "SPRINTNAV": break;
                case "SOUND": break;

            }
        }

        #region Commands

        public async Task RebootAsync()
        {
            await Io.SendCommandAndGetReplyAsync("SYS RST");
        }

        public async Task ResetEthernetAsync()
        {
            await Io.SendCommandAndGetReplyAsync("SYS NET RST");
        }

        public async Task LoadFactoryAsync()
        {
            await Io.SendCommandAndGetReplyAsync("SYS LOAD FACTORY");
        }

        public async Task SaveToFlashAsync()
        {
            await Io.SendCommandAndGetReplyAsync("SYS SAVE FLASH");
        }

        public async Task ShutDownAsync()
        {
            await Io.SendCommandAndGetReplyAsync("SYS SHUTDOWN");
        }

        /// <summary>
        /// A 90 s delay builds SYS AUTOSHUTDOWN 1 DELAY 90, and a null delay omits DELAY. F0
        /// rounds, so 89.6 s is sent as 90. The cache changes only after the reply.
        /// </summary>
        public async Task SetAutoShutdownAsync(bool isEnabled, TimeSpan? autoShutdownDelay)
        {
            var command = "SYS AUTOSHUTDOWN";
            command += isEnabled ? " 1" : " 0";
            if (autoShutdownDelay != null)
                command += $" DELAY {autoShutdownDelay.Value.TotalSeconds:F0}";

            await Io.SendCommandAndGetReplyAsync(command);
            AutoShutdownEnabled = isEnabled;
            AutoShutdownDelay = autoShutdownDelay;
        }

        #endregion
    }
}
