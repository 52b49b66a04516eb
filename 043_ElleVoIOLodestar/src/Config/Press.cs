/*
 * Keeps a cached PressConfig that mirrors the device's PRESS settings and pushes changes to it.
 * SyncWithDeviceAsync sends PRESS LIST and passes every reply line whose first word is PRESS
 * through ParseLine into Config. Each Set method sends one command and writes Config only after
 * the awaited reply, so a failed send leaves the cache unchanged. ApplyConfigAsync compares a
 * desired config with that cache and sends only the changed settings. It then routes the chosen
 * pressure depth message to its input port and the other message types to NonePort.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.Config
{
    internal class Press : ConfigSection
    {
        private readonly PortManager ports;

        public Press(ILodestarIO io, PortManager ports)
            : base(io)
        {
            this.ports = ports;
            // Config starts as a fresh PressConfig until a sync fills it. ApplyConfigAsync
            // compares against it, so before any sync every field that differs from the
            // PressConfig defaults is sent.
            Config = new PressConfig();
        }

        public PressConfig Config { get; }

        private void ParseConfig(string value)
        {
            using (var reader = new StringReader(value))
            {
                string line;
                // Lines are split on single spaces, so a blank line gives an empty args[0] and is
                // skipped.
                while ((line = reader.ReadLine()) != null)
                {
                    var args = line.Split(' ');
                    if (args[0] == "PRESS")
                        ParseLine(args);
                }
            }
        }

        public override async Task SyncWithDeviceAsync()
        {
            var bulkReply = await Io.SendCommandAndGetReplyAsync("PRESS LIST");
            ParseConfig(bulkReply);
        }

        /// <summary>
        /// args[1] picks the setting; unknown keywords are ignored. A short line throws
        /// IndexOutOfRangeException, and double.Parse uses the invariant culture.
        /// </summary>
        public void ParseLine(string[] args)
        {
            switch (args[1])
            {
                case "LA":
                    // LA carries forward, starboard and down in metres, in that order; PRESS LA
                    // 0.5 -0.1 1.2 sets 0.5 m, -0.1 m and 1.2 m.
                    Config.Forward = Length.FromMetres(double.Parse(args[2], CultureInfo.InvariantCulture));
                    Config.Starboard = Length.FromMetres(double.Parse(args[3], CultureInfo.InvariantCulture));
                    Config.Down = Length.FromMetres(double.Parse(args[4], CultureInfo.InvariantCulture));
                    break;
                case "OFFSET":
                    Config.Offset = Length.FromMetres(double.Parse(args[2], CultureInfo.InvariantCulture));
                    break;
                case "KELLRATE":
                    Config.KellRate = double.Parse(args[2], CultureInfo.InvariantCulture);
                    break;
                case "RCHANGE":
                    Config.RChange = Speed.FromMetersPerSecond(double.Parse(args[2], CultureInfo.InvariantCulture));
                    break;
            }
        }

        public async Task SetLeverArmAsync(Length forward, Length starboard, Length down)
        {
            // Invariant formatting keeps a dot as the decimal separator whatever the host culture;
            // a forward arm of 1.2 m goes out as 1.20000.
            await Io.SendCommandAndGetReplyAsync(
                FormattableString.Invariant($"PRESS LA {forward.Metres:F5} {starboard.Metres:F5} {down.Metres:F5}"));
            Config.Forward = forward;
            Config.Starboard = starboard;
            Config.Down = down;
        }

        public async Task SetOffsetAsync(Length value)
        {
            await Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"PRESS OFFSET {value.Metres:F5}"));
            Config.Offset = value;
        }

        public async Task SetKellerRateAsync(double value)
        {
            // KELLRATE is sent with one decimal place, so 2.34 goes out as 2.3 while Config keeps
            // 2.34.
            await Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"PRESS KELLRATE {value:F1}"));
            Config.KellRate = value;
        }

        public async Task SetRChangeAsync(Speed value)
        {
            await Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"PRESS RCHANGE {value.MetresPerSecond:F5}"));
            Config.RChange = value;
        }

        public async Task RemoveUnusedInputMessagesAsync(PortManager portManager)
        {
            // Remove all pressure depth messages except the configured one
            foreach (var messageType in (PressureDepthMessageType[])Enum.GetValues(typeof(PressureDepthMessageType)))
            {
                if (messageType == Config.MessageType)
                    continue;

                // Every message type other than Config.MessageType is set up on
                // portManager.NonePort, so only the configured message stays on a real port.
                await portManager.SetupDirectInputMessageAsync(portManager.NonePort, messageType.ToLodestarString());
            }
        }

        public async Task ApplyConfigAsync(PressConfig config, PortManager portManager)
        {
            // Each block compares one setting with the cache and sends it only when it differs.
            // Settings go out in the order lever arm, offset, Keller rate, RChange, then input
            // routing, and a throw stops the later ones.
            if (!config.Forward.Equals(Config.Forward)
                || !config.Starboard.Equals(Config.Starboard)
                || !config.Down.Equals(Config.Down))
            {
                await SetLeverArmAsync(config.Forward, config.Starboard, config.Down);
            }

            if (config.Offset != Config.Offset)
            {
                await SetOffsetAsync(config.Offset);
            }

            if (config.KellRate != Config.KellRate)
            {
                await SetKellerRateAsync(config.KellRate);
            }

            if (config.RChange != Config.RChange)
            {
                await SetRChangeAsync(config.RChange);
            }

            if (config.InputPort != Config.InputPort
                || config.MessageType != Config.MessageType)
            {
                await portManager.SetupDirectInputMessageAsync(config.InputPort, config.MessageType.ToLodestarString());
                // Config must hold the new message type before RemoveUnusedInputMessagesAsync
                // runs, because that method skips Config.MessageType; with the old value it would
                // send the newly routed message to NonePort.
                Config.InputPort = config.InputPort;
                Config.MessageType = config.MessageType;

                await RemoveUnusedInputMessagesAsync(portManager);
            }
        }
    }
}
