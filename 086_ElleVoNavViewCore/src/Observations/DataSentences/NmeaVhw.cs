namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Globalization;

    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations.ViewModels;

    /// <summary>
    /// Water speed and heading: $--VHW,x.x,T,x.x,M,x.x,N,x.x,K with the heading true and magnetic
    /// in degrees and the speed through the water in knots and in km/h. The knots field is used
    /// for the speed, the km/h field where knots is empty. An empty or bad field gives Invalid.
    /// </summary>
    public class NmeaVhw : NmeaSentence
    {
        public NmeaVhw(TimeSpan systemTime)
            : base(systemTime)
        {
            DirectionOfMovement = Angle.Invalid;
            MagneticDirectionOfMovement = Angle.Invalid;
            SpeedOfVesselRelativeToWater = Speed.Invalid;
        }

        public NmeaVhw(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            if (split == null || split.Length <= (int)VhwFields.Speed)
            {
                throw new ArgumentOutOfRangeException(nameof(split));
            }

            if (!split[(int)VhwFields.Header].EndsWith("VHW"))
            {
                throw new ArgumentException("Invalid header");
            }

            if (TryParse(split[(int)VhwFields.Direction], out var trueDirection))
            {
                DirectionOfMovement = Angle.FromDegrees(trueDirection);
            }

            if (TryParse(split[(int)VhwFields.Magnetic], out var magneticDirection))
            {
                MagneticDirectionOfMovement = Angle.FromDegrees(magneticDirection);
            }

            if (TryParse(split[(int)VhwFields.Speed], out var knots))
            {
                SpeedOfVesselRelativeToWater = Speed.FromKnots(knots);
            }
            else if (split.Length > (int)VhwFields.SpeedKmH && TryParse(split[(int)VhwFields.SpeedKmH], out var kilometresPerHour))
            {
                SpeedOfVesselRelativeToWater = Speed.FromMetersPerSecond(kilometresPerHour / 3.6);
            }
        }

        /// <summary>
        /// Heading of the vessel relative to true north.
        /// </summary>
        public Angle DirectionOfMovement { get; private set; }

        /// <summary>
        /// Heading of the vessel relative to magnetic north.
        /// </summary>
        public Angle MagneticDirectionOfMovement { get; private set; }

        public Speed SpeedOfVesselRelativeToWater { get; private set; }

        public override DataSentenceViewModel ViewModel => new NmeaVhwViewModel(this);

        private static bool TryParse(string text, out double value)
        {
            // The checksum may stick to the last field, e.g. "12.0*hh"; it is no part of the value.
            var star = text.IndexOf('*');
            if (star >= 0)
            {
                text = text.Substring(0, star);
            }

            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
