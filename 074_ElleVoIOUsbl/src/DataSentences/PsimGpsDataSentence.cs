/*
 * Decodes a PSIMGPS position-aid sentence, already split into fields, into a UTC time of day, a
 * full UTC timestamp and a north/east pair. The pair is either UTM grid values or signed decimal
 * degrees, as IsGeographic records. Only the split constructor decodes; the other constructor
 * leaves every property at its default. Decode throws when there are too few fields or the header
 * is wrong, and any malformed number also escapes as an exception.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using System;
    using System.Globalization;

    using Common.Time;

    using NavViewCore.Observations;
    using NavViewCore.Observations.ViewModels;

    using ElleVo.IO.Usbl.ViewModels;

    /// <summary>
    ///  Usbl position aid specific GPS message.
    /// </summary>
    public class PsimGpsDataSentence : NmeaSentence, IMessageUtc
    {
        public PsimGpsDataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        public PsimGpsDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            Decode(split);
        }

        public DateTime MessageUtc { get; set; }

        public TimeSpan UtcTimeOfDay { get; set; }

        public double NorthField { get; private set; }

        public double EastField { get; private set; }

        public bool IsGeographic { get; private set; }

        public override DataSentenceViewModel ViewModel => new PsimGpsDataSentenceViewModel(this);

        private void Decode(string[] split)
        {
            // Seven fields are needed to reach index 6, which holds the east/west letter in the
            // geographic form.
            if(split.Length < 7)
            {
                throw new ArgumentOutOfRangeException();
            }

            if(!split[0].EndsWith("PSIMGPS"))
            {
                throw new ArgumentException();
            }

            // 1. UTC time hhmmss.sss
            if(split[1].Length >= 12)
            {
                // the leading hours, mins and secs are checked but discarded as it is bad data from the offline log or the GPZDA NMEA stream
                int.Parse(split[1].Substring(0, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
                int.Parse(split[1].Substring(2, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
                int.Parse(split[1].Substring(4, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
                // Characters 6-7, 8-9 and 10 onward fill the hours, minutes and seconds slots of
                // the TimeSpan, because mins is passed as hours, secs as minutes and intSecs as
                // seconds. For example, "000000123045.5" gives 12:30:45.500. Time fields shorter
                // than 12 characters leave UtcTimeOfDay and MessageUtc at their defaults.
                int mins = int.Parse(split[1].Substring(6, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
                int secs = int.Parse(split[1].Substring(8, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
                double dsecs = double.Parse(split[1].Substring(10), NumberStyles.Any, CultureInfo.InvariantCulture);
                int intSecs = (int) dsecs;
                // The fraction is truncated, not rounded, to whole milliseconds.
                int msSecs = (int) ((dsecs - intSecs) * 1000);
                UtcTimeOfDay = new TimeSpan(0, mins, secs, intSecs, msSecs);
                // MessageUtc is derived from this time of day by TimeController, so it is set only
                // when the time field was long enough.
                MessageUtc = TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay);
            }

            // 2+. North/East fields
            if(split[2][0] == 'U') // UTM Zone Grid, eg $GPGPS,,U,3666889.39,m,323480.49,m
            {
                // In the grid form, field 3 is the northing and field 5 the easting; the unit
                // fields 4 and 6 are not checked. An empty field 2 throws at split[2][0] before
                // either branch runs.
                NorthField = double.Parse(split[3], NumberStyles.Any, CultureInfo.InvariantCulture);
                EastField = double.Parse(split[5], NumberStyles.Any, CultureInfo.InvariantCulture);
                IsGeographic = false;
            }
            else // Geographic, eg $PSIMGPS,,G,5349.24749,S,15027.79405,E
            {
                // Any first letter other than 'U' takes this branch. Latitude is ddmm.mmm, so
                // "5349.24749" gives 53 + 49.24749 / 60 = 53.8207915, negated for 'S'. Longitude
                // is dddmm.mmm, so "15027.79405" gives 150 + 27.79405 / 60 = 150.4632342, negated
                // for 'W'.
                double deg = double.Parse(split[3].Substring(0, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
                double mins = double.Parse(split[3].Substring(2), NumberStyles.Any, CultureInfo.InvariantCulture);
                NorthField = deg + mins / 60.0;
                if(split[4][0] == 'S')
                {
                    NorthField = -NorthField;
                }

                deg = double.Parse(split[5].Substring(0, 3), NumberStyles.Any, CultureInfo.InvariantCulture);
                mins = double.Parse(split[5].Substring(3), NumberStyles.Any, CultureInfo.InvariantCulture);
                EastField = deg + mins / 60.0;
                if(split[6][0] == 'W')
                {
                    EastField = -EastField;
                }

                IsGeographic = true;
            }
        }
    }
}
