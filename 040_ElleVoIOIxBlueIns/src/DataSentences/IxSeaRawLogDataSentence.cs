using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// DVL raw data: sound velocity and measured velocity in metres per second, altitude above
    /// the bottom in metres.
    /// </summary>
    public class IxSeaRawLogDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, SoundVelocity, MeasuredVelocity, Altitude, MaxLength };

        public const string Header = "LOGDVL";

        /// <summary>
        /// Fewer than five fields throws; an empty field reads as invalid.
        /// </summary>
        public IxSeaRawLogDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            SoundVelocity = IxSeaLogDataDataSentence.ToSpeed(IxSeaFields.Double(split, (int)MessageFields.SoundVelocity));
            MeasuredVelocity = IxSeaLogDataDataSentence.ToSpeed(IxSeaFields.Double(split, (int)MessageFields.MeasuredVelocity));
            var altitude = IxSeaFields.Double(split, (int)MessageFields.Altitude);
            Altitude = altitude.HasValue ? Length.FromMetres(altitude.Value) : Length.Invalid;
        }

        public Speed SoundVelocity { get; protected set; }

        public Speed MeasuredVelocity { get; protected set; }

        public Length Altitude { get; protected set; }
    }
}
