/*
 * Holds the SUSBL settings (lever arm, fixed latency, beacon id filter, time source and time sync
 * SD limit) and keeps them in step with the device. SyncWithDeviceAsync sends SUSBL LIST and
 * parses each line starting with SUSBL into the cached Config. The Set methods send one command
 * each and update Config after the reply. ApplyConfigAsync compares a desired SusblConfig with the
 * cache field by field and sends only what differs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    internal class SusblConfig : BindableObject, IEquatable<SusblConfig>
    {
        public SusblConfig()
        {
            // A fresh config holds Length.Invalid rather than zero for the lever arm, so it
            // carries no real arm until one is parsed or set.
            Forward = Length.Invalid;
            Starboard = Length.Invalid;
            Down = Length.Invalid;
        }

        /// <summary>
        /// Copies all seven settings, giving a separate object that can be edited and passed to
        /// ApplyConfigAsync while Config keeps the cached device state.
        /// </summary>
        public SusblConfig(SusblConfig other)
        {
            Forward = other.Forward;
            Starboard = other.Starboard;
            Down = other.Down;
            Latency = other.Latency;
            BeaconIdFilter = other.BeaconIdFilter;
            TimeSource = other.TimeSource;
            TimeSyncSdLimit = other.TimeSyncSdLimit;
        }

        public Length Forward { get; set; }

        public Length Starboard { get; set; }

        public Length Down { get; set; }

        public TimeSpan Latency { get; set; }

        /// <summary>
        /// Null is sent and parsed as TPDR 0, and a value as TPDR 1 followed by that value.
        /// </summary>
        public int? BeaconIdFilter { get; set; }

        public bool HasBeaconIdFilter => BeaconIdFilter.HasValue;

        public SusblTimeSource TimeSource { get; set; }

        public double TimeSyncSdLimit { get; set; }

        public bool Equals(SusblConfig other)
        {
            if (other == null)
                return false;

            // if the references are equal then they are equal
            if (ReferenceEquals(this, other))
                return true;

            // Compares all seven settings. The nullable filter compares equal when both sides are
            // null, and null against any value is unequal.
            if (Forward.Equals(other.Forward)
                && Starboard.Equals(other.Starboard)
                && Down.Equals(other.Down)
                && Latency.Equals(other.Latency)
                && BeaconIdFilter == other.BeaconIdFilter
                && TimeSource == other.TimeSource
                && TimeSyncSdLimit.Equals(other.TimeSyncSdLimit))
            {
                return true;
            }

            return false;
        }
    }

    internal class Susbl : ConfigSection
    {
        public const string MacroName = "SUSBL";
        public const string PSIMSSB = "PSIMSSB";
        public const string GGA = "GGA";

        public Susbl(ILodestarIO io)
            : base(io)
        {
            Config = new SusblConfig();
        }

        public SusblConfig Config { get; }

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

        public void ParseLine(string[] args)
        {
            // A line with fewer words than its keyword needs throws IndexOutOfRangeException, and
            // keywords not listed are ignored.
            switch (args[1])
            {
                case "LA":
                    Config.Forward = Length.FromMetres(double.Parse(args[2], CultureInfo.InvariantCulture));
                    Config.Starboard = Length.FromMetres(double.Parse(args[3], CultureInfo.InvariantCulture));
                    Config.Down = Length.FromMetres(double.Parse(args[4], CultureInfo.InvariantCulture));
                    break;

                case "TPDR":
                    // TPDR 0 clears the filter and TPDR 1 7 sets it to 7; any other flag leaves
                    // the filter as it was.
                    switch (args[2])
                    {
                        case "0":
                            Config.BeaconIdFilter = null;
                            break;

                        case "1":
                            Config.BeaconIdFilter = int.Parse(args[3]);
                            break;
                    }
                    break;

                case "LATENCY":
                    // LATENCY is in seconds, so LATENCY 0.25 becomes 250 ms.
                    Config.Latency = TimeSpan.FromSeconds(double.Parse(args[2], CultureInfo.InvariantCulture));
                    break;

                case "TSYNCSDLIM":
                    Config.TimeSyncSdLimit = double.Parse(args[2], CultureInfo.InvariantCulture);
                    break;

                case "TSOURCE":
                    break;
            }
        }

        public override async Task SyncWithDeviceAsync()
        {
            var value = await Io.SendCommandAndGetReplyAsync("SUSBL LIST");
            ParseConfig(value);
        }

        public async Task SetLeverArmAsync(Length forward, Length starboard, Length down)
        {
            await Io.SendCommandAndGetReplyAsync(
                FormattableString.Invariant($"SUSBL LA {forward.Metres:F5} {starboard.Metres:F5} {down.Metres:F5}"));
            Config.Forward = forward;
            Config.Starboard = starboard;
            Config.Down = down;
        }

        public async Task SetBeaconIdFilterAsync(int? beaconIdFilter)
        {
            var sb = new StringBuilder("SUSBL TPDR");

            // Matches what ParseLine reads: null gives SUSBL TPDR 0 and 12 gives SUSBL TPDR 1 12.
            sb.Append(beaconIdFilter.HasValue ? $" 1 {beaconIdFilter.Value}" : " 0");

            await Io.SendCommandAndGetReplyAsync(sb.ToString());

            Config.BeaconIdFilter = beaconIdFilter;
        }

        public async Task SetTimeSourceAsync(SusblTimeSource value)
        {
            // The time source is sent as its enum member name.
            await Io.SendCommandAndGetReplyAsync("SUSBL TSOURCE " + value.ToString());
            Config.TimeSource = value;
        }

        public async Task SetFixedLatencyAsync(TimeSpan value)
        {
            // Sends TotalSeconds with five decimals: 250 ms goes out as SUSBL LATENCY 0.25000.
            await Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"SUSBL LATENCY {value.TotalSeconds:F5}"));
            Config.Latency = value;
        }

        public async Task SetTimeSyncSdLimitAsync(double value)
        {
            await Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"SUSBL TSYNCSDLIM {value:F5}"));
            Config.TimeSyncSdLimit = value;
        }

        public async Task ApplyConfigAsync(SusblConfig config)
        {
            // Settings go out in the order lever arm, latency, beacon filter, time source, SD
            // limit, each only when it differs from the cache. An exception from one send skips
            // the rest and leaves their cached values untouched.
            if (!config.Forward.Equals(Config.Forward)
                || !config.Starboard.Equals(Config.Starboard)
                || !config.Down.Equals(Config.Down))
            {
                await SetLeverArmAsync(config.Forward, config.Starboard, config.Down);
            }

            if (config.Latency != Config.Latency)
            {
                await SetFixedLatencyAsync(config.Latency);
            }

            if (config.BeaconIdFilter != Config.BeaconIdFilter)
            {
                await SetBeaconIdFilterAsync(config.BeaconIdFilter);
            }

            if (config.TimeSource != Config.TimeSource)
            {
                await SetTimeSourceAsync(config.TimeSource);
            }

            if (config.TimeSyncSdLimit != Config.TimeSyncSdLimit)
            {
                await SetTimeSyncSdLimitAsync(config.TimeSyncSdLimit);
            }
        }
    }
}
