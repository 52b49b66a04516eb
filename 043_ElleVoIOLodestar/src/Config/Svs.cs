/*
 * Tracks the SVS type and its input port. SyncWithDeviceAsync sends SVS LIST and parses TYPE and
 * PORT lines into Config. ApplyConfigAsync sets the type when it has changed, then routes SVS
 * input messages to the configured Port object through the port manager.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    internal class SvsConfig : BindableObject, IEquatable<SvsConfig>
    {
        public SvsConfig()
        {
        }

        public SvsConfig(SvsConfig other)
        {
            SvsType = other.SvsType;
            Port = other.Port;
            SvsPort = other.SvsPort;
        }

        public SvsType SvsType { get; set; }

        public int? Port { get; set; }

        public Port SvsPort { get; set; }

        public bool Equals(SvsConfig other)
        {
            if (other == null)
                return false;

            // if the references are equal then they are equal
            if (ReferenceEquals(this, other))
                return true;


            // Only SvsType and the identity of the SvsPort object are compared; the numeric Port
            // is not.
            if (SvsType == other.SvsType
                && ReferenceEquals(SvsPort, other.SvsPort))
            {
                return true;
            }

            return false;
        }
    }

    internal class Svs : ConfigSection
    {
        public const string MacroName = "SVS";
        public const string ValeportMessageId = "VALEPORT";
        public const string PSONSSMessageId = "PSONSS";

        public Svs(ILodestarIO io)
            : base(io)
        {
            Config = new SvsConfig();
        }

        public SvsConfig Config { get; }

        private void ParseConfig(string value)
        {
            using (var reader = new StringReader(value))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var args = line.Split(' ');
                    if (args[0] == MacroName)
                        ParseLine(args);
                }
            }
        }

        public override async Task SyncWithDeviceAsync()
        {
            var value = await Io.SendCommandAndGetReplyAsync("SVS LIST");
            ParseConfig(value);
        }

        public void ParseLine(string[] args)
        {
            switch (args[1])
            {
                case "TYPE":
                    Config.SvsType = args[2].ToSvsType();
                    break;

                case "PORT":
                    // A dash means no port and maps to null; otherwise the word is parsed as an
                    // integer, so SVS PORT 3 gives 3.
                    if (args[2] == "-")
                        Config.Port = null;
                    else
                        Config.Port = int.Parse(args[2]);
                    break;
            }
        }

        public async Task SetSvsTypeAsync(SvsType value)
        {
            // The type goes out through ToLodestarString and is cached only after the reply.
            await Io.SendCommandAndGetReplyAsync("SVS TYPE " + value.ToLodestarString());
            Config.SvsType = value;
        }

        public async Task ApplyConfigAsync(SvsConfig config, PortManager portManager)
        {
            if (config.SvsType != Config.SvsType)
            {
                await SetSvsTypeAsync(config.SvsType);
            }

            // Routing is redone when the port has changed under PSONSS, and on every apply under
            // Valeport even if nothing changed; other types are not rerouted here.
            if ((config.SvsPort != Config.SvsPort && config.SvsType == SvsType.PSONSS)
                || config.SvsType == SvsType.Valeport)
            {
                // When the port is the multiplex port, no direct input setup is sent, yet Config
                // still records it as the SVS port.
                if (config.SvsPort != portManager.MultiplexPort)
                    await portManager.SetupDirectInputMessageAsync(config.SvsPort, MacroName);
                Config.SvsPort = config.SvsPort;
            }
        }
    }
}
