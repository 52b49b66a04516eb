/*
 * Mirrors the device's GPS lever arm and quality filter in a cached GpsConfig and changes them
 * with GPS text commands. SyncWithDeviceAsync sends GPS LIST and passes each reply line whose
 * first token is GPS to ParseLine, which fills the cache. Each setter sends one command and
 * updates the cache only after that send completes. ApplyConfigAsync compares a desired GpsConfig
 * with the cache and calls a setter only for a group that differs, so the cache must reflect the
 * device, through a sync or earlier setter calls, for the comparison to mean anything.
 */
namespace ElleVo.IO.Lodestar.Config
{
    using ElleVo.Common.Units;
    using System.Globalization;
    using System.IO;
    using System.Threading.Tasks;

    internal class Gps : ConfigSection
    {
        public const string MacroName = "GPS";

        public Gps(ILodestarIO io) : base(io)
        {
            Config = new GpsConfig();
        }

        public GpsConfig Config { get; }

        /// <summary>
        /// Splits the reply into lines and each line on single spaces. An empty line yields one
        /// empty token and is skipped, and lines for other sections are ignored.
        /// </summary>
        private void ParseConfig(string value)
        {
            using (StringReader reader = new StringReader(value))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var lineTokens = line.Split(' ');
                    if(lineTokens[0] == MacroName)
                        ParseLine(lineTokens);
                }
            }            
        }

        public override async Task SyncWithDeviceAsync()
        {
            string reply = await Io.SendCommandAndGetReplyAsync("GPS LIST");
            ParseConfig(reply);
        }

        /// <summary>
        /// Expects tokens in the form GPS, subtype, values. For example, GPS LA 1.5 -0.2 0.75 sets
        /// Forward to 1.5 m, Starboard to -0.2 m and Down to 0.75 m. Unknown subtypes are ignored,
        /// and a line with fewer tokens than its subtype needs makes the array index throw.
        /// </summary>
        public void ParseLine(string[] args)
        {
            string type = args[1];
            switch(type)
            {
                case "LA":
                    // double.Parse uses the invariant culture, so the reply's decimal separator is
                    // a dot.
                    Config.Forward = Length.FromMetres(double.Parse(args[2], CultureInfo.InvariantCulture));
                    Config.Starboard = Length.FromMetres(double.Parse(args[3], CultureInfo.InvariantCulture));
                    Config.Down = Length.FromMetres(double.Parse(args[4], CultureInfo.InvariantCulture));
                    break;
                case "QUALITY":
                    // The QUALITY values come as min then max, for example GPS QUALITY 2 5.
                    Config.MinQuality = int.Parse(args[2]);
                    Config.MaxQuality = int.Parse(args[3]);
                    break;
                default:
                    break;
            }
        }

        public async Task SetLeverArmAsync(Length forward, Length starboard, Length down)
        {
            // Each component goes out in metres with five decimals and a dot, for example GPS LA
            // 1.50000 -0.20000 0.75000. The cache is set only after the await, so if the send
            // throws, the cached lever arm keeps its old value.
            await Io.SendCommandAndGetReplyAsync(System.FormattableString.Invariant($"GPS LA {forward.Metres:F5} {starboard.Metres:F5} {down.Metres:F5}"));

            Config.Forward = forward;
            Config.Starboard = starboard;
            Config.Down = down;            
        }

        public async Task SetQualityFilterAsync(int min, int max)
        {
            // All checks run before anything is sent, so a rejected pair leaves both the device
            // and the cache untouched. Accepted values lie in 0 to 8 with min not above max, and
            // equal values pass.
            if (max < min)
                throw new System.ArgumentException("Min must be < max");

            if (min < 0 || min > 8)
                throw new System.ArgumentException("Min must be between 0 <= d <= 8");

            if (max < 0 || max > 8)
                throw new System.ArgumentException("Max must be between 0 <= d <= 8");

            await Io.SendCommandAndGetReplyAsync($"GPS QUALITY {min} {max}");

            Config.MinQuality = min;
            Config.MaxQuality = max;
        }

        public async Task ApplyConfigAsync(GpsConfig config)
        {
            // The three lever-arm parts travel in one command, so one changed part resends all
            // three. When every field matches, nothing is sent.
            if (!config.Forward.Equals(Config.Forward) ||
                !config.Starboard.Equals(Config.Starboard) ||
                !config.Down.Equals(Config.Down))
            {
                await SetLeverArmAsync(config.Forward, config.Starboard, config.Down);
            }

            // The quality pair goes through SetQualityFilterAsync, so its range checks apply here
            // and can throw after the lever arm has already been sent.
            if(config.MinQuality != Config.MinQuality ||
               config.MaxQuality != Config.MaxQuality)
            {
                await SetQualityFilterAsync(config.MinQuality, config.MaxQuality);
            }
        }
    }
}
