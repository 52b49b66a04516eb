/*
 * Parses a heading sentence whose header ends in THS into a heading angle in degrees and a
 * HeadingMode. ThisIsMe lets a caller test a header before building an instance.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class NmeaThs : NmeaSentence
    {
        public NmeaThs(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaThs(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            if (split.Length < 3)
                throw new ArgumentOutOfRangeException();

            if (!split[0].EndsWith("THS"))
                throw new ArgumentException();

            Heading = new Angle(double.Parse(split[1], CultureInfo.InvariantCulture), AngleUnit.Degrees);
            // Field 2 is the mode letter; an unknown letter makes HeadingModeHelper throw, so the
            // whole sentence fails to build.
            Mode = HeadingModeHelper.ModeFromLetter(split[2]);
        }

        public Angle Heading { get; set; }

        public HeadingMode Mode { get; set; }

        public override DataSentenceViewModel ViewModel
        {
            get { return new NmeaThsViewModel(this); }
        }

        public static bool ThisIsMe(string header)
        {
            // This is the same suffix test that the parsing constructor applies to split[0].
            return header.EndsWith("THS");
        }
    }
}
