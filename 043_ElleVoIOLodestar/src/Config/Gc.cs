using System.Collections.Generic;

namespace ElleVo.IO.Lodestar.Config
{
    /// <summary>
    /// The gyro compass (GC) section: the settings that the unit lists under GC, by keyword.
    /// </summary>
    internal class Gc : ConfigSection
    {
        public Gc(ILodestarIO io) : base(io)
        {
        }

        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        /// <summary>
        /// A "GC KEYWORD value..." line stores the value under its keyword.
        /// </summary>
        public void ParseLine(string[] args)
        {
            if (args.Length > 2)
                Settings[args[1]] = string.Join(" ", args, 2, args.Length - 2);
        }
    }
}
