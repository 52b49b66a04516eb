/*
 * Parses a comma-separated message whose fields 1 to 5 give heading, pitch, roll, a depth and an
 * altitude. The depth is kept as Elevation through Inverse, and Depth reads it back through
 * Inverse. ToObservations turns the parsed values into four observations, all stamped with
 * ActualSystemTime. The per-field system time properties are not set anywhere in this class.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor("PSS1")]
    public class PSS1DataSentence : DataSentence
    {
        /// <summary>
        /// Thin factory over the string constructor, so it throws on the same inputs.
        /// </summary>
        public static PSS1DataSentence Create(TimeSpan systemTime, string message)
        {
            return new PSS1DataSentence(systemTime, message);
        }

        public PSS1DataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        /// <summary>
        /// Fields 1 to 5 are heading, pitch, roll, depth and altitude, parsed with the invariant
        /// culture. Fewer fields or bad numbers throw.
        /// </summary>
        public PSS1DataSentence(TimeSpan systemTime, string message) : base(systemTime)
        {
            var s = message.Split(',');
            Heading = Angle.FromDegrees(double.Parse(s[1], CultureInfo.InvariantCulture));
            Pitch = Angle.FromDegrees(double.Parse(s[2], CultureInfo.InvariantCulture));
            Roll = Angle.FromDegrees(double.Parse(s[3], CultureInfo.InvariantCulture));
            // The parsed depth is stored inverted as Elevation; Depth below applies Inverse again
            // to read it back.
            Elevation = Length.FromMetres(double.Parse(s[4], CultureInfo.InvariantCulture)).Inverse();
            Altitude = Length.FromMetres(double.Parse(s[5], CultureInfo.InvariantCulture));
        }

        public override DataSentenceViewModel ViewModel => new PSS1DataSentenceViewModel(this);

        public Length Elevation { get; set; }

        public Length Depth => Elevation.Inverse();

        /// <summary>
        /// ElevationSystemTime, AltitudeSystemTime, HeadingSystemTime and PitchRollSystemTime are
        /// not assigned here, and ToObservations does not read them.
        /// </summary>
        public TimeSpan ElevationSystemTime { get; set; }

        public Length Altitude { get; set; }

        public TimeSpan AltitudeSystemTime { get; set; }

        public Angle Heading { get; set; }

        public TimeSpan HeadingSystemTime { get; set; }

        public Angle Pitch { get; set; }

        public Angle Roll { get; set; }

        public TimeSpan PitchRollSystemTime { get; set; }
        
        /// <summary>
        /// Builds all four observations without any validity checks. The elevation observation
        /// receives Depth.Inverse(), which is Elevation inverted twice.
        /// </summary>
        public override List<Observation> ToObservations()
        {
            return new List<Observation>
            {
                new HeadingObservation(ActualSystemTime, Heading),
                new PitchRollObservation(ActualSystemTime, Pitch, Roll),
                new DistanceObservation(ActualSystemTime, Altitude),
                new ElevationObservation(ActualSystemTime, Depth.Inverse())
            };
        }
    }
}
