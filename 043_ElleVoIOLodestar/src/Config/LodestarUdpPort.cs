/*
 * A UDP port built on Port. Commands address it by its Name instead of its Id. Parsing steps over
 * the "NET UDP#" tokens: three for output lines, two for log lines, and three for input lines
 * ("NET UDP# MSG"). Holdoff is sent with a TSYS command and checked the same way as on TCP ports.
 */
using System;

namespace ElleVo.IO.Lodestar.Config
{
    internal class LodestarUdpPort : Port
    {
        public LodestarUdpPort(string id, string name, ILodestarIO io)
            : base(new LodestarUdpPortConfig { Id = id, Name = name }, io)
        { }

        public LodestarUdpPortConfig UdpPortConfig => Config as LodestarUdpPortConfig;

        /// <summary>
        /// For example, a port named "UDP1" is sent as "TSYS UDP1 HOLDOFF …".
        /// </summary>
        public override string CommandId => UdpPortConfig.Name;

        private static int HoldoffTimeIndex = 6;

        public override void ParseOutputConfig(string[] args, int index)
        {
            // HOLDOFF is looked for at fixed position 5 and its value at fixed position 6,
            // whatever index is. Any other keyword goes to Port with index moved forward by three.
            if (args[5] == "HOLDOFF")
            {
                UdpPortConfig.HoldOff = TimeSpan.FromMilliseconds(int.Parse(args[HoldoffTimeIndex]));
                return;
            }

            base.ParseOutputConfig(args, index + /*NET UDP#*/3);
        }

        public override void ParseInputConfig(string[] args)
        {
            // 2 + 3 = 5, so Port starts reading at the sixth token.
            const int offsetToSerialProperites = 2/*"IN", port-id*/ + 3/*NET UDP# MSG*/;

            base.ParseInputConfig(args, offsetToSerialProperites);
        }

        public override void ParseLogConfig(string[] args, int index)
        {
            // Log lines are shifted by two, not by the three used for output lines.
            base.ParseLogConfig(args, index + /*NET UDP#*/2);
        }

        public async System.Threading.Tasks.Task SetHoldoffAsync(TimeSpan value)
        {
            if (value.TotalMilliseconds < 10)
            {
                // Rejected before anything is sent; 10 ms is the smallest value accepted.
                throw new ArgumentException("Holdoff must be >= 10 ms.");
            }
            // F0 rounds to whole milliseconds, while the local HoldOff keeps the exact TimeSpan.
            await Io.SendCommandAndGetReplyAsync($"TSYS {CommandId} HOLDOFF {value.TotalMilliseconds:F0}");
            UdpPortConfig.HoldOff = value;
        }

        public async System.Threading.Tasks.Task ApplyConfigAsync(LodestarUdpPortConfig config)
        {
            if (config.HoldOff != UdpPortConfig.HoldOff)
            {
                await SetHoldoffAsync(config.HoldOff);
            }
            await base.ApplyConfigAsync(config);
        }
    }
}
