/*
 * Represents a position fix sentence with time, position, fix quality, satellite count, HDOP,
 * altitude, geoid height, differential age and station. Input can be split fields, raw ASCII
 * bytes, or a string passed to the public Decode, and all three reach the private Decode. The byte
 * and string paths split on both ',' and '*', so the checksum lands in its own field. CodeSentence
 * writes a sentence back from the stored time, position and altitude, with fixed text for the
 * other fields.
 */
using System;
using System.Globalization;
using System.Text;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    [DataSentenceDescriptor("--GGA")]
    public class NmeaGga : NmeaSentence, IMessageUtc
    {
        public NmeaGga(TimeSpan systemTime, IGeographic2DCrs geographic2DCrs) :
            base(systemTime)
        {
            InputGeographic2DCrs = geographic2DCrs;
            // Altitude and geoid height start invalid, so values the sentence leaves empty stay
            // marked invalid rather than reading as zero.
            Geographic2D = Geographic2D.Invalid;
            Altitude = Length.Invalid;
            HeightOfGeoid = Length.Invalid;
        }

        public NmeaGga(TimeSpan systemTime, string[] split, IGeographic2DCrs geographic2DCrs) :
            this(systemTime, geographic2DCrs)
        {
            Decode(split);
        }

        public NmeaGga(TimeSpan systemTime, byte[] buffer, int offset, int count, IGeographic2DCrs geographic2DCrs) :
            this(systemTime, geographic2DCrs)
        {
            string sentence = Encoding.ASCII.GetString(buffer, offset, count);
            Decode(sentence.Split(new char[] { ',', '*' }));
        }

        public override DataSentenceViewModel ViewModel
        {
            get
            {
                return new NmeaGgaViewModel(this);
            }
        }

        public DateTime MessageUtc => TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay);

        public TimeSpan UtcTimeOfDay { get;set; }
        public Geographic2D Geographic2D { get;set; }
        public FixQuality FixQuality { get;set; }
        public DataAcceptanceStatus FixQualityAccepted { get;set; }
        public int NumSats { get;set; }
        public DataAcceptanceStatus NumSatsAccepted { get;set; }
        public double Hdop { get;set; }
        public DataAcceptanceStatus HdopAccepted { get;set; }
        public Length Altitude { get;set; }
        public Length HeightOfGeoid { get;set; }
        public TimeSpan DgpsAge { get;set; }
        public DataAcceptanceStatus DgpsAgeAccepted { get;set; }
        public string DgpsRefStationId { get;set; }
        public IGeographic2DCrs InputGeographic2DCrs { get; protected set; }
        public bool UseCustomErrors { get;set;}
        public Length SigmaLatitude { get;set;}
        public Length SigmaLongitude { get;set;}
        public Length SigmaAltitude { get;set;}

        private void Decode(String[] split)
        {
            // A full sentence split on ',' alone has 15 fields, the last being the station ID with
            // "*hh" attached; split on ',' and '*' it has 16, so both pass this check.
            if (split.Length < 15)
                throw new ArgumentOutOfRangeException();
            if (!split[0].EndsWith("GGA"))
                throw new ArgumentException();

            double value;

            // Time is parsed only when the field is longer than hhmmss, and fractional seconds are
            // truncated to milliseconds, so "123519.5" gives 12:35:19.500.
            if (split[1].Length > 5)
            {
                int hour = int.Parse(split[1].Substring(0, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
                int minutes = int.Parse(split[1].Substring(2, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
                double seconds = double.Parse(split[1].Substring(4), NumberStyles.Any, CultureInfo.InvariantCulture);
                int secs = (int)seconds;
                int millis = (int)((seconds - secs) * 1000);
                UtcTimeOfDay = new TimeSpan(0, hour, minutes, secs, millis);
            }
            double deg = double.Parse(split[2].Substring(0, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
            double min = double.Parse(split[2].Substring(2), NumberStyles.Any, CultureInfo.InvariantCulture);
            double lat = deg + (min / 60.0);
            if (split[3][0] == 'S')
                lat = -lat;

            deg = double.Parse(split[4].Substring(0, 3), NumberStyles.Any, CultureInfo.InvariantCulture);
            min = double.Parse(split[4].Substring(3), NumberStyles.Any, CultureInfo.InvariantCulture);
            double lon = deg + (min / 60.0);
            if (split[5][0] == 'W')
                lon = -lon;

            // The position carries the CRS code of the CRS given at construction.
            Geographic2D = new Geographic2D(new Latitude(lat), new Longitude(lon)) { CrsCode = InputGeographic2DCrs.CrsCode };
            int qualityInt;
		    // The optional fields use TryParse, so an empty field leaves the property at its
		    // previous value. The quality integer is cast to FixQuality as is, so "4" becomes
		    // (FixQuality)4.
		    if (int.TryParse(split[6], NumberStyles.Any, CultureInfo.InvariantCulture, out qualityInt))
                FixQuality = (FixQuality)qualityInt;

            if (int.TryParse(split[7], NumberStyles.Any, CultureInfo.InvariantCulture, out qualityInt))
                NumSats = qualityInt;

            if (double.TryParse(split[8], NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                Hdop = value;

            if (double.TryParse(split[9], NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                Altitude = new Length(value);

            // Fields 10 and 12 are not read, so altitude and geoid height are built from the
            // number alone.
            if (double.TryParse(split[11], NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                HeightOfGeoid = new Length(value);

            if (double.TryParse(split[13], NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                DgpsAge = TimeSpan.FromSeconds(value);

            // The station ID is kept as text: with a '*' split it is the bare ID, and with a
            // ','-only split it still carries the checksum.
            DgpsRefStationId = split[14];
        }

        /// <summary>
        /// Splits on commas and the checksum delimiter, like the byte-buffer constructor, so
        /// the checksum is kept apart from the last field.
        /// </summary>
        public void Decode(TimeSpan systemTime, string inStr)
        {
            // Setting SystemTime before decoding lets one instance be reused for a new sentence;
            // fields that fail to parse keep values from the previous decode.
            SystemTime = systemTime;
            Decode(inStr.Split(new char[] { ',', '*' }));
        }

        public override string CodeSentence()
        {
            if (string.IsNullOrWhiteSpace(TalkerId))
                TalkerId = "GP";
            // Quality 2, 7 satellites, HDOP 1.4, geoid 0.0, and age and station 0 are fixed text;
            // only time (from UtcTime), position and altitude vary. An invalid altitude is written
            // as 0, and 12.34 m becomes 12.3.
            string s = string.Format(CultureInfo.InvariantCulture, "${0}GGA,{1:HHmmss.ff},{2:DDMM.MMMMM,I},{3:DDDMM.MMMMM,I},2,07,1.4,{4:0.0},M,0.0,M,0,0*",
            TalkerId, UtcTime, Geographic2D.Lat, Geographic2D.Lon, Altitude.IsValid ? Altitude.Metres : 0);
            return s + GetChecksum(s) + "\r\n";
        }
    }
}
