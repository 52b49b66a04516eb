/*
 * Keeps a local copy of one serial port's trigger settings in a TriggerConfig and sends changes to
 * the unit as TRIG commands addressed by Port.Id through Port.Io. It has no sync method of its
 * own: the caller passes already split TRIG lines to ParseLine. Each setter awaits the reply
 * before updating Config, so a send that throws leaves the copy unchanged. ApplyConfigAsync sends
 * only settings that differ from the copy, one awaited command at a time.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace ElleVo.IO.Lodestar.Config
{
    internal class Trigger
    {
        public Trigger(LodestarSerialPort port)
        {
            Port = port;
            Config = new TriggerConfig();
        }

        /// <summary>
        /// Supplies both the command channel (Io) and the id written into every TRIG command.
        /// </summary>
        public LodestarSerialPort Port { get; }

        public TriggerConfig Config { get; }

        /// <summary>
        /// Expects args[0] TRIG, args[1] the port id, args[2] the keyword and args[3] the value;
        /// unknown keywords are ignored. WIDTH, PERIOD and START are in milliseconds, HOLDOFF in
        /// seconds.
        /// </summary>
        public void ParseLine(string[] args)
        {
            switch (args[2])
            {
                case "ACTIVE":
                    // ACTIVE maps to IsRisingEdge and, further down, NRZ maps to IsDifferential.
                    Config.IsRisingEdge = args[3].FromLodestarBool();
                    break;
                case "WIDTH":
                    Config.Width = TimeSpan.FromMilliseconds(double.Parse(args[3], CultureInfo.InvariantCulture));
                    break;
                case "PERIOD":
                    Config.Period = TimeSpan.FromMilliseconds(double.Parse(args[3], CultureInfo.InvariantCulture));
                    break;
                case "START":
                    Config.Start = TimeSpan.FromMilliseconds(double.Parse(args[3], CultureInfo.InvariantCulture));
                    break;
                case "INPUT":
                    Config.IsInput = args[3].FromLodestarBool();
                    break;
                case "NRZ":
                    Config.IsDifferential = args[3].FromLodestarBool();
                    break;
                case "FILTER":
                    Config.IsFiltered = args[3].FromLodestarBool();
                    break;
                case "MAXFREQ":
                    Config.MaxFrequency = double.Parse(args[3], CultureInfo.InvariantCulture);
                    break;
                case "HOLDOFF":
                    // HOLDOFF is read as seconds, unlike the millisecond timings above: 0.5 gives
                    // 500 ms.
                    Config.HoldOff = TimeSpan.FromSeconds(double.Parse(args[3], CultureInfo.InvariantCulture));
                    break;
                case "GO":
                    Config.IsGo = args[3].FromLodestarBool();
                    break;
            }
        }

        public async Task SetRisingEdgeAsync(bool value)
        {
            await Port.Io.SendCommandAndGetReplyAsync($"TRIG {Port.Id} ACTIVE {value.ToLodestarString()}");
            Config.IsRisingEdge = value;
        }

        public async Task SetWidthAsync(TimeSpan value)
        {
            // Milliseconds are sent as whole numbers, e.g. 12.4 ms goes out as 12, while Config
            // keeps 12.4 ms.
            await Port.Io.SendCommandAndGetReplyAsync($"TRIG {Port.Id} WIDTH {value.TotalMilliseconds:F0}");
            Config.Width = value;
        }

        public async Task SetPeriodAsync(TimeSpan value)
        {
            await Port.Io.SendCommandAndGetReplyAsync($"TRIG {Port.Id} PERIOD {value.TotalMilliseconds:F0}");
            Config.Period = value;
        }

        public async Task SetStartAsync(TimeSpan value)
        {
            await Port.Io.SendCommandAndGetReplyAsync($"TRIG {Port.Id} START {value.TotalMilliseconds:F0}");
            Config.Start = value;
        }

        public async Task SetInputAsync(bool value)
        {
            await Port.Io.SendCommandAndGetReplyAsync($"TRIG {Port.Id} INPUT {value.ToLodestarString()}");
            Config.IsInput = value;
        }

        public async Task SetDifferentialAsync(bool value)
        {
            await Port.Io.SendCommandAndGetReplyAsync($"TRIG {Port.Id} NRZ {value.ToLodestarString()}");
            Config.IsDifferential = value;
        }

        public async Task SetFilterAsync(bool value)
        {
            await Port.Io.SendCommandAndGetReplyAsync($"TRIG {Port.Id} FILTER {value.ToLodestarString()}");
            Config.IsFiltered = value;
        }

        public async Task SetMaxFrequencyAsync(double value)
        {
            // Three decimals in invariant culture, so 2.5 is sent as 2.500 whatever the local
            // decimal separator.
            await Port.Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"TRIG {Port.Id} MAXFREQ {value:F3}"));
            Config.MaxFrequency = value;
        }

        public async Task SetHoldoffAsync(TimeSpan value)
        {
            // Hold-off goes out in seconds: 1500 ms becomes 1.500, matching how ParseLine reads it
            // back.
            await Port.Io.SendCommandAndGetReplyAsync(FormattableString.Invariant($"TRIG {Port.Id} HOLDOFF {value.TotalSeconds:F3}"));
            Config.HoldOff = value;
        }

        public async Task SetGoAsync(bool value)
        {
            await Port.Io.SendCommandAndGetReplyAsync($"TRIG {Port.Id} GO {value.ToLodestarString()}");
            Config.IsGo = value;
        }

        public async Task ApplyConfigAsync(TriggerConfig config)
        {
            // Settings are sent in this fixed order, with GO last after all timing and input
            // values.
            if (config.IsRisingEdge != Config.IsRisingEdge) await SetRisingEdgeAsync(config.IsRisingEdge);
            if (config.Width != Config.Width) await SetWidthAsync(config.Width);
            if (config.Period != Config.Period) await SetPeriodAsync(config.Period);
            if (config.Start != Config.Start) await SetStartAsync(config.Start);
            if (config.IsInput != Config.IsInput) await SetInputAsync(config.IsInput);
            if (config.IsDifferential != Config.IsDifferential) await SetDifferentialAsync(config.IsDifferential);
            if (config.IsFiltered != Config.IsFiltered) await SetFilterAsync(config.IsFiltered);
            // MaxFrequency is compared as an exact double, so any tiny difference triggers a send.
            if (config.MaxFrequency != Config.MaxFrequency) await SetMaxFrequencyAsync(config.MaxFrequency);
            if (config.HoldOff != Config.HoldOff) await SetHoldoffAsync(config.HoldOff);
            if (config.IsGo != Config.IsGo) await SetGoAsync(config.IsGo);
        }
    }
}
