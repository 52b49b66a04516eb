using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Depth sensor input as the INS received it: depth in metres (positive down) and the
    /// validity time.
    /// </summary>
    public class IxSeaDepthDataDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, Depth, ValidityTime, MaxLength };

        public const string Header = "DEPIN_";

        /// <summary>
        /// Fewer than three fields throws; an empty depth reads as Length.Invalid.
        /// </summary>
        public IxSeaDepthDataDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            if (split.Length < (int)MessageFields.ValidityTime)
            {
                throw new ArgumentOutOfRangeException();
            }

            var depth = IxSeaFields.Double(split, (int)MessageFields.Depth);
            Depth = depth.HasValue ? Length.FromMetres(depth.Value) : Length.Invalid;
            ValidityTime = IxSeaFields.Time(split, (int)MessageFields.ValidityTime);
        }

        public Length Depth { get; protected set; }

        public TimeSpan ValidityTime { get; protected set; }
    }
}
