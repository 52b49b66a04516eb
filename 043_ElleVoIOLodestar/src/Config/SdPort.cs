/*
 * SdPortConfig adds no settings to PortConfig; SdPort builds a port whose config carries the given
 * id and name and parses input lines from argument index 2.
 */
using System;

namespace ElleVo.IO.Lodestar.Config
{
    internal class SdPortConfig : PortConfig, IEquatable<SdPortConfig>
    {
        public SdPortConfig()
        { }

        public SdPortConfig(SdPortConfig other)
            : base(other)
        { }

        public bool Equals(SdPortConfig other)
        {
            if (other == null)
                return false;

            return true;
        }
    }

    internal class SdPort : Port
    {
        public SdPort(string id, string name, ILodestarIO io)
            : base(new SdPortConfig { Id = id, Name = name }, io)
        {
        }

        /// <summary>
        /// The as cast yields null instead of throwing when Config is not an SdPortConfig.
        /// </summary>
        public SdPortConfig SdPortConfig => Config as SdPortConfig;

        public override void ParseInputConfig(string[] args)
        {
            ParseInputConfig(args, 2);
        }
    }
}
