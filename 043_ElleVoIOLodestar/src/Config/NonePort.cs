/*
 * Placeholder port that PortManager returns when an id matches nothing; its input parsing does
 * nothing.
 */
namespace ElleVo.IO.Lodestar.Config
{
    internal class NonePortConfig : PortConfig
    {
    }

    internal class NonePort : Port
    {
        /// <summary>
        /// The id and name literals equal NoneId and NoneName.
        /// </summary>
        public NonePort(ILodestarIO io)
            : base(new NonePortConfig {Id = "None", Name = "None"}, io)
        {
        }

        public NonePortConfig NonePortConfig => this.Config as NonePortConfig;

        public const string NoneId = "None";
        public const string NoneName = "None";

        /*
         * IN None
         */
        public override void ParseInputConfig(string[] args)
        {
        }
    }
}
