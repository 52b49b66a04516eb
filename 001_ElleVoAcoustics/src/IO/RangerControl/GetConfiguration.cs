/*
 * Builds the fixed "Application,Get,Configuration" query, which carries no parameters. Description
 * gives its display label and GetRequestString gives the exact text sent.
 */
using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.RangerControl
{
    public class GetConfiguration : RangerRequest
    {
        public GetConfiguration()
        {
            ;
        }

        public override string Description
        {
            get { return "Get configuration"; } 
        }

        public override string GetRequestString()
        {
            return "Application,Get,Configuration";
        }
    }
}
