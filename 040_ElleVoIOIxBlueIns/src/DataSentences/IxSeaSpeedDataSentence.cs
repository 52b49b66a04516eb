using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Speed in the geographic frame: east, north and up components in metres per second.
    /// </summary>
    public class IxSeaSpeedDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, SpeedEast, SpeedNorth, SpeedUp, MaxLength };

        public const string Header = "SPEED_";

        /// <summary>
        /// Fewer than five fields throws; an empty field reads as Speed.Invalid.
        /// </summary>
        public IxSeaSpeedDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            VelocityEast = IxSeaLogDataDataSentence.ToSpeed(IxSeaFields.Double(split, (int)MessageFields.SpeedEast));
            VelocityNorth = IxSeaLogDataDataSentence.ToSpeed(IxSeaFields.Double(split, (int)MessageFields.SpeedNorth));
            VelocityUp = IxSeaLogDataDataSentence.ToSpeed(IxSeaFields.Double(split, (int)MessageFields.SpeedUp));
        }

        public Speed VelocityEast { get; protected set; }

        public Speed VelocityNorth { get; protected set; }

        public Speed VelocityUp { get; protected set; }

        /// <summary>
        /// The horizontal speed, from the east and north components.
        /// </summary>
        public Speed Speed => VelocityEast.IsValid && VelocityNorth.IsValid
            ? Speed.FromMetersPerSecond(Math.Sqrt(VelocityEast.MetersPerSecond * VelocityEast.MetersPerSecond + VelocityNorth.MetersPerSecond * VelocityNorth.MetersPerSecond))
            : Speed.Invalid;
    }
}
