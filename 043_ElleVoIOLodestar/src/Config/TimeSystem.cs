/*
 * Mirrors the unit's time-system settings in a TimeSystemConfig and keeps that copy in step with
 * the device through TSYS text commands sent over Io. SyncWithDeviceAsync sends TSYS LIST, splits
 * the reply into lines and passes each line starting with TSYS to ParseLine, which fills Config by
 * keyword. Each setter sends one command and writes Config only after the awaited reply, so if the
 * send throws the copy keeps its old value. ApplyConfigAsync compares a wanted config against this
 * copy and sends only the fields that differ.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common.Extensions;

namespace ElleVo.IO.Lodestar.Config
{
    internal class TimeSystem : ConfigSection
    {
        public TimeSystem(ILodestarIO io) : base(io)
        {
            Config = new TimeSystemConfig();
        }

        public TimeSystemConfig Config { get; }

        private void ParseConfig(string value)
        {
            using (var sr = new StringReader(value))
            {
                // Lines are split on single spaces, so an empty line yields one empty word and is
                // skipped by the TSYS check.
                while (sr.ReadLine() is { } s)
                {
                    var parts = s.Split(' ');
                    if (parts[0] == "TSYS")
                    {
                        ParseLine(parts);
                    }
                }
            }
        }

        /// <summary>
        /// Expects args[0] to be TSYS, args[1] the keyword and args[2] its value; keywords not
        /// listed are ignored. Example: TSYS ZDALATENCY 0.25 sets ZdaLatency to 250 ms.
        /// </summary>
        public void ParseLine(string[] args)
        {
            switch (args[1])
            {
                case "ZDA":
                    Config.ZdaPort = int.Parse(args[2]);
                    break;
                case "PPS":
                    // The PPS value is converted from the unit's notation into Config.PpsPort.
                    Config.PpsPort = args[2].ToLodestarPpsPort();
                    break;
                case "PPSMODE":
                    // A dash means no mode is set and maps to PpsMode.NONE before any enum
                    // parsing.
                    if (args[2] == "-") Config.PpsMode = PpsMode.NONE;
                    else Config.PpsMode = args[2].ToEnum<PpsMode>();

                    break;
                case "ZDALATENCY":
                    Config.ZdaLatency = TimeSpan.FromSeconds(double.Parse(args[2], CultureInfo.InvariantCulture));
                    break;
                case "LSZDA":
                // These keys are read but not stored, so the clock time is only ever written,
                // through SetRtcAsync.
                case "DATETIME":
                    break;
                case "UPDATE":
                    Config.RtcUpdateInterval = TimeSpan.FromSeconds(double.Parse(args[2], CultureInfo.InvariantCulture));
                    break;
                case "SOURCE":
                    Config.TimeSystemSource = args[2].ToEnum<TimeSystemSource>();
                    break;
            }
        }

        public override async Task SyncWithDeviceAsync()
        {
            var response = await Io.SendCommandAndGetReplyAsync("TSYS LIST");
            ParseConfig(response);
        }

        public async Task ResetTimeSystemAsync()
        {
            _ = await Io.SendCommandAndGetReplyAsync("TSYS RST");
        }

        public async Task SetTimeSystemSourceAsync(TimeSystemSource value)
        {
            _ = await Io.SendCommandAndGetReplyAsync("TSYS SOURCE " + value);
            Config.TimeSystemSource = value;
        }

        public async Task SetZdaPortAsync(int port)
        {
            _ = await Io.SendCommandAndGetReplyAsync($"TSYS ZDA {port}");
            Config.ZdaPort = port;
        }

        public async Task SetPpsPortAsync(PpsPort port)
        {
            _ = await Io.SendCommandAndGetReplyAsync($"TSYS PPS {port.ToLodestarString()}");
            Config.PpsPort = port;
        }

        public async Task SetPpsModeAsync(PpsMode value)
        {
            _ = await Io.SendCommandAndGetReplyAsync($"TSYS PPSMODE {value}");
            Config.PpsMode = value;
        }

        public async Task SetZdaLatencyAsync(TimeSpan value)
        {
            // Seconds with six decimals in invariant culture, so 250 ms is sent as 0.250000.
            _ = await Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"TSYS ZDALATENCY {value.TotalSeconds:F6}"));
            Config.ZdaLatency = value;
        }

        public async Task SetRtcAsync(DateTime value)
        {
            _ = await Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"TSYS DATETIME {value:dd/MM/yyyy HH:mm:ss}"));
        }

        public async Task SetRtcUpdateIntervalAsync(TimeSpan value)
        {
            // F0 sends whole seconds, e.g. 90.6 s becomes 91, while Config keeps the TimeSpan as
            // passed in.
            _ = await Io.SendCommandAndGetReplyAsync($"TSYS UPDATE {value.TotalSeconds:F0}");
            Config.RtcUpdateInterval = value;
        }

        public async Task ApplyConfigAsync(TimeSystemConfig config)
        {
            // Changes are sent one after another in this order, each awaited, starting with the
            // source.
            if (config.TimeSystemSource != Config.TimeSystemSource)
                await SetTimeSystemSourceAsync(config.TimeSystemSource);
            if (config.ZdaPort != Config.ZdaPort) await SetZdaPortAsync(config.ZdaPort);
            if (config.ZdaLatency != Config.ZdaLatency) await SetZdaLatencyAsync(config.ZdaLatency);
            if (config.PpsPort != Config.PpsPort) await SetPpsPortAsync(config.PpsPort);
            if (config.PpsMode != Config.PpsMode) await SetPpsModeAsync(config.PpsMode);
            if (config.RtcUpdateInterval != Config.RtcUpdateInterval)
                await SetRtcUpdateIntervalAsync(config.RtcUpdateInterval);
        }
    }
}
