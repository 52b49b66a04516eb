/*
 * Decodes a PSIMHRT sentence of at least 25 fields into status, sensor validity bits, a timestamp,
 * latitude, longitude, depth, attitude, three velocities and their one-sigma values. It then turns
 * the valid parts into position, elevation, heading and pitch/roll observations. The length and
 * header checks throw, but every field after them is parsed inside a try block whose catch
 * swallows any error. A bad field therefore silently leaves itself and all later fields at their
 * defaults. ToObservations checks IsValid on each value before emitting it, and the StatusToString
 * methods render GeneralStatus and the SensorStatus bit mask as text.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using System.Linq;

    using Common.Coordinates;
    using Common.Units;

    using ElleVo.Geodetics;

    using NavViewCore.Observations;
    using NavViewCore.Observations.ViewModels;

    using ElleVo.IO.Usbl.ViewModels;

    public class PsimHrtDataSentence : UsblDataSentence
    {
        public PsimHrtDataSentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        public PsimHrtDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            if(split.Length < 25)
            {
                throw new ArgumentOutOfRangeException();
            }

            if(!split[0].EndsWith("HRT"))
            {
                throw new ArgumentException();
            }

            try
            {
                // Id is field 1, the same field that GetDescription returns.
                Id = split[1];

                GeneralStatus = split[2];
                // Only the exact, case-sensitive string "A" counts as OK; any other value,
                // including an empty one, is NotOk.
                if(string.Equals(GeneralStatus, "A"))
                {
                    HrtStatus = HrtStatus.Ok;
                }
                else
                {
                    HrtStatus = HrtStatus.NotOk;
                }
               

                        
                // SensorStatus is a bit mask read by the StatusToString methods: 0x01 IMU, 0x02
                // DVL, 0x04 pressure, 0x08 heading, 0x10 attitude, 0x40 position aid. An empty or
                // non-integer field throws here and the catch stops parsing, so every property
                // from Spare1 onward keeps its default.
                SensorStatus = int.Parse(split[3]);
                Spare1 = double.Parse(split[4], CultureInfo.InvariantCulture);
                Spare2 = split[5];
                // The timestamp is read only when field 6 has at least 8 characters (yyyyMMdd) and
                // field 7 at least 6 (hhmmss with an optional fraction). For example, field 7
                // "123045.25" gives 12:30:45 and 250 ms, with the fraction truncated to whole
                // milliseconds. Otherwise HainUtcTime stays default(DateTime).
                if(split[6].Length > 7 && split[7].Length > 5)
                {
                    int year = int.Parse(split[6].Substring(0, 4));
                    int mon = int.Parse(split[6].Substring(4, 2));
                    int day = int.Parse(split[6].Substring(6, 2));
                    int hh = int.Parse(split[7].Substring(0, 2));
                    int mm = int.Parse(split[7].Substring(2, 2));
                    double ssDub = double.Parse(split[7].Substring(4), CultureInfo.InvariantCulture); // chop into ss & ms
                    int ss = (int)ssDub;
                    int ms = (int)((ssDub - ss) * 1000);
                    HainUtcTime = new DateTime(year, mon, day, hh, mm, ss, ms, DateTimeKind.Utc);
                }

                // Field 8 is a signed number of seconds and may be fractional, so "0.5" gives 500
                // ms.
                AposHainDiff = TimeSpan.FromSeconds(double.Parse(split[8], CultureInfo.InvariantCulture));
                Latitude = new Latitude(double.Parse(split[9], CultureInfo.InvariantCulture));
                Longitude = new Longitude(double.Parse(split[10], CultureInfo.InvariantCulture));
                Depth = new Length(double.Parse(split[11], CultureInfo.InvariantCulture), LengthUnit.Metre);
                Roll = new Angle(double.Parse(split[12], CultureInfo.InvariantCulture), AngleUnit.Degree);
                Pitch = new Angle(double.Parse(split[13], CultureInfo.InvariantCulture), AngleUnit.Degree);
                Yaw = new Angle(double.Parse(split[14], CultureInfo.InvariantCulture), AngleUnit.Degree);
                FwdVelocity = new Speed(double.Parse(split[15], CultureInfo.InvariantCulture), SpeedUnit.Kph);
                StbdVelocity = new Speed(double.Parse(split[16], CultureInfo.InvariantCulture), SpeedUnit.Kph);
                DownVelocity = new Speed(double.Parse(split[17], CultureInfo.InvariantCulture), SpeedUnit.Kph);
                // Fields 18 to 23 are one-sigma values paired with the measurements above.
                // ToObservations passes them alongside position, depth, heading and pitch/roll.
                North1Sigma = new Length(double.Parse(split[18], CultureInfo.InvariantCulture), LengthUnit.Metre);
                East1Sigma = new Length(double.Parse(split[19], CultureInfo.InvariantCulture), LengthUnit.Metre);
                Depth1Sigma = new Length(double.Parse(split[20], CultureInfo.InvariantCulture), LengthUnit.Metre);
                Roll1Sigma = new Angle(double.Parse(split[21], CultureInfo.InvariantCulture), AngleUnit.Degree);
                Pitch1Sigma = new Angle(double.Parse(split[22], CultureInfo.InvariantCulture), AngleUnit.Degree);
                Yaw1Sigma = new Angle(double.Parse(split[23], CultureInfo.InvariantCulture), AngleUnit.Degree);
                NECovariance = double.Parse(split[24], CultureInfo.InvariantCulture);
            }
            catch
            {
            }
        }

        public string GeneralStatus { get; protected set; }

        public HrtStatus HrtStatus { get; protected set; }

        public int SensorStatus { get; protected set; }

        public double Spare1 { get; protected set; }

        public string Spare2 { get; protected set; }

        public DateTime HainUtcTime { get; protected set; }

        public TimeSpan AposHainDiff { get; protected set; }


        public Latitude Latitude { get; protected set; }


        public Longitude Longitude { get; protected set; }


        public Length Depth { get; protected set; }

        public Angle Roll { get; protected set; }

        public Angle Pitch { get; protected set; }

        public Angle Yaw { get; protected set; }

        public Speed FwdVelocity { get; protected set; }

        public Speed StbdVelocity { get; protected set; }

        public Speed DownVelocity { get; protected set; }

        public Length North1Sigma { get; protected set; }

        public Length East1Sigma { get; protected set; }

        public Length Depth1Sigma { get; protected set; }

        public Angle Roll1Sigma { get; protected set; }

        public Angle Pitch1Sigma { get; protected set; }

        public Angle Yaw1Sigma { get; protected set; }

        public double NECovariance { get; protected set; }


        public override DataSentenceViewModel ViewModel => new PsimHrtDataSentenceViewModel(this);

        /// <summary>
        ///  Get an Id from the PSIMHRT message - the 2nd field
        /// </summary>
        public static string GetDescription(string[] split)
        {
            // Returns field 1 when it exists and is non-empty, otherwise null. For example,
            // {"$PSIMHRT", ""} gives null.
            if(split.Count() > 1 && split[1].Length > 0)
            {
                return split[1];
            }

            return null;
        }

        public override List<Observation> ToObservations()
        {
            // Each observation is added independently, so the list holds zero to four entries and
            // is returned empty rather than null when nothing is valid. Every entry is stamped
            // with ActualSystemTime, not the decoded HainUtcTime.
            var rv = new List<Observation>();

            var geo = new Geographic2D(Latitude, Longitude);
            // The position is added only when the latitude/longitude pair is valid and its
            // WGS84-to-working conversion returns a result. North1Sigma and East1Sigma become its
            // uncertainties.
            if(geo != null && geo.IsValid)
            {
                var geoWorking = Geodesy.Instance.WGS84.ToWorking(geo);
                if(geoWorking != null)
                {
                    rv.Add(new Geographic2DObservation(ActualSystemTime, geoWorking, North1Sigma, East1Sigma));
                }
            }

            if(Depth.IsValid)
            {
                // Depth is passed through Depth.Inverse() as an elevation, with Depth1Sigma as its
                // uncertainty.
                rv.Add(new ElevationObservation(ActualSystemTime, Depth.Inverse(), Depth1Sigma));
            }

            if(Yaw.IsValid)
            {
                rv.Add(new HeadingObservation(ActualSystemTime, Yaw) { SigmaHeading = Yaw1Sigma });
            }

            // Pitch and roll are emitted together, so one invalid angle drops both.
            if(Pitch.IsValid && Roll.IsValid)
            {
                rv.Add(new PitchRollObservation(ActualSystemTime, Pitch, Roll, Pitch1Sigma, Roll1Sigma));
            }

            return rv;
        }

        public static bool IsAPsimHrtMessage(string sentence)
        {
            // This is a case-sensitive prefix check on the raw, unsplit sentence. A string shorter
            // than 8 characters makes Substring throw ArgumentOutOfRangeException.
            return sentence.Substring(0, 8).Equals("$PSIMHRT");
        }

        public string StatusToString()
        {
            if(HrtStatus == HrtStatus.Ok)
            {
                // Appends a label to the raw status text, so "A" gives "A (OK)" and "V" gives "V
                // (Invalid)".
                return GeneralStatus + " (OK)";
            }

            return GeneralStatus + " (Invalid)";
        }

        public string IMUStatusToString()
        {
            // Each of these methods tests one bit of SensorStatus. For example, 0x5B (bits 0, 1,
            // 3, 4 and 6) reports IMU, DVL, heading, attitude and position aid valid, and pressure
            // invalid.
            if((SensorStatus & 0x01) == 1)
            {
                return "IMU measurements: Valid";
            }

            return "IMU measurements: Invalid";
        }

        public string DVLStatusToString()
        {
            if((SensorStatus & 0x02) == 2)
            {
                return "DVL measurements: Valid";
            }

            return "DVL measurements: Invalid";
        }

        public string PressureStatusToString()
        {
            if((SensorStatus & 0x04) == 4)
            {
                return "Pressure measurements: Valid";
            }

            return "Pressure measurements: Invalid";
        }

        public string HeadingStatusToString()
        {
            if((SensorStatus & 0x08) == 8)
            {
                return "Heading measurements: Valid";
            }

            return "Heading measurements: Invalid";
        }

        public string AttitudeStatusToString()
        {
            if((SensorStatus & 0x10) == 16)
            {
                return "Attitude measurements: Valid";
            }

            return "Attitude measurements: Invalid";
        }

        public string PositionAidStatusToString()
        {
            // Position aid is bit 6 (0x40 = 64); bit 0x20 is not tested by any of these methods.
            if((SensorStatus & 0x40) == 64)
            {
                return "Position Aid measurements: Valid";
            }

            return "Position Aid measurements: Invalid";
        }
    }
}
