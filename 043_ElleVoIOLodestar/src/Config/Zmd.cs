/*
 * Keeps the unit's CRP depth and the flag that selects using it, read with ZMD LIST and written by
 * two setters that update the local value after the awaited reply. ParseConfig passes lines
 * starting with ZMD to ParseLine, which reads the keyword from args[1] and its value from args[2].
 */
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.Config
{
    internal class Zmd : ConfigSection
    {
        public Zmd(ILodestarIO io) : base(io)
        {
            // CrpDepth stays Length.Invalid until a sync or SetCrpDepthAsync supplies a value.
            CrpDepth = Length.Invalid;
        }

        public Length CrpDepth { get; private set; }

        public bool UseManualDepth { get; private set; }

        public Speed MaxVelocity { get; private set; }

        private void ParseConfig(string value)
        {
            using (var sr = new StringReader(value))
            {
                while (sr.ReadLine() is { } s)
                {
                    var parts = s.Split(' ');
                    if (parts[0] == "ZMD")
                    {
                        ParseLine(parts);
                    }
                }
            }
        }

        public override async Task SyncWithDeviceAsync()
        {
            var response = await Io.SendCommandAndGetReplyAsync("ZMD LIST");
            ParseConfig(response);
        }

        public void ParseLine(string[] args)
        {
            switch (args[1])
            {
                case "CRPDEPTH":
                    // Depth is read in metres with invariant culture, e.g. 12.5 gives 12.5 m.
                    CrpDepth = Length.FromMetres(double.Parse(args[2], CultureInfo.InvariantCulture));
                    break;
                case "CRPDEPTHUSE":
                    UseManualDepth = args[2].FromLodestarBool();
                    break;
            }
        }

        public async Task SetCrpDepthAsync(Length value)
        {
            // Three decimals, so 12.3456 m is sent as 12.346.
            _ = await Io.SendCommandAndGetReplyAsync($"ZMD CRPDEPTH {value.Metres.ToString("F3", CultureInfo.InvariantCulture)}");
            CrpDepth = value;
        }

        public async Task SetUseManualDepthAsync(bool value)
        {
            _ = await Io.SendCommandAndGetReplyAsync("ZMD CRPDEPTHUSE " + value.ToLodestarString());
            UseManualDepth = value;
        }
    }
}
