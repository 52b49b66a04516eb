/*
 * Represents a geographic position sentence. It decodes latitude, longitude, UTC time of day and
 * fix status from split fields, and encodes a sentence back from the stored position and the
 * system-derived UTC. It also turns the position into one Geographic2DObservation in the working
 * coordinate system, using the CRS given at construction. The observation's standard error comes
 * from the fix quality or, when UseCustomErrors is set, from the Sigma properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    // ReSharper disable once InconsistentNaming
    [DataSentenceDescriptor("--GLL")]
    public class NmeaGll : NmeaSentence, IMessageUtc
    {
        public NmeaGll(TimeSpan systemTime, IGeographic2DCrs geographic2DCrs)
            : base(systemTime)
        {
            Geographic2DCrs = geographic2DCrs;
        }

        public NmeaGll(TimeSpan systemTime, string[] split, IGeographic2DCrs geographic2DCrs)
            : this(systemTime, geographic2DCrs)
        {
            Decode(split);
        }

        public DateTime MessageUtc => TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay);

        public TimeSpan UtcTimeOfDay { get; set; }

        public Geographic2D Geographic2D { get; set; }

        public FixQuality FixQuality { get; protected set; }

        // ReSharper disable once InconsistentNaming
        public IGeographic2DCrs Geographic2DCrs { get; private set; }

        public bool UseCustomErrors { get; set; }

        public Length SigmaLatitude { get; set; }

        public Length SigmaLongitude { get; set; }

        public Length SigmaAltitude { get; set; }

        public override DataSentenceViewModel ViewModel
        {
            get
            {
                return new NmeaGllViewModel(this);
            }
        }

        private void Decode(String[] split)
        {
            if (split.Length < 6)
                throw new ArgumentOutOfRangeException();
            if (!split[0].EndsWith("GLL"))
                throw new ArgumentException();

            // The latitude field is ddmm.mmm: the first two characters are degrees and the rest
            // minutes, so "4807.038" gives 48 + 7.038/60 = 48.1173°.
            double deg = double.Parse(split[1].Substring(0, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
            double min = double.Parse(split[1].Substring(2), NumberStyles.Any, CultureInfo.InvariantCulture);
            double lat = deg + (min / 60.0);

            // Only the first character of the hemisphere field is checked; 'S' makes the value
            // negative and anything else leaves it positive.
            if (split[2][0] == 'S')
                lat = -lat;
            // Longitude uses three degree digits: "01131.000" gives 11 + 31/60 = 11.5167°, negated
            // for 'W'.
            deg = double.Parse(split[3].Substring(0, 3), NumberStyles.Any, CultureInfo.InvariantCulture);
            min = double.Parse(split[3].Substring(3), NumberStyles.Any, CultureInfo.InvariantCulture);
            double lon = deg + (min / 60.0);
            if (split[4][0] == 'W')
                lon = -lon;
            Geographic2D = new Geographic2D(new Latitude(lat), new Longitude(lon));
            // Time of day is optional and is parsed only when the field is longer than hhmmss.
            // Seconds are split into whole seconds and milliseconds by truncation, so "123519.5"
            // gives 12:35:19.500.
            if (split.Length > 5 && split[5].Length > 5)
            {
                int hour = int.Parse(split[5].Substring(0, 2));
                int minutes = int.Parse(split[5].Substring(2, 2));
                double seconds = double.Parse(split[5].Substring(4), NumberStyles.Any, CultureInfo.InvariantCulture);
                int secs = (int)seconds;
                int millis = (int)((seconds - secs) * 1000);
                UtcTimeOfDay = new TimeSpan(0, hour, minutes, secs, millis);
            }
            if (split.Length > 6 && split[6] == "A")
            {
                FixQuality = FixQuality.SPS;
            }
            // Mode "D" is checked after status "A", so a fix with both ends as DGPS; with neither,
            // FixQuality is left unchanged.
            if (split.Length > 7 && split[7] == "D")
            {
                FixQuality = FixQuality.DGPS;
            }
        }

        public override string CodeSentence()
        {
            if (string.IsNullOrWhiteSpace(TalkerId))
                TalkerId = "GP";
            // The time written is UtcTime, derived from SystemTime minus Latency, not the decoded
            // UtcTimeOfDay. Status and mode are always written as A and D, and a blank TalkerId is
            // set to GP on the object itself.
            string s = string.Format(CultureInfo.InvariantCulture, "${0}GLL,{1:DDMM.MMMMM,I},{2:DDDMM.MMMMM,I},{3:HHmmss.f},A,D*", TalkerId, Geographic2D.Lat,
            Geographic2D.Lon, UtcTime);
            return s + GetChecksum(s) + "\r\n";
        }

        public Geographic2DObservation GetGeographic2DObservation()
        {
            var working = Geographic2DCrs.ToWorking(Geographic2D);
            var latErr = new Length(10, LengthUnit.Metre);
            var lonErr = new Length(10, LengthUnit.Metre);
            // With custom errors turned on, the Sigma properties are used instead of the
            // quality-based defaults.
            if (!UseCustomErrors)
            {
                // Errors by fix quality are 2 m for DGPS, 0.2 m for RTK, 0.5 m for FloatRTK, and
                // 10 m for PPS or any other value. A decoded sentence with status A but not mode D
                // thus gets 10 m, and one with mode D gets 2 m.
                switch (FixQuality)
                {
                    case FixQuality.PPS:
                        break;
                    case FixQuality.DGPS:
                        latErr = new Length(2, LengthUnit.Metre);
                        lonErr = new Length(2, LengthUnit.Metre);
                        break;
                    case FixQuality.RTK:
                        latErr = new Length(0.2, LengthUnit.Metre);
                        lonErr = new Length(0.2, LengthUnit.Metre);
                        break;
                    case FixQuality.FloatRTK:
                        latErr = new Length(0.5, LengthUnit.Metre);
                        lonErr = new Length(0.5, LengthUnit.Metre);
                        break;
                    default:
                        latErr = new Length(10, LengthUnit.Metre);
                        lonErr = new Length(10, LengthUnit.Metre);
                        break;
                }
            }
            else
            {
                latErr = SigmaLatitude;
                lonErr = SigmaLongitude;
            }
            return new Geographic2DObservation(ActualSystemTime, working, latErr, lonErr);
        }

        public override List<Observation> ToObservations()
        {
            // This single observation is what the base Observations property caches.
            return new List<Observation> { GetGeographic2DObservation() };
        }

        // ReSharper disable once InconsistentNaming
        private enum Field
        {
            Type = 0,
            Latitude = 1,
            LatitudeHemi = 2,
            Longitude = 3,
            LongitudeHemi = 4,
            UtcTimeOfDay = 5,
            Status = 6,
            Mode = 7,

            ExpectedLength = 8
        }
    }
}
