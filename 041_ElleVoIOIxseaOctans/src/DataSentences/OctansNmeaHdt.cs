/*
 * Extends the HDT heading sentence with an IsValid flag that starts true and can be cleared from
 * outside; OctansDataSentence sets it from the PHINF heading bit. Both methods return a heading
 * observation only when this flag and the parsed heading are both valid, and return null
 * otherwise.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;

namespace ElleVo.IO.IxseaOctans.DataSentences { 
    public class OctansNmeaHdt : NmeaHdt {
        public bool IsValid { get; set; }
        public OctansNmeaHdt(TimeSpan systemTime, string[] split) : base(systemTime,split) {
            IsValid = true;
        }

        public HeadingObservation GetHeadingObservation() {
            return IsValid&&Heading.IsValid ? 
                new HeadingObservation(ActualSystemTime, Heading, SigmaHeading) : null;
        }

        public override List<Observation> ToObservations() {
            return IsValid && Heading.IsValid ? new List<Observation>() { GetHeadingObservation() } : null;
        }
    }
}
