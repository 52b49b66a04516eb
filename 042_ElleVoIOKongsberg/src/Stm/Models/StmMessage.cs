/*
 * Parses the comma-split fields of an STM sentence into lengths, a sonar count and a quality
 * value, and turns the two local offsets into clearance observations. The field layout depends on
 * the sonar count, which decides whether a second pair of sonar offsets is read before the
 * quality.
 */
using System;
using System.Globalization;

using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Kongsberg.Stm.Models
{
    class StmMessage : NmeaSentence
    {
        public int NumSonars { get; set; }

        public Length LocalVerticalOffset { get; set; }
        public Length LocalHorizontalOffset { get; set; }
        public Length PipeOuterDiameter { get; set; }

        public Length RollerBoxHeight { get; set; }
        public Length RollerBoxHorizontalOffset { get; set; }
        public Length Sonar1LateralOffset { get; set; }
        public Length Sonar1VerticalOffset { get; set; }
        public Length Sonar2LateralOffset { get; set; }
        public Length Sonar2VerticalOffset { get; set; }

        public int Quality { get; set; }

        /// <summary>
        /// Only a quality of exactly 1 counts as a detection.
        /// </summary>
        public bool WasPipeDetected => Quality == 1;

        public StmMessage(TimeSpan systemTime) : base(systemTime)
        {
        }

        public StmMessage(TimeSpan systemTime, string[] split) : this(systemTime)
        {
            // Eleven parts fit one sonar: the address, eight values, the quality at index 9 and
            // the checksum text at index 10.
            if (split.Length < 11)
            {
                throw new ArgumentOutOfRangeException();
            }

            // Only the suffix is checked, so any prefix before STM is accepted.
            if(!split[0].EndsWith("STM"))
            {
                throw new ArgumentException("Unexpected message");
            }

            int index = 1;
            // int.Parse and double.Parse throw on malformed fields, and the constructor does not
            // catch them.
            NumSonars = int.Parse(split[index++]);
            LocalVerticalOffset = Length.FromMetres(double.Parse(split[index++], NumberStyles.Any, CultureInfo.InvariantCulture));
            LocalHorizontalOffset = Length.FromMetres(double.Parse(split[index++], NumberStyles.Any, CultureInfo.InvariantCulture));
            // The field is divided by 1000 before conversion, so 508 becomes 0.508 m.
            PipeOuterDiameter = Length.FromMetres(double.Parse(split[index++], NumberStyles.Any, CultureInfo.InvariantCulture) / 1000.0);
            RollerBoxHeight = Length.FromMetres(double.Parse(split[index++], NumberStyles.Any, CultureInfo.InvariantCulture));
            RollerBoxHorizontalOffset = Length.FromMetres(double.Parse(split[index++], NumberStyles.Any, CultureInfo.InvariantCulture));
            Sonar1LateralOffset = Length.FromMetres(double.Parse(split[index++], NumberStyles.Any, CultureInfo.InvariantCulture));
            Sonar1VerticalOffset = Length.FromMetres(double.Parse(split[index++], NumberStyles.Any, CultureInfo.InvariantCulture));
            // Any count other than 2 skips the second sonar pair, leaving those lengths at their
            // defaults, and quality is read at index 9. With a count of 2, quality is read at
            // index 11.
            if (NumSonars == 2)
            {
                Sonar2LateralOffset = Length.FromMetres(double.Parse(split[index++], NumberStyles.Any, CultureInfo.InvariantCulture));
                Sonar2VerticalOffset = Length.FromMetres(double.Parse(split[index++], NumberStyles.Any, CultureInfo.InvariantCulture));
            }
            Quality = int.Parse(split[index], NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public DistanceObservation GetVerticalClearanceObservation()
        {
            // Vertical clearance is the parsed local vertical offset, timed by the sentence's
            // ActualSystemTime.
            return new DistanceObservation(ActualSystemTime, LocalVerticalOffset);
        }

        public DistanceObservation GetHorizontalClearanceObservation()
        {
            return new DistanceObservation(ActualSystemTime, LocalHorizontalOffset);
        }

        public override DataSentenceViewModel ViewModel => new ViewModels.StmMessageViewModel(this);
    }
}
