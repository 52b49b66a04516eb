/*
 * Mirrors the unit's lever-arm offsets (forward, starboard, down) in an XPosConfig.
 * SyncWithDeviceAsync sends XPOS LIST and passes each reply line starting with MacroName to
 * ParseLine; SetLeverArmAsync writes all three offsets in one command and then updates Config, and
 * ApplyConfigAsync calls it only when the wanted offsets differ.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.Config
{
    internal class XPos : ConfigSection
    {
        public const string MacroName = "XPOS";

        public XPos(ILodestarIO io) : base(io)
        {
            Config = new XPosConfig();
        }

        public XPosConfig Config { get; }

        public override async Task SyncWithDeviceAsync()
        {
            var response = await Io.SendCommandAndGetReplyAsync("XPOS LIST");
            ParseConfig(response);
        }


        private void ParseConfig(string value)
        {
            using (var sr = new StringReader(value))
            {
                while (sr.ReadLine() is { } s)
                {
                    var parts = s.Split(' ');
                    if (parts[0] == MacroName)
                    {
                        ParseLine(parts);
                    }
                }
            }
        }

        /// <summary>
        /// Only the LA line is read: args[2], args[3] and args[4] are forward, starboard and down
        /// in metres, e.g. XPOS LA 1.2 0 -0.5.
        /// </summary>
        public void ParseLine(string[] args)
        {
            if (args[1] == "LA")
            {
                Config.Forward = Length.FromMetres(double.Parse(args[2], CultureInfo.InvariantCulture));
                Config.Starboard = Length.FromMetres(double.Parse(args[3], CultureInfo.InvariantCulture));
                Config.Down = Length.FromMetres(double.Parse(args[4], CultureInfo.InvariantCulture));
            }
        }

        public async Task SetLeverArmAsync(Length forward, Length starboard, Length down)
        {
            // Five decimals in invariant culture, so 1.2 m is sent as 1.20000.
            _ = await Io.SendCommandAndGetReplyAsync(
                FormattableString.Invariant($"XPOS LA {forward.Metres:F5} {starboard.Metres:F5} {down.Metres:F5}"));
            Config.Forward = forward;
            Config.Starboard = starboard;
            Config.Down = down;
        }

        public async Task ApplyConfigAsync(XPosConfig config)
        {
            // One command carries all three offsets, so a change in any one resends all three.
            if (!config.Forward.Equals(Config.Forward) || !config.Starboard.Equals(Config.Starboard) ||
                !config.Down.Equals(Config.Down)) await SetLeverArmAsync(config.Forward, config.Starboard, config.Down);
        }
    }
}
