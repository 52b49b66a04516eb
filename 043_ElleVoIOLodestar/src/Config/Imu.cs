/*
 * Mirrors the device's IMU lever arm and mounting angles in a cached ImuConfig and changes them
 * with IMU text commands. SyncWithDeviceAsync sends IMU LIST and routes each reply line starting
 * with IMU to ParseLine, which fills the cache. Each setter sends one command and writes the cache
 * only after the send returns. ApplyConfigAsync diffs a desired ImuConfig against the cache and
 * sends only the groups that differ, with the lever arm sent before the angles.
 */
namespace ElleVo.IO.Lodestar.Config
{
    using ElleVo.Common.Units;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading.Tasks;

    internal class Imu : ConfigSection
    {
        public Imu(ILodestarIO io) : base(io)
        {
            Config = new ImuConfig();
        }

        public ImuConfig Config { get; }

        /// <summary>
        /// Splits the reply on line breaks and single spaces. An empty line yields one empty token
        /// and is skipped, so only IMU lines reach ParseLine.
        /// </summary>
        private void ParseConfig(string value)
        {
            using (StringReader reader = new StringReader(value))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var lineTokens = line.Split(' ');
                    if(lineTokens[0] == "IMU")
                        ParseLine(lineTokens);
                }
            }            
        }

        public override async Task SyncWithDeviceAsync()
        {
            string reply = await Io.SendCommandAndGetReplyAsync("IMU LIST");
            ParseConfig(reply);
        }

        /// <summary>
        /// Reads tokens in the form IMU, subtype, three values. For example, IMU MA 0.5 -1.25 90
        /// sets roll to 0.5°, pitch to -1.25° and heading to 90°. Other subtypes are ignored, and
        /// too few tokens make the array index throw.
        /// </summary>
        public void ParseLine(string[] args)
        {
            string type = args[1];
            switch(type)
            {
                case "LA":
                    Config.Forward = Length.FromMetres(double.Parse(args[2], CultureInfo.InvariantCulture));
                    Config.Starboard = Length.FromMetres(double.Parse(args[3], CultureInfo.InvariantCulture));
                    Config.Down = Length.FromMetres(double.Parse(args[4], CultureInfo.InvariantCulture));
                    break;
                case "MA":
                    Config.Roll = Angle.FromDegrees(double.Parse(args[2], CultureInfo.InvariantCulture));
                    Config.Pitch = Angle.FromDegrees(double.Parse(args[3], CultureInfo.InvariantCulture));
                    Config.Heading = Angle.FromDegrees(double.Parse(args[4], CultureInfo.InvariantCulture));
                    break;
                default:
                    break;
            }
        }

        public async Task SetLeverArmAsync(Length forward, Length starboard, Length down)
        {
            // Lengths go out in metres with five decimals and a dot separator. The cache changes
            // only once the send succeeds.
            await Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"IMU LA {forward.Metres:F5} {starboard.Metres:F5} {down.Metres:F5}"));

            Config.Forward = forward;
            Config.Starboard = starboard;
            Config.Down = down;            
        }

        public async Task SetMountingAngleAsync(Angle roll, Angle pitch, Angle heading)
        {
            // Angles are sent in decimal degrees with five decimals, for example IMU MA 0.50000
            // -1.25000 90.00000. The cache changes after the send, so a failed send leaves the old
            // angles.
            await Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"IMU MA {roll.DecimalDegrees:F5} {pitch.DecimalDegrees:F5} {heading.DecimalDegrees:F5}"));

            Config.Roll = roll;
            Config.Pitch = pitch;
            Config.Heading = heading;                        
        }

        public async Task ApplyConfigAsync(ImuConfig config)
        {
            // One differing component resends all three lever-arm values as a single command.
            if (!config.Forward.Equals(Config.Forward) ||
                !config.Starboard.Equals(Config.Starboard) ||
                !config.Down.Equals(Config.Down))
            {
                await SetLeverArmAsync(config.Forward, config.Starboard, config.Down);
            }

            // The angle group is checked separately, so a config that differs only in heading
            // sends just the MA command.
            if (!config.Roll.Equals(Config.Roll) ||
                !config.Pitch.Equals(Config.Pitch) ||
                !config.Heading.Equals(Config.Heading))
            {
                await SetMountingAngleAsync(config.Roll, config.Pitch, config.Heading);
            }
        }
    }
}
