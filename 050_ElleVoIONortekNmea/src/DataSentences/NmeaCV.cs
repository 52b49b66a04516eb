/*
 * Decodes a CV sentence into a UTC timestamp and one cell's velocity data: position, east, north,
 * up and second up velocity, an overall speed and direction, and four amplitude and four
 * correlation values. CVHelpers cast each CVFields value to an array index and forward date, time
 * and double parsing to CommonHelpers before wrapping the values in Speed, Angle or Length. The
 * constructor checks the header, builds MessageUtc from the date and time fields, then reads every
 * remaining field; the first failing parse throws and no object is produced.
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
    // https://www.nortekusa.com/en/lib/brochures/nmea-doc_2
    static class CVHelpers
    {
        public static DateTime GetDate(this string[] split, CVFields field)
        {
            return split.GetDate((int)field);
        }

        public static TimeSpan GetTimeOfDay(this string[] split, CVFields field)
        {
            return split.GetTimeOfDay((int)field);
        }

        public static int GetInt(this string[] split, CVFields field)
        {
            // Empty text makes int.Parse throw, unlike the double readers, which return NaN for
            // blank fields.
            var retVal = int.Parse(split[(int)field], NumberStyles.Any, CultureInfo.InvariantCulture);
            return retVal;
        }

        public static double GetDouble(this string[] split, CVFields field)
        {
            return split.GetDouble((int)field);
        }

        public static Speed GetMPs(this string[] split, CVFields field)
        {
            var sog = split.GetDouble(field);
            return Speed.FromMetersPerSecond(sog);
        }

        public static Angle GetDirection(this string[] split, CVFields field)
        {
            // The field is taken as degrees; for a blank field Angle.FromDegrees receives NaN.
            var hdgDegrees = split.GetDouble(field);
            var angle = Angle.FromDegrees(hdgDegrees);
            return angle;
        }
        public static Length GetDistance(this string[] split, CVFields field)
        {
            return Length.FromMetres(split.GetDouble(field));
        }

    }

    public class NmeaCV : NmeaSentence, IMessageUtc
    {
        public NmeaCV(TimeSpan systemTime) : base(systemTime)
        {
        }

        public NmeaCV(TimeSpan systemTime, string[] split) : this(systemTime)
        {
            // Only the ending is compared, so split[0] can carry any prefix as long as it ends in
            // CV.
            if (!split[0].EndsWith("CV"))
            {
                throw new ArgumentException();
            }
            var date = split.GetDate(CVFields.Date);
            var timeOfDay = split.GetTimeOfDay(CVFields.Time);
            // DateTime plus TimeSpan keeps the Utc kind from GetDate, so time text 080000.25 lands
            // 8 h 0 min 0.25 s after midnight UTC of the parsed date.
            MessageUtc = date + timeOfDay;

            CellNumber = split.GetInt(CVFields.CellNumber);
            CellPosition = split.GetDistance(CVFields.CellPosition);
            SpeedEast = split.GetMPs(CVFields.VelEast);
            SpeedNorth = split.GetMPs(CVFields.VelNorth);
            SpeedUp = split.GetMPs(CVFields.VelUp);
            SpeedUp2 = split.GetMPs(CVFields.VelUp2);
            // Speed and Direction are read from their own fields, not derived from the east and
            // north components.
            Speed = split.GetMPs(CVFields.Speed);
            Direction = split.GetDirection(CVFields.Direction);
            Amplitude1 = split.GetDouble(CVFields.Amp1);
            Amplitude2= split.GetDouble(CVFields.Amp2);
            Amplitude3 = split.GetDouble(CVFields.Amp3);
            Amplitude4 = split.GetDouble(CVFields.Amp4);
            Correlation1 = split.GetDouble(CVFields.Cor1);
            Correlation2= split.GetDouble(CVFields.Cor2);
            Correlation3 = split.GetDouble(CVFields.Cor3);
            Correlation4 = split.GetDouble(CVFields.Cor4);
        }
        public int CellNumber { get; }
        public Length CellPosition { get; }
        public Speed SpeedEast { get; }
        public Speed SpeedNorth { get; }
        public Speed SpeedUp { get; }
        public Speed SpeedUp2 { get; }
        public Speed Speed { get; }
        public Angle Direction { get; }
        public double Amplitude1 { get; }
        public double Amplitude2 { get; }
        public double Amplitude3 { get; }
        public double Amplitude4 { get; }
        public double Correlation1 { get; }
        public double Correlation2 { get; }
        public double Correlation3 { get; }
        public double Correlation4 { get; }
        public override DataSentenceViewModel ViewModel => new NmeaCVViewModel(this);

        public override string CodeSentence() => string.Empty;

        public override List<Observation> ToObservations()
        {
            var observations = new List<Observation>();
            return observations;
        }
        
        public static bool ThisIsMe(string header)
        {
            return header.EndsWith("CV");
        }

        public DateTime MessageUtc { get; }
    }
}
