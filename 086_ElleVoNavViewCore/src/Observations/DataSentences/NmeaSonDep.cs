/*
 * Holds a sonar depth sentence whose header ends in SONDEP. It parses depth from the second field,
 * writes itself back out as a $PSONDEP line with a checksum, and turns the depth into a single
 * elevation observation.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [ObservationTypes(ObservationType.Elevation)]
    public class NmeaSonDep : NmeaSentence
    {
        public NmeaSonDep(TimeSpan systemTime) : base(systemTime)
        {
        }

        public NmeaSonDep(TimeSpan systemTime, string[] split) : this(systemTime)
        {
            // At least three fields are required, even though only the second one is read.
            if (split.Length < 3)
                throw new ArgumentOutOfRangeException();

            if (!split[0].EndsWith("SONDEP"))
                throw new ArgumentException();

            // The invariant culture makes "12.3" parse the same on every locale; a non-numeric
            // field throws FormatException.
            Depth = new Length(double.Parse(split[1], CultureInfo.InvariantCulture));
        }

        public Length Depth { get; set; }

        public override DataSentenceViewModel ViewModel
        {
            get { return new NmeaSonDepViewModel(this); }
        }

        public override string CodeSentence()
        {
            // Depth is written with two decimals, so 12.3 m gives "$PSONDEP,12.30,0.0,M"; the
            // middle field is always the constant 0.0.
            var msg = string.Format(CultureInfo.InvariantCulture, "$PSONDEP,{0:0.00},0.0,M", Depth.Metres);
            // The text returned by NmeaSentence.GetChecksum goes between the body and the CRLF
            // terminator.
            return msg + NmeaSentence.GetChecksum(msg) + "\r\n";
        }

        public override List<Observation> ToObservations()
        {
            // The depth is passed through Inverse to give the elevation value, as
            // PKMSLLD.Elevation does.
            return new List<Observation>() { new ElevationObservation(ActualSystemTime, Depth.Inverse())
        };
        }
    }
}
