/*
 * Mirrors the device's INS settings in a cached InsConfig and changes them with INS text commands.
 * SyncWithDeviceAsync sends INS LIST and routes each reply line starting with INS to ParseLine.
 * ParseLine updates the aiding-source list, manual sound velocity and salinity, the Kalman reject
 * filter and the horizontal position boost. Each setter checks its input, sends one command and
 * writes the cache only after the send returns. ApplyConfigAsync brings the device to a desired
 * InsConfig by diffing it against the cache and calling those setters, so their checks apply and
 * an exception stops the remaining steps.
 */
namespace ElleVo.IO.Lodestar.Config
{
    using ElleVo.Common.Units;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    internal class InsGpsConfig
    {
        public bool UseVertical { get; set; }
        public bool EnhancedMode { get; set; }
        public double HdopLimit { get; set; }
        public double FixedStdDev { get; set; }

        private void ParseConfig(string value)
        {
        }
    }

    internal class InsSusblConfig
    {
        public InsSusblConfig()
        {

        }
    }

    internal class InsXposConfig
    {
        public InsXposConfig()
        {

        }
    }

    internal class Ins : ConfigSection
    {
        public Ins(ILodestarIO io) : base(io)
        {
            Config = new InsConfig();
        }

        public InsConfig Config { get; }

        public override async Task SyncWithDeviceAsync()
        {
            string reply = await Io.SendCommandAndGetReplyAsync("INS LIST");
            ParseConfig(reply);
        }

