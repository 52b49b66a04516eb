/*
 * Mirrors the unit's ZUPT maximum-velocity setting in a ZuptConfig: SyncWithDeviceAsync sends ZUPT
 * LIST and ParseLine reads the MAXVEL value in metres per second, while SetMaxVelocityLimitAsync
 * writes it and updates Config after the reply. ApplyConfigAsync sends only when the wanted speed
 * differs.
 */
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.Config
{
    internal class Zupt : ConfigSection
    {
        public Zupt(ILodestarIO io) : base(io)
        {
            Config = new ZuptConfig();
        }

        public ZuptConfig Config { get; }

        private void ParseConfig(string value)
        {
            using (var sr = new StringReader(value))
            {
                while (sr.ReadLine() is { } s)
                {
                    var parts = s.Split(' ');
                    if (parts[0] == "ZUPT")
                    {
                        ParseLine(parts);
                    }
                }
            }
        }

        public override async Task SyncWithDeviceAsync()
        {
            var response = await Io.SendCommandAndGetReplyAsync("ZUPT LIST");
            ParseConfig(response);
        }

        public void ParseLine(string[] args)
        {
            // MAXVEL is the only keyword handled; other ZUPT lines are skipped.
            switch (args[1])
            {
                case "MAXVEL":
                    Config.MaxVelocity = Speed.FromMetersPerSecond(double.Parse(args[2], CultureInfo.InvariantCulture));
                    break;
            }
        }

        public async Task SetMaxVelocityLimitAsync(Speed value)
        {
            // Seven decimals in invariant culture, so 0.05 m/s is sent as 0.0500000.
            _ = await Io.SendCommandAndGetReplyAsync($"ZUPT MAXVEL {value.MetresPerSecond.ToString("F7", CultureInfo.InvariantCulture)}");
            Config.MaxVelocity = value;
        }

        public async Task ApplyConfigAsync(ZuptConfig config)
        {
            // Speed is compared with its != operator; an equal value sends nothing.
            if (config.MaxVelocity != Config.MaxVelocity) await SetMaxVelocityLimitAsync(config.MaxVelocity);
        }
    }
}
