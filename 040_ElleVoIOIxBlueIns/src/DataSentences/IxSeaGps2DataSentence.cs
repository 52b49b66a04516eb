using System;
using ElleVo.Geodetics;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// GPS 2 input as the INS received it; the same fields as GPS 1.
    /// </summary>
    public class IxSeaGps2DataSentence : IxSeaGps1DataSentence
    {
        public new const string Header = "GP2IN_";

        public IxSeaGps2DataSentence(TimeSpan systemTime, string[] split, IReprojector reprojector) : base(systemTime, split, reprojector)
        {
        }
    }
}
