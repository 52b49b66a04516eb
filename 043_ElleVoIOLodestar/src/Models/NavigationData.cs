/*
 * Decodes a 46-byte short navigation record whose first 44 bytes use the same offsets and scaling
 * as the long record, followed by a 2-byte mode word. It carries no quality terms, so its
 * observations are built without uncertainties. The position is always tagged with the WGS84
 * geographic CRS code, and no reprojection is done.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// Unlike the long form, depth and altitude are converted with ToElevation() at decode time,
    /// and velocities use body-axis names.
    /// </summary>
    public class NavigationData : DataSentence
    {
        public NavigationData(TimeSpan sysTime, byte[] buffer, int offset, int count)
        {
            // The record must be exactly 46 bytes: 44 bytes of motion fields plus the mode word at
            // 44–45.
            if (count != 46)
                throw new FormatException();

            SystemTime = sysTime;
            SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);
            Lat = new Latitude(BitConverter.ToInt32(buffer, offset + (6)) * Math.Pow(2, -31) * 90.0);
            Lon = new Longitude(BitConverter.ToInt32(buffer, offset + (10)) * Math.Pow(2, -31) * 180.0);
            Depth = Length.FromMetres(BitConverter.ToInt32(buffer, offset + (14)) * (0.001)).ToElevation();
            Altitude = Length.FromMetres(BitConverter.ToUInt16(buffer, offset + (18)) * 0.01).ToElevation();
            Roll = new Angle(BitConverter.ToInt16(buffer, offset + (20)) * Math.Pow(2, -15) * 180.0, AngleUnit.Degree);
            Pitch = new Angle(BitConverter.ToInt16(buffer, offset + (22)) * Math.Pow(2, -15) * 180.0, AngleUnit.Degree);
            Heading = new Angle(BitConverter.ToUInt16(buffer, offset + (24)) * Math.Pow(2, -15) * 180.0, AngleUnit.Degree);
            // Built with the Speed constructor rather than FromMetersPerSecond, but with the same
            // 0.001 factor on the signed 16-bit value.
            Vx = new Speed(BitConverter.ToInt16(buffer, offset + (26)) * (0.001));
            Vy = new Speed(BitConverter.ToInt16(buffer, offset + (28)) * (0.001));
            Vz = new Speed(BitConverter.ToInt16(buffer, offset + (30)) * (0.001));
            Wx = AngularVelocity.FromDegreesPerSecond(BitConverter.ToInt16(buffer, offset + (32)) * (0.01));
            Wy = AngularVelocity.FromDegreesPerSecond(BitConverter.ToInt16(buffer, offset + (34)) * (0.01));
            Wz = AngularVelocity.FromDegreesPerSecond(BitConverter.ToInt16(buffer, offset + (36)) * (0.01));
            Ax = LinearAcceleration.FromMetresPerSecond2(BitConverter.ToInt16(buffer, offset + (38)) * (0.001));
            Ay = LinearAcceleration.FromMetresPerSecond2(BitConverter.ToInt16(buffer, offset + (40)) * (0.001));
            Az = LinearAcceleration.FromMetresPerSecond2(BitConverter.ToInt16(buffer, offset + (42)) * (0.001));
            // The Modes enum has no zero member, so a raw value of 0 prints as "0" rather than as
            // a name.
            Mode = (Modes)BitConverter.ToUInt16(buffer, offset + (44));
        }

        public TimeSpan SonSystemTime { get; set; }
        public Latitude Lat { get; set; }
        public Longitude Lon { get; set; }
        public Length Depth { get; set; }
        public Length Altitude { get; set; }
        public Angle Roll { get; set; }
        public Angle Pitch { get; set; }
        public Angle Heading { get; set; }
        public Speed Vx { get; set; }
        public Speed Vy { get; set; }
        public Speed Vz { get; set; }
        public AngularVelocity Wx { get; set; }
        public AngularVelocity Wy { get; set; }
        public AngularVelocity Wz { get; set; }
        public LinearAcceleration Ax { get; set; }
        public LinearAcceleration Ay { get; set; }
        public LinearAcceleration Az { get; set; }
        public Modes Mode { get; set; }
        /// <summary>
        /// Only bits 0–2 and bit 15 have specific meanings; bits 3–14 are labelled Unknown.
        /// </summary>
        [Flags]
        public enum Modes : ushort
        {
            DataValid = 1 << 0,
            InsInitialised = 1 << 1,
            InsApplicationNotEnable = 1 << 2,
            Unknown1 = 1 << 3,
            Unknown2 = 1 << 4,
            Unknown3 = 1 << 5,
            Unknown4 = 1 << 6,
            Unknown5 = 1 << 7,
            Unknown6 = 1 << 8,
            Unknown7 = 1 << 9,
            Unknown8 = 1 << 10,
            Unknown9 = 1 << 11,
            Unknown10 = 1 << 12,
            Unknown11 = 1 << 13,
            Unknown12 = 1 << 14,
            SystemFailure = 1 << 15,
        }
        /// <summary>
        /// The CRS code is fixed to WGS84 whatever the device setting is, unlike the long record,
        /// which uses the code passed to it.
        /// </summary>
        public Geographic2DObservation Wgs84Geographic2DObservation => new Geographic2DObservation(ActualSystemTime, new Geographic2D(Lat, Lon, Geodetics.GeodeticConstants.WGS84Geo2DCrsCode));
        public ElevationObservation ElevationObservation => new ElevationObservation(ActualSystemTime, Depth.Inverse());
        public DistanceObservation AltitudeObservation => new DistanceObservation(ActualSystemTime, Altitude);
        public HeadingObservation HeadingObservation => new HeadingObservation(ActualSystemTime, Heading);
        public PitchRollObservation PitchRollObservation => new PitchRollObservation(ActualSystemTime, Pitch, Roll);
        /// <summary>
        /// Arguments go in Y, X, inverted-Z order, not field order. The acceleration observation
        /// follows the same pattern.
        /// </summary>
        public LinearVelocityObservation LinearVelocityObservation => new LinearVelocityObservation(ActualSystemTime, ReferenceFrame.BODY, Vy, Vx, Vz.Inverse());
        // AngularVelocityObservation relates Body Wx, Wy, Wz to our convention of………
        //... +ve Wy is positive angular velocity to starboard
        //... +ve Wx is rate of pitch NOSE DOWN
        //... +ve Wz is rate of yaw heading CLOCKWISE
        public AngularVelocityObservation AngularVelocityObservation => new AngularVelocityObservation(ActualSystemTime, ReferenceFrame.BODY, Wy, Wx.Inverse(), Wz.Inverse());
        public LinearAccelerationObservation LinearAccelerationObservation => new LinearAccelerationObservation(ActualSystemTime, ReferenceFrame.BODY, Ay, Ax, Az.Inverse());
        /// <summary>
        /// A new view model is created on every get.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new ViewModels.NavigationDataViewModel(this);
    }
}
