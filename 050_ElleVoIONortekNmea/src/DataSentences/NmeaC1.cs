/*
 * Decodes a C1 sentence into a UTC timestamp plus one cell's position, its east, north and up
 * velocities, and four amplitude and four correlation values. C1Helpers map each C1Fields value to
 * an array index and hand date, time and number parsing to CommonHelpers, then wrap the results in
 * Length, Speed or Angle. The constructor checks the header first, then combines date and time
 * into MessageUtc, then reads the remaining fields in order; any parse failure throws out of the
 * constructor, so no object is produced.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElleVo.IO.NortekNmea.ViewModels;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.NortekNmea.DataSentences
{
    static class C1Helpers
    {
        public static DateTime GetDate(this string[] split, C1Fields field)
        {
            return split.GetDate((int)field);
        }

        public static TimeSpan GetTimeOfDay(this string[] split, C1Fields field)
        {
            return split.GetTimeOfDay((int)field);
        }

        public static int GetInt(this string[] split, C1Fields field)
        {
            // int.Parse throws on an empty field, while the double readers give NaN for blank
            // fields, so a blank cell number fails the whole sentence.
            var retVal = int.Parse(split[(int)field], NumberStyles.Any, CultureInfo.InvariantCulture);
            return retVal;
        }

        public static double GetDouble(this string[] split, C1Fields field)
        {
            return split.GetDouble((int)field);
        }

        public static Speed GetMPs(this string[] split, C1Fields field)
        {
            var sog = split.GetDouble(field);
            return Speed.FromMetersPerSecond(sog);
        }

        public static Angle GetDirection(this string[] split, C1Fields field)
        {
            var hdgDegrees = split.GetDouble(field);
            var angle = Angle.FromDegrees(hdgDegrees);
            return angle;
        }
        public static Length GetDistance(this string[] split, C1Fields field)
        {
            return Length.FromMetres(split.GetDouble(field));
        }
    }

    public class NmeaC1 : NmeaSentence, IMessageUtc
    {
        public NmeaC1(TimeSpan systemTime) : base(systemTime)
        {
        }

        public NmeaC1(TimeSpan systemTime, string[] split) : this(systemTime)
        {
            // Suffix match on the header field; a mismatch throws ArgumentException before
            // anything is parsed.
            if (!split[0].EndsWith("C1"))
            {
                throw new ArgumentException();
            }
            var date = split.GetDate(C1Fields.Date);
            var timeOfDay = split.GetTimeOfDay(C1Fields.Time);
            // Adding the TimeSpan keeps the Utc kind set by GetDate; for example, time text
            // 123045.50 adds 12 h 30 min 45.50 s to midnight of the parsed date.
            MessageUtc = date + timeOfDay;

            CellNumber = split.GetInt(C1Fields.CellNumber);
            // The field's number is taken as metres.
            CellPosition = split.GetDistance(C1Fields.CellPosition);
            SpeedEast = split.GetMPs(C1Fields.VelEast);
            SpeedNorth = split.GetMPs(C1Fields.VelNorth);
            SpeedUp = split.GetMPs(C1Fields.VelUp);
            // Amplitudes and correlations stay plain doubles with no unit wrapper.
            Amplitude1 = split.GetDouble(C1Fields.Amp1);
            Amplitude2 = split.GetDouble(C1Fields.Amp2);
            Amplitude3 = split.GetDouble(C1Fields.Amp3);
            Amplitude4 = split.GetDouble(C1Fields.Amp4);
            Correlation1 = split.GetDouble(C1Fields.Cor1);
            Correlation2 = split.GetDouble(C1Fields.Cor2);
            Correlation3 = split.GetDouble(C1Fields.Cor3);
            Correlation4 = split.GetDouble(C1Fields.Cor4);
        }
        public int CellNumber { get; }
        public Length CellPosition { get; }
        public Speed SpeedEast { get; }
        public Speed SpeedNorth { get; }
        public Speed SpeedUp { get; }
        public double Amplitude1 { get; }
        public double Amplitude2 { get; }
        public double Amplitude3 { get; }
        public double Amplitude4 { get; }
        public double Correlation1 { get; }
        public double Correlation2 { get; }
        public double Correlation3 { get; }
        public double Correlation4 { get; }
        public override DataSentenceViewModel ViewModel => new NmeaC1ViewModel(this);

        public override string CodeSentence() => string.Empty;

        public override List<Observation> ToObservations()
        {
            var observations = new List<Observation>();
            return observations;
        }

        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("C1");
        }

        /// <summary>
        /// Set only by the parsing constructor; the systemTime-only constructor leaves it at
        /// default(DateTime).
        /// </summary>
        public DateTime MessageUtc { get; }
    }
}
