namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Globalization;

    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations.ViewModels;

    /// <summary>
    /// Set and drift of the current: $--VDR,x.x,T,x.x,M,x.x,N with the direction true and
    /// magnetic in degrees and the speed in knots. An empty or bad field gives Invalid.
    /// </summary>
    public class NmeaVdr : NmeaSentence
    {
        public NmeaVdr(TimeSpan systemTime)
            : base(systemTime)
        {
            TrueCurrentDirection = Angle.Invalid;
            MagneticCurrentDirection = Angle.Invalid;
            CurrentSpeed = Speed.Invalid;
        }

        public NmeaVdr(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            if (split == null || split.Length <= (int)VdrFields.Speed)
            {
                throw new ArgumentOutOfRangeException(nameof(split));
            }

            if (!split[(int)VdrFields.Header].EndsWith("VDR"))
            {
                throw new ArgumentException("Invalid header");
            }

            if (TryParse(split[(int)VdrFields.Direction], out var trueDirection))
            {
                TrueCurrentDirection = Angle.FromDegrees(trueDirection);
            }

            if (TryParse(split[(int)VdrFields.MagneticEmpty], out var magneticDirection))
            {
                MagneticCurrentDirection = Angle.FromDegrees(magneticDirection);
            }

            if (TryParse(split[(int)VdrFields.Speed], out var knots))
            {
                CurrentSpeed = Speed.FromKnots(knots);
            }
        }

        /// <summary>
        /// Direction towards which the current flows, relative to true north.
        /// </summary>
        public Angle TrueCurrentDirection { get; private set; }

        /// <summary>
        /// Direction towards which the current flows, relative to magnetic north.
        /// </summary>
        public Angle MagneticCurrentDirection { get; private set; }

        /// <summary>
        /// Speed of the current (drift).
        /// </summary>
        public Speed CurrentSpeed { get; private set; }

        public override DataSentenceViewModel ViewModel => new NmeaVdrViewModel(this);

        private static bool TryParse(string text, out double value)
        {
            // The checksum may stick to the last field, e.g. "1.5*hh"; it is no part of the value.
            var star = text.IndexOf('*');
            if (star >= 0)
            {
                text = text.Substring(0, star);
            }

            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
