/*
 * Decodes one 42-byte Binary 11 datagram into typed navigation values and exposes them as
 * observations. The constructor reads big-endian fields at fixed offsets after the leading byte
 * and scales each field. The getters wrap those values in observations stamped with
 * ActualSystemTime, negating heave and the down velocity.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.IO.Kongsberg.Seapath.ViewModels;

namespace ElleVo.IO.Kongsberg.Seapath.Models
{
    internal class Binary11Message : DataSentence
    {
        public Binary11Message(TimeSpan sysTime, byte[] buffer, int offset, int count)
        {
            // Any other length throws FormatException before a field is read. Bytes 40 and 41 of
            // the datagram are not read here.
            if (count != 42)
                throw new FormatException();

            SystemTime = sysTime;
            // Bytes 1-4 give whole Unix seconds, and byte 5 adds hundredths of a second. For
            // example, a byte 5 of 37 adds 370 ms.
            TimeStamp = DateTimeOffset.FromUnixTimeSeconds(ToInt32(buffer, offset + 1)) + TimeSpan.FromMilliseconds(buffer[offset + 5] * 10);
            // Signed 32-bit counts are scaled by 90/2^30 degrees, so 2^29 is 45 degrees and -2^30
            // is -90.
            Latitude = new Latitude(ToInt32(buffer, offset + 6) * Math.Pow(2, -30) * 90.0);
            Longitude = new Longitude(ToInt32(buffer, offset + 10) * Math.Pow(2, -30) * 90.0);
            // Height, heave and the velocities are counts of 0.01 m or 0.01 m/s. For example, a
            // heave count of -150 is -1.5 m.
            EllipsoidHeight = Length.FromMetres(ToInt32(buffer, offset + 14) * 0.01);
            Heave = Length.FromMetres(ToInt16(buffer, offset + 18) * 0.01);
            VelocityNorth = Speed.FromMetersPerSecond(ToInt16(buffer, offset + 20) * 0.01);
            VelocityEast = Speed.FromMetersPerSecond(ToInt16(buffer, offset + 22) * 0.01);
            VelocityDown = Speed.FromMetersPerSecond(ToInt16(buffer, offset + 24) * 0.01);
            // Signed 16-bit angles and rates are scaled by 90/2^14, so 16384 counts is 90 degrees.
            Roll = Angle.FromDegrees(ToInt16(buffer, offset + 26) * Math.Pow(2.0, -14) * 90);
            Pitch = Angle.FromDegrees(ToInt16(buffer, offset + 28) * Math.Pow(2.0, -14) * 90);
            // Heading is read unsigned, so it runs from 0 up to 65535 × 90/16384 ≈ 359.995
            // degrees.
            Heading = Angle.FromDegrees(ToUInt16(buffer, offset + 30) * Math.Pow(2.0, -14) * 90);
            RollRate = AngularVelocity.FromDegreesPerSecond(ToInt16(buffer, offset + 32) * Math.Pow(2.0, -14) * 90);
            PitchRate = AngularVelocity.FromDegreesPerSecond(ToInt16(buffer, offset + 34) * Math.Pow(2.0, -14) * 90);
            YawRate = AngularVelocity.FromDegreesPerSecond(ToInt16(buffer, offset + 36) * Math.Pow(2.0, -14) * 90);
            Status = (Binary11Status)ToUInt16(buffer, offset + 38);
        }

        /// <summary>
        /// The bytes are big-endian. The first byte shifted by 24 reaches the sign bit, so FF FF FF
        /// FF gives -1 and 00 00 01 00 gives 256.
        /// </summary>
        public static int ToInt32(byte[] b, int i)
        {
            var result = (b[i++] << 24) + ((b[i++] << 16) & 0x00FF0000) + ((b[i++] << 8) & 0x0000FF00) + (b[i] & 0x000000FF);
            return result;
        }

        /// <summary>
        /// The bytes are big-endian, and the cast to short applies two's complement. For example,
        /// FF FE gives -2.
        /// </summary>
        public static short ToInt16(byte[] b, int i)
        {
            var result = (short)(((b[i++] << 8) & 0xFF00) + (short)(b[i] & 0x000000FF));
            return result;
        }

        public static ushort ToUInt16(byte[] b, int i)
        {
            ushort result = (ushort)((b[i++] << 8) & 0xFF00 | (ushort)(b[i] & 0x000000FF));
            return result;
        }

        public DateTimeOffset TimeStamp { get; set; }
        public Latitude Latitude { get; set; }

        public Longitude Longitude { get; set; }

        public Length EllipsoidHeight { get; set; }

        public Length Heave { get; set; }

        public Angle Roll { get; set; }

        public Angle Pitch { get; set; }

        public Angle Heading { get; set; }

        public Speed VelocityNorth { get; set; }

        public Speed VelocityEast { get; set; }

        public Speed VelocityDown { get; set; }

        public AngularVelocity RollRate { get; set; }

        public AngularVelocity PitchRate { get; set; }

        public AngularVelocity YawRate { get; set; }

        public Binary11Status Status { get; set; }

        /// <summary>
        /// The coordinate is only tagged with the given CRS's code; the values are not transformed.
        /// </summary>
        public Geographic2DObservation CreateGeographic2DObservation(IGeographic2DCrs inputCrs)
        {
            var result = new Geographic2DObservation(ActualSystemTime,
                new Common.Coordinates.Geographic2D(Latitude, Longitude, inputCrs.CrsCode));
            return result;
        }

        /// <summary>
        /// Each of these getters builds a new observation on every read.
        /// </summary>
        public ElevationObservation EllipsoidHeightObservation
        {
            get { return new ElevationObservation(ActualSystemTime, EllipsoidHeight); }
        }

        public HeaveObservation HeaveObservation
        {
            // Heave is negated, so a stored 1.5 m is published as -1.5 m.
            get { return new HeaveObservation(ActualSystemTime, Heave.Inverse()); }
        }

        public HeadingObservation HeadingObservation
        {
            get { return new HeadingObservation(ActualSystemTime, Heading); }
        }

        public PitchRollObservation PitchRollObservation
        {
            get { return new PitchRollObservation(ActualSystemTime, Pitch, Roll); }
        }

        public LinearVelocityObservation LinearVelocityObservation
        {
            get
            {
                // The components are passed as east, north, then the down velocity negated, in the
                // Earth frame.
                return new LinearVelocityObservation(ActualSystemTime, ReferenceFrame.Earth, VelocityEast,
                                                     VelocityNorth, VelocityDown.Inverse());
            }
        }

        public AngularVelocityObservation AngularVelocityObservation
        {
            get
            {
                // The rates are passed in pitch, roll, yaw order in the body frame.
                return new AngularVelocityObservation(ActualSystemTime, ReferenceFrame.Body, PitchRate, RollRate,
                                                      YawRate);
            }
        }

        public override DataSentenceViewModel ViewModel
        {
            get { return new Binary11MessageViewModel(this); }
        }
    }
}
