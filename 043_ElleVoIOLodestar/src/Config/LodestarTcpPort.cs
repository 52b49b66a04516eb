/*
 * A TCP port built on Port. Its command id adds " NET TCP" to the port id. When parsing, every
 * index is shifted by two to step over those two tokens before the line is handed to Port. Holdoff
 * is the one TCP-only setting and is sent with a TSYS command.
 */
using System;

namespace ElleVo.IO.Lodestar.Config
{
    internal class LodestarTcpPort : Port
    {
        public LodestarTcpPort(string id, string name, ILodestarIO io)
            : base(new LodestarTcpPortConfig { Id = id, Name = name }, io)
        { }

        public LodestarTcpPortConfig TcpPortConfig => Config as LodestarTcpPortConfig;

        /// <summary>
        /// For example, Id "5" gives "5 NET TCP", which fills the id slot in every command.
        /// </summary>
        public override string CommandId => Id + " NET TCP";

        public override void ParseOutputConfig(string[] args, int index)
        {
            // HOLDOFF sits two tokens past index (after NET TCP), and its value in milliseconds
            // sits three tokens past index.
            if (args[index + /*NET TCP*/2] == "HOLDOFF")
            {
                TcpPortConfig.HoldOff = TimeSpan.FromMilliseconds(int.Parse(args[index + 3]));
                return;
            }

            base.ParseOutputConfig(args, index + /*NET TCP*/2);
        }

        public override void ParseInputConfig(string[] args)
        {
            const int offsetToSerialProperites = 2; // "IN", port-id

            base.ParseInputConfig(args, offsetToSerialProperites + /*NET TCP*/2);
        }

        public override void ParseLogConfig(string[] args, int index)
        {
            // Log lines get the same two-token shift for NET TCP.
            base.ParseLogConfig(args, index + /*NET TCP*/2);
        }

        public async System.Threading.Tasks.Task SetHoldoffAsync(TimeSpan value)
        {
            // Values under 10 ms are rejected before any command is sent; for example, 9.5 ms
            // throws.
            if (value.TotalMilliseconds < 10)
            {
                throw new ArgumentException("Holdoff must be >= 10 ms.");
            }
            // F0 rounds to whole milliseconds, so 12.6 ms is sent as "13". The local HoldOff still
            // keeps 12.6 ms.
            await Io.SendCommandAndGetReplyAsync($"TSYS {CommandId} HOLDOFF {value.TotalMilliseconds:F0}");
            TcpPortConfig.HoldOff = value;
        }

        public async System.Threading.Tasks.Task ApplyConfigAsync(LodestarTcpPortConfig config)
        {
            // A holdoff command is sent only when the value differs; then the base settings are
            // applied.
            if (config.HoldOff != TcpPortConfig.HoldOff)
            {
                await SetHoldoffAsync(config.HoldOff);
            }
            await base.ApplyConfigAsync(config);
        }
    }
}