        /// <summary>
        /// Splits the reply on line breaks and single spaces. Empty lines and lines for other
        /// sections are skipped.
        /// </summary>
        private void ParseConfig(string value)
        {
            using (StringReader reader = new StringReader(value))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var lineTokens = line.Split(' ');
                    if (lineTokens[0] == "INS")
                        ParseLine(lineTokens);
                }
            }
        }

        /// <summary>
        /// Dispatches on the subtype token. Unknown subtypes are ignored, and a line with too few
        /// tokens makes the array index throw.
        /// </summary>
        public void ParseLine(string[] args)
        {
            string type = args[1];
            switch (type)
            {
                // USE 0 empties the list. Otherwise every token after USE becomes a source in
                // reply order, so INS USE GPS DVL gives [GPS, DVL]. Both branches clear first, so
                // a sync replaces the list rather than extending it. These tokens are not run
                // through IsSourceValid.
                case "USE":
                    if (args[2] == "0")
                    {
                        Config.AidingSources.Clear();
                    }
                    else
                    {
                        Config.AidingSources.Clear();
                        Config.AidingSources.AddRange(args.Skip(2));
                    }
                    break;
                case "XSV":
                    Config.ManualSoundVelocity = Speed.FromMetersPerSecond(double.Parse(args[2], CultureInfo.InvariantCulture));
                    break;
                case "XSAL":
                    Config.ManualSalinity = double.Parse(args[2], CultureInfo.InvariantCulture);
                    break;
                case "KFREJFILT":
                    // The whole cached filter is replaced by one built from the sensor/value pairs
                    // after the subtype.
                    Config.KalmanRejectFilter = KalmanRejectFilter.CreateFromArgs(args);
                    break;
                case "KFHPOSBOOST":
                    Config.HorPosUncertaintyBoosting = Length.FromMetres(double.Parse(args[2], CultureInfo.InvariantCulture));
                    break;
                default:
                    break;
            }
        }

        public async Task ResetInsAsync()
        {
            // Only sends the reset command; no cached field is changed.
            await Io.SendCommandAndGetReplyAsync("INS RST");
        }

        public async Task AddAidingSourceAsync(string value)
        {
            // The name must match an AidingSources name exactly before INS USE + is sent. A name
            // already in the list is appended again to the cache.
            if (!AidingSources.IsSourceValid(value))
                throw new ArgumentException($"{value} is not a valid aiding source.");

            await Io.SendCommandAndGetReplyAsync($"INS USE + {value}");
            Config.AidingSources.Add(value);
        }

        public async Task RemoveAidingSourceAsync(string value)
        {
            // List.Remove drops only the first matching cached entry. A valid name that is not in
            // the list still sends the command and leaves the cache as it is.
            if (!AidingSources.IsSourceValid(value))
                throw new ArgumentException($"{value} is not a valid aiding source.");

            await Io.SendCommandAndGetReplyAsync($"INS USE - {value}");
            Config.AidingSources.Remove(value);
        }

        public async Task SetManualSoundVelocityAsync(Speed value)
        {
            var metresPerSecond = value.MetresPerSecond;

            // Bounds are inclusive and checked in metres per second. The command carries one
            // decimal, so 1512.34 m/s is sent as INS XSV 1512.3 while the cache keeps the
            // unrounded value.
            if (metresPerSecond < 1400 || metresPerSecond > 1600)
                throw new ArgumentException("Sound velocity must be 1400.0 <= d <= 1600.0 metres/sec)");

            var command = FormattableString.Invariant($"INS XSV {metresPerSecond:F1}");
            await Io.SendCommandAndGetReplyAsync(command);
            Config.ManualSoundVelocity = value;
        }

        public async  Task SetManualSalinityAsync(double value)
        {
            // The range 0 to 40 is inclusive. For example, 35.06 goes out as INS XSAL 35.1, and
            // the cache keeps 35.06.
            if(value < 0 || value > 40)
                throw new ArgumentException("Salinity must be 0.0 <= d <= 40.0 ppt");

            await Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"INS XSAL {value:F1}"));
            Config.ManualSalinity = value;
        }

        private async Task ResetKalmanRejectFilterAync()
        {
            var command = "INS KFREJFILT 0";
            string reply = await Io.SendCommandAndGetReplyAsync(command);
            // Rebuilds the cached filter from the reply split on spaces, reading pairs from the
            // third token on, as CreateFromArgs does.
            Config.KalmanRejectFilter = KalmanRejectFilter.CreateFromArgs(reply.Split(' '));
        }

        /// <summary>
        /// Shared by the per-sensor setters and ApplyConfigAsync. The level must be 0 to 5. The
        /// sensor name is checked by AddOrUpdate, which runs after the send.
        /// </summary>
        private async Task SetKalmanRejectFilterAync(string sensor, int value)
        {
            if (value < 0 || value > 5)
                throw new ArgumentException("Reject filter must be 0 <= d <= 5");

            var command = $"INS KFREJFILT {sensor} {value}";
            await Io.SendCommandAndGetReplyAsync(command);
            Config.KalmanRejectFilter.AddOrUpdate(sensor, value);
        }

        /// <summary>
        /// Each wrapper fixes the sensor name to one AidingSources constant, so only SUSBL, DVL,
        /// PRESS, ZMD and ZUPT have public setters here.
        /// </summary>
        public async Task SetKalmanRejectFilterSUSBL(int value)
        {
            await SetKalmanRejectFilterAync(AidingSources.SUSBL, value);
        }

        public async Task SetKalmanRejectFilterDVL(int value)
        {
            await SetKalmanRejectFilterAync(AidingSources.DVL, value);
        }

        public async Task SetKalmanRejectFilterPress(int value)
        {
            await SetKalmanRejectFilterAync(AidingSources.PRESS, value);
        }

        public async Task SetKalmanRejectFilterZmd(int value)
        {
            await SetKalmanRejectFilterAync(AidingSources.ZMD, value);
        }

        public async Task SetKalmanRejectFilterZupt(int value)
        {
            await SetKalmanRejectFilterAync(AidingSources.ZUPT, value);
        }

        public async Task SetHorizontalPositionUncertaintyBoost(Length value)
        {
            // Rejects anything below Length.Empty. The value goes out in metres with at most one
            // decimal, so 2 is sent as INS KFHPOSBOOST 2 and 1.26 as 1.3.
            if(value < Length.Empty)
                throw new ArgumentException("Horizontal position boost value must > 0.");

            var command = FormattableString.Invariant($"INS KFHPOSBOOST {value.Metres:0.#}");
            await Io.SendCommandAndGetReplyAsync(command);
            Config.HorPosUncertaintyBoosting = value;
        }

        public async Task ApplyConfigAsync(InsConfig config)
        {
            // Removals run first and are copied with ToList because RemoveAidingSourceAsync
            // removes from Config.AidingSources, which would break a live enumeration of that
            // list. Only membership is compared, so a reordered list sends no commands.
            foreach(var item in Config.AidingSources.Except(config.AidingSources).ToList())
            {
                await RemoveAidingSourceAsync(item);
            }

            foreach (var item in config.AidingSources.Except(Config.AidingSources))
            {
                await AddAidingSourceAsync(item);
            }

            // Only sensors in the desired filter are sent: one missing from the cache or cached
            // with another level gets set. Sensors cached but absent from the desired filter are
            // left as they are. TryGetSensorValue keeps an absent sensor from being mistaken for
            // level 0.
            foreach(var kvp in config.KalmanRejectFilter.RejectItems.ToArray())
            {
                if (!Config.KalmanRejectFilter.TryGetSensorValue(kvp.Key, out int value) ||
                    value != kvp.Value)
                {
                    await SetKalmanRejectFilterAync(kvp.Key, kvp.Value);
                }
            }

            // These scalars compare through their != operators. Each resend goes through its
            // setter, so an out-of-range desired value throws here.
            if(config.ManualSoundVelocity != Config.ManualSoundVelocity)
            {
                await SetManualSoundVelocityAsync(config.ManualSoundVelocity);
            }

            if(config.ManualSalinity != Config.ManualSalinity)
            {
                await SetManualSalinityAsync(config.ManualSalinity);
            }

            if(config.HorPosUncertaintyBoosting != Config.HorPosUncertaintyBoosting)
            {
                await SetHorizontalPositionUncertaintyBoost(config.HorPosUncertaintyBoosting);
            }
        }
    }
}
