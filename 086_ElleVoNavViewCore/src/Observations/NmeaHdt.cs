/*
 * Reads and writes NMEA HDT true-heading sentences and turns the heading into a heading
 * observation. The split-field constructor checks the header and parses the heading in degrees.
 * CodeSentence formats it back with its checksum, and ToObservations pairs it with SigmaHeading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    [ObservationTypes(ObservationType.Heading)]
    public class NmeaHdt : NmeaSentence
    {
        public NmeaHdt(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        public NmeaHdt(TimeSpan systemTime, string[] split)
            : this(systemTime)
        {
            // Three fields are needed: header, heading and the true indicator.
            if (split.Length < 3)
                throw new ArgumentOutOfRangeException();
            if (!split[0].EndsWith("HDT"))
                throw new ArgumentException();
            // Parsing uses the invariant culture, so "123.45" is 123.45 degrees whatever the local
            // culture is; an empty heading field throws.
            Heading = new Angle(double.Parse(split[1], NumberStyles.Any, CultureInfo.InvariantCulture), AngleUnit.Degree);
        }

        public Angle Heading { get;set; }

        public Angle SigmaHeading { get; set; }

        public override DataSentenceViewModel ViewModel
        {
            get
            {
                return new NmeaHdtViewModel(this);
            }
        }

        public override string CodeSentence()
        {
            // A missing talker id is stored on the object, so "GP" stays set after this call.
            if (string.IsNullOrWhiteSpace(TalkerId))
                TalkerId = "GP";
            // The heading is rounded to two decimals, so 123.456 is written as "123.46"; the
            // checksum of this text and CR LF follow.
            string s = string.Format(CultureInfo.InvariantCulture, "${0}HDT,{1:0.00},T*", TalkerId, Heading.DecimalDegrees);
            return s + GetChecksum(s) + "\r\n";
        }

        public override List<Observation> ToObservations()
        {
            // SigmaHeading is passed as it stands; it stays at its default unless set by the
            // caller.
            return new List<Observation>{new HeadingObservation(ActualSystemTime, Heading, SigmaHeading)};
        }

        public static bool ThisIsMe(string header)
        {
            // Only the suffix is tested, so a header with any talker id matches, such as "$HEHDT".
            return header.EndsWith("HDT");
        }
    }
}
