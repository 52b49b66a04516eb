/*
 * Turns one ASCII USBL record, already split into fields, into a sentence object. Fields 0 to 3
 * hold the day, a month abbreviation, the year and a colon-separated time. Every later field of
 * the form tag:value fills Cartesian X, Y and depth, vessel pitch, roll and heading, two riser
 * angles, the Id or an error string. All position and attitude values go into the UsblData created
 * by the parsing constructor, which ExpectedAccuracy and IsValid later read. Parsing is strict, so
 * a bad number or a missing date or time part throws out of the constructor.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using System;
    using System.Globalization;
    using System.Linq;

    using Common.Units;

    using ElleVo.IO.Usbl.Models;

    using NavViewCore.Observations;

    public class NautronixAsciiDataSentence : UsblDataSentence, IHaveExpectedAccuracy
    {
        public NautronixAsciiDataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        public NautronixAsciiDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            // Only this constructor assigns UsblData and marks it Cartesian; the systemTime-only
            // constructor does not assign UsblData.
            UsblData = new UsblData();
            UsblData.UsblCoordinateSystem = UsblData.UsblCoordinateSystems.Cartesian;
            int day = int.Parse(split[0]);
            int m = GetMonth(split[1]);
            int year = int.Parse(split[2]);
            // The time has four colon-separated parts, hh:mm:ss:ms, so "13:05:07:250" gives 13 h 5
            // min 7 s 250 ms. With fewer parts, time[3] throws IndexOutOfRangeException.
            string[] time = split[3].Split(':');
            int hh = int.Parse(time[0]);
            int mm = int.Parse(time[1]);
            int ss = int.Parse(time[2]);
            int ms = int.Parse(time[3]);
            // The DateTime constructor throws ArgumentOutOfRangeException for an impossible date,
            // such as day 31 in a 30-day month. A bad date therefore rejects the whole record,
            // even though only the time of day is kept below.
            var messageUtc = new DateTime(year, m, day, hh, mm, ss, ms, DateTimeKind.Utc);
            MessageTime = new TimeSpan(0, hh, mm, ss, ms);
            // A record with only the date and time fields stops here, and every tagged value stays
            // at its default.
            if(split.Length <= 4)
            {
                return;
            }

            foreach(string s in split.Skip(4))
            {
                // Fields without a colon are ignored rather than treated as errors.
                if(!s.Contains(':'))
                {
                    continue;
                }

                // Only the text between the first and second colon becomes the value, so "B:12:34"
                // stores Id "12".
                string[] pair = s.Split(':');
                string tag = pair[0];
                string value = pair[1];

                // Unknown tags are ignored, and a repeated tag overwrites the earlier value.
                // Numbers are parsed with the invariant culture, so the decimal separator is '.'.
                switch(tag)
                {
                    case "B":
                        {
                            Id = value;
                            break;
                        }
                    case "X":
                        {
                            // double.Parse here uses the invariant culture, like the parsing in
                            // the GPS sentence.
                            UsblData.UsblDataX = double.Parse(value, CultureInfo.InvariantCulture);
                            break;
                        }
                    case "Y":
                        {
                            UsblData.UsblDataY = double.Parse(value, CultureInfo.InvariantCulture);
                            break;
                        }
                    // The D tag is stored as the Z component.
                    case "D":
                        {
                            UsblData.UsblDataZ = double.Parse(value, CultureInfo.InvariantCulture);
                            break;
                        }
                    case "P":
                        {
                            UsblData.VesselPitch = Angle.FromDegrees(double.Parse(value, CultureInfo.InvariantCulture));
                            break;
                        }
                    case "R":
                        {
                            UsblData.VesselRoll = Angle.FromDegrees(double.Parse(value, CultureInfo.InvariantCulture));
                            break;
                        }
                    case "H":
                        {
                            UsblData.VesselHeading = Angle.FromDegrees(double.Parse(value, CultureInfo.InvariantCulture));
                            break;
                        }
                    case "A":
                        {
                            RiserPitch = Angle.FromDegrees(double.Parse(value, CultureInfo.InvariantCulture));
                            break;
                        }
                    case "C":
                        {
                            RiserRoll = Angle.FromDegrees(double.Parse(value, CultureInfo.InvariantCulture));
                            break;
                        }
                    case "E":
                        {
                            ErrorString = value;
                            break;
                        }
                }
            }
        }

        private int GetMonth(string monthName)
        {
            // Matches a three-letter invariant-culture month abbreviation, so "Mar" gives 3; any
            // other text throws FormatException.
            return DateTime.ParseExact(monthName, "MMM", CultureInfo.InvariantCulture).Month;
        }

        public Length ExpectedAccuracy
        {
            get
            {
                return UsblData.ExpectedAccuracy;
            }
        }

        public Angle RiserPitch { get; private set; }

        public Angle RiserRoll { get; private set; }

        public string ErrorString { get; private set; }

        public bool IsValid
        {
            get
            {
                // IsValid is true only when the X, Y and Z components of UsblData all report
                // valid.
                return UsblData.X.IsValid && UsblData.Y.IsValid && UsblData.Z.IsValid;
            }
        }

        public bool HasError
        {
            get
            {
                // HasError is true whenever the E tag was not exactly "0". This includes records
                // with no E tag, where ErrorString is still null.
                return ErrorString != "0";
            }
        }
    }
}
