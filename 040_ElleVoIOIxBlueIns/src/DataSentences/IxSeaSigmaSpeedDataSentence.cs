/*
 * Holds sigma values for north, east and up velocity. The parsing constructor first runs the other
 * constructor, so each component starts as Speed.Invalid and is replaced only if its field parses.
 * Callers therefore need to check each component for validity on its own.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Globalization;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class IxSeaSigmaSpeedDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, SpeedNorth, SpeedEast, SpeedUp, MaxLength };

        public const string Header = "STDSPD";

        public IxSeaSigmaSpeedDataSentence(TimeSpan systemTime) : base(systemTime)
        {
            SigmaVelocityNorth = Speed.Invalid;
            SigmaVelocityEast = Speed.Invalid;
            SigmaVelocityUp = Speed.Invalid;
        }

        public IxSeaSigmaSpeedDataSentence(TimeSpan systemTime, string[] split) : this(systemTime)
        {
            double value = 0;

            // Indices 2 to 4 are read, so at least five fields are needed; shorter input throws
            // before any parsing.
            if (split.Length < 5)
            {
                throw new ArgumentOutOfRangeException();
            }

            try
            {
                // TryParse with NumberStyles.Float accepts forms such as "0.05" or "5e-2". An
                // empty or unparsable field leaves Speed.Invalid in place. Parsed values are taken
                // as metres per second.
                if ((split[(int)MessageFields.SpeedNorth].Length > 0) && (double.TryParse(split[(int)MessageFields.SpeedNorth], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    SigmaVelocityNorth = Speed.FromMetersPerSecond(value);
                }
                if ((split[(int)MessageFields.SpeedEast].Length > 0) && (double.TryParse(split[(int)MessageFields.SpeedEast], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    SigmaVelocityEast = Speed.FromMetersPerSecond(value);
                }
                if ((split[(int)MessageFields.SpeedUp].Length > 0) && (double.TryParse(split[(int)MessageFields.SpeedUp], NumberStyles.Float, CultureInfo.InvariantCulture, out value)))
                {
                    SigmaVelocityUp = Speed.FromMetersPerSecond(value);
                }
            }
            catch
            {
            }
        }

        public Speed SigmaVelocityNorth { get; protected set; }

        public Speed SigmaVelocityEast { get; protected set; }

        public Speed SigmaVelocityUp { get; protected set; }
    }
}
