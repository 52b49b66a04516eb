/*
 * Reads and writes VTG sentences. Decode takes the true track, an optional magnetic track, the
 * ground speed from the km/h field, and a mode letter mapped to FixQuality. The knots field is not
 * read. CodeSentence writes the stored values back with talker ID, checksum and CRLF.
 * ToObservations turns speed plus true track into at most one horizontal velocity observation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [ObservationTypes(ObservationType.VelocityHorizontal)]
    [DataSentenceDescriptor("--VTG")]
    public class NmeaVtg : NmeaSentence
    {
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("VTG");
        }

        public NmeaVtg(TimeSpan systemTime) : base(systemTime)
        {
        }

        public NmeaVtg(TimeSpan systemTime, string[] split) :this(systemTime)
        {
            Decode(split);
        }

        public Angle TrackMadeGoodTrue { get; set; }
        public Angle TrackMadeGoodMagnetic { get; set; }
        public Speed GroundSpeed { get; set; }
        public FixQuality FixQuality { get; set; }

        public override DataSentenceViewModel ViewModel => new NmeaVtgViewModel(this);

        /// <summary>
        /// Each value is the index of that field in the split array: Type 0, TrackMadeGoodTrue 1,
        /// through Mode 9. ExpectedLength is 10.
        /// </summary>
        private enum Field
        {
            Type,
            TrackMadeGoodTrue,
            True,
            TrackMadeGoodMagnetic,
            Magnetic,
            GroundSpeedKnots,
            Knots,
            GroundSpeedKmph,
            Kmph,
            Mode,
            ExpectedLength = Mode + 1
        }

        private void Decode(string[] split)
        {
            // Kmph is 8, so an array of eight or more entries passes, just enough to reach
            // GroundSpeedKmph at index 7.
            if (split.Length < (int) Field.Kmph) throw new ArgumentOutOfRangeException();

            if (!split[(int) Field.Type].EndsWith("VTG")) throw new ArgumentException();

            //Track made good true
            TrackMadeGoodTrue = new Angle(
                double.Parse(split[(int) Field.TrackMadeGoodTrue], NumberStyles.Any,
                    CultureInfo.InvariantCulture));

            // An empty magnetic track is skipped and leaves its default, while an empty true track
            // makes double.Parse throw.
            var trackMadeGoodMag = split[(int) Field.TrackMadeGoodMagnetic];
            if (!string.IsNullOrWhiteSpace(trackMadeGoodMag))
            {
                TrackMadeGoodMagnetic = new Angle(
                    double.Parse(trackMadeGoodMag, NumberStyles.Any,
                        CultureInfo.InvariantCulture));
            }

            //Speed
            GroundSpeed = Speed.FromKilometersPerHour(
                    double.Parse(split[(int) Field.GroundSpeedKmph], NumberStyles.Any, CultureInfo.InvariantCulture));

            // Only arrays with ten or more entries carry the mode at index 9. Shorter arrays and
            // unknown letters fall back to DGPS; for example "A" gives SPS and "X" gives DGPS.
            if (split.Length > 9)
            {
                if (split[(int) Field.Mode] == "D")
                    FixQuality = FixQuality.DGPS;
                else if (split[(int)Field.Mode] == "A")
                    FixQuality = FixQuality.SPS;
                else if (split[(int)Field.Mode] == "E")
                    FixQuality = FixQuality.Estimated;
                else if (split[(int)Field.Mode] == "N")
                    FixQuality = FixQuality.Invalid;
                else if (split[(int)Field.Mode] == "S")
                    FixQuality = FixQuality.Simulation;
                else
                    FixQuality = FixQuality.DGPS;
            }
            else
            {
                FixQuality = FixQuality.DGPS;
            }
        }

        /// <summary>
        /// Fills TalkerId with "GP" on the object itself when it is blank. Invalid values are
        /// written as empty fields so field positions stay fixed; a true track of 54.7 becomes
        /// "54.70".
        /// </summary>
        public override string CodeSentence()
        {
            if (string.IsNullOrWhiteSpace(TalkerId))
                TalkerId = "GP";

            //Track made good true
            string trackMadeGoodTrue;
            if (TrackMadeGoodTrue.IsValid)
                trackMadeGoodTrue = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", TrackMadeGoodTrue.DecimalDegrees);
            else
                trackMadeGoodTrue = string.Empty;

            //Track made good magnetic
            string trackMadeGoodMagnetic;
            if (TrackMadeGoodMagnetic.IsValid)
                trackMadeGoodMagnetic = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", TrackMadeGoodMagnetic.DecimalDegrees);
            else
                trackMadeGoodMagnetic = string.Empty;

            //Speed in knots
            string groundSpeedKnotsVal;
            // Both speed fields come from the one GroundSpeed value, so they are either both
            // filled or both empty.
            if (GroundSpeed.IsValid)
                groundSpeedKnotsVal = string.Format(CultureInfo.InvariantCulture, "{0:0.00000}", GroundSpeed.ToKnots());
            else
                groundSpeedKnotsVal = String.Empty;

            //Speed in km per hour
            string groundSpeedKmph;
            if (GroundSpeed.IsValid)
                groundSpeedKmph = string.Format(CultureInfo.InvariantCulture, "{0:0.00000}", GroundSpeed.ToKilometersPerHour());
            else
                groundSpeedKmph = String.Empty;

            //VTG - Output message
            var output = "$" + TalkerId + "VTG,"
                         + trackMadeGoodTrue + ",T,"
                         + trackMadeGoodMagnetic + ",M,"
                         + groundSpeedKnotsVal + ",N,"
                         + groundSpeedKmph + ",K,A";

            // The mode field is always written as "A", whatever FixQuality holds. The checksum is
            // appended to the assembled text, followed by CRLF.
            return output + GetChecksum(output) + "\r\n";
        }

        public override List<Observation> ToObservations()
        {
            var observations = new List<Observation>();

            // Requires both a valid speed and a valid true track; the magnetic track is never used
            // here.
            if (GroundSpeed.IsValid)
            {
                if (TrackMadeGoodTrue.IsValid)
                    observations.Add(
                        new VelocityHorizontalObservation(ActualSystemTime, GroundSpeed, TrackMadeGoodTrue));
            }
            return observations;
        }

    }
}
