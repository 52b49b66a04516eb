using System.Collections.Generic;

namespace ElleVo.IO.Lodestar.Config
{
    /// <summary>
    /// The Doppler velocity log (DVL) section: the settings that the unit lists under DVL, by
    /// keyword, and the port that receives the DVL input.
    /// </summary>
    internal class Dvl : ConfigSection
    {
        public Dvl(ILodestarIO io) : base(io)
        {
            Config = new DvlConfig();
        }

        public DvlConfig Config { get; }

        public Dictionary<string, string> Settings { get; } = new Dictionary<string, string>();

        /// <summary>
        /// A "DVL KEYWORD value..." line stores the value under its keyword.
        /// </summary>
        public void ParseLine(string[] args)
        {
            if (args.Length > 2)
                Settings[args[1]] = string.Join(" ", args, 2, args.Length - 2);
        }
    }

    /// <summary>
    /// The DVL input is not configured directly: DvlPort is the port that lists DVL under IN.
    /// </summary>
    internal class DvlConfig
    {
        public Port DvlPort { get; set; }
    }
}
