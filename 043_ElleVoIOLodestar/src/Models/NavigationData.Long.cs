/*
 * Decodes a fixed 90-byte long navigation record into position, depth, altitude, attitude,
 * velocities, rates, accelerations and their quality terms, and exposes them as observation
 * objects. The constructor rejects any other length and reads each field at a fixed offset,
 * scaling integers into units. It turns the position error ellipse into standard deviations and a
 * covariance. Last, it reprojects the device-frame position into the working frame, in that order,
 * because the reprojection reads Lat, Lon and the CRS code set above it. The observation
 * properties build new objects on each get and stamp them with ActualSystemTime.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// Abstract, so records are built through derived types. crsCode is the CRS of the decoded
    /// latitude and longitude, and it is stored in DeviceWorkingCrsCode.
    /// </summary>
    internal abstract class LongNavigationData : DataSentence
    {
        protected LongNavigationData(TimeSpan sysTime, byte[] buffer, int offset, int count, int crsCode,
                                     IReprojectObservations reprojector)
        {
            // The record must be exactly 90 bytes: the last field is the 2-byte status at offsets
            // 88–89. The check uses count only, not buffer.Length.
            if (count != 90)
                throw new FormatException();

            SystemTime = sysTime;
            DeviceWorkingCrsCode = crsCode;

            TimeTag = Utilities.ParseUint48TimeSpan(buffer, offset, count);
            // The signed 32-bit value is scaled so the full integer range covers ±90°. For
            // example, 2^30 × 2^-31 × 90 gives 45°.
            Lat = new Latitude(BitConverter.ToInt32(buffer, offset + (6)) * Math.Pow(2, -31) * 90.0);
            // Same scaling with 180, so 2^30 gives 90° and the range is ±180°.
            Lon = new Longitude(BitConverter.ToInt32(buffer, offset + (10)) * Math.Pow(2, -31) * 180.0);
            // Signed millimetres, so 12345 gives 12.345 m.
            Depth = Length.FromMetres(BitConverter.ToInt32(buffer, offset + (14)) * (0.001));
            // Unsigned centimetres, so the value cannot be negative and tops out at 65535 × 0.01 =
            // 655.35 m.
            Altitude = Length.FromMetres(BitConverter.ToUInt16(buffer, offset + (18)) * 0.01);
            // A signed 16-bit value times 2^-15 × 180 gives [-180°, 180°). For example, 16384
            // gives 90°.
            Roll = new Angle(BitConverter.ToInt16(buffer, offset + (20)) * Math.Pow(2, -15) * 180.0, AngleUnit.Degree);
            Pitch = new Angle(BitConverter.ToInt16(buffer, offset + (22)) * Math.Pow(2, -15) * 180.0, AngleUnit.Degree);
            // Heading is read unsigned, so it spans 0° up to just under 360°. For example, 49152
            // gives 270° rather than -90°.
            Heading = new Angle(BitConverter.ToUInt16(buffer, offset + (24)) * Math.Pow(2, -15) * 180.0, AngleUnit.Degree);
            // Velocities are signed mm/s, limited to about ±32.767 m/s.
            Vn = Speed.FromMetersPerSecond(BitConverter.ToInt16(buffer, offset + (26)) * (0.001));
            Ve = Speed.FromMetersPerSecond(BitConverter.ToInt16(buffer, offset + (28)) * (0.001));
            VDwn = Speed.FromMetersPerSecond(BitConverter.ToInt16(buffer, offset + (30)) * (0.001));
            // Rates are signed hundredths of a degree per second, so ±327.67 °/s at most.
            WFwd = AngularVelocity.FromDegreesPerSecond(BitConverter.ToInt16(buffer, offset + (32)) * (0.01));
            WStbd = AngularVelocity.FromDegreesPerSecond(BitConverter.ToInt16(buffer, offset + (34)) * (0.01));
            WDwn = AngularVelocity.FromDegreesPerSecond(BitConverter.ToInt16(buffer, offset + (36)) * (0.01));
            // Accelerations are signed mm/s², limited to about ±32.767 m/s².
            AFwd = LinearAcceleration.FromMetresPerSecond2(BitConverter.ToInt16(buffer, offset + (38)) * (0.001));
            AStbd = LinearAcceleration.FromMetresPerSecond2(BitConverter.ToInt16(buffer, offset + (40)) * (0.001));
            ADwn = LinearAcceleration.FromMetresPerSecond2(BitConverter.ToInt16(buffer, offset + (42)) * (0.001));
            // Position quality 
            PosMajor = Length.FromMetres(BitConverter.ToSingle(buffer, offset + (44)));
            // The quality section switches from scaled integers to 4-byte floats, read in steps of
            // 4 from offset 44.
            PosMinor = Length.FromMetres(BitConverter.ToSingle(buffer, offset + (48)));
            DirPMajor = Angle.FromDegrees(BitConverter.ToSingle(buffer, offset + (52)));
            // The semi-major axis, semi-minor axis and major-axis direction are turned into
            // per-axis standard deviations and a covariance. This must come after the three reads
            // above.
            new ErrorEllipse(PosMajor, PosMinor, DirPMajor, null).ToStdDev(out Length dXpMetres,
                                                                                        out Length dYpMetres,
                                                                                        out Area covariance);
            SigmaX = dXpMetres;
            SigmaY = dYpMetres;
            Covariance = covariance;
            // The remaining quality terms continue as floats at 56, 60 … 84.
            StdDepth = Length.FromMetres(BitConverter.ToSingle(buffer, offset + (56)));
            StdLevN = Angle.FromDegrees(BitConverter.ToSingle(buffer, offset + (60)));
            StdLevE = Angle.FromDegrees(BitConverter.ToSingle(buffer, offset + (64)));
            StdHeading = Angle.FromDegrees(BitConverter.ToSingle(buffer, offset + (68)));
            VelMajor = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + (72)));
            VelMinor = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + (76)));
            DirVMajor = Angle.FromDegrees(BitConverter.ToSingle(buffer, offset + (80)));
            VelDown = Speed.FromMetersPerSecond(BitConverter.ToSingle(buffer, offset + (84)));
            // Status occupies 88–89, ending exactly at the 90 bytes required by the check.
            Status = (LongNavigationDataStatus)BitConverter.ToUInt16(buffer, offset + (88));
            // Any exception here, including a NullReferenceException from a null reprojector,
            // leaves WorkingGeo2D as Geographic2D.Invalid, so construction does not fail because
            // of reprojection.
            try
            {
                WorkingGeo2D = (Geographic2D)reprojector.ReprojectorDeviceToWorking.Reproject(InsGeo2D);
            }
            catch
            {
                WorkingGeo2D = Geographic2D.Invalid;
            }
        }
        public TimeSpan TimeTag { get; set; }
        public Latitude Lat { get; set; }
        public Longitude Lon { get; set; }
        public int DeviceWorkingCrsCode { get; }
        public Length Depth { get; set; }
        public Length Altitude { get; set; }
        public Angle Roll { get; set; }
        public Angle Pitch { get; set; }
        public Angle Heading { get; set; }
        public Speed Vn { get; set; }
        public Speed Ve { get; set; }
        public Speed VDwn { get; set; }
        public AngularVelocity WFwd { get; set; }
        public AngularVelocity WStbd { get; set; }
        public AngularVelocity WDwn { get; set; }
        public LinearAcceleration AFwd { get; set; }
        public LinearAcceleration AStbd { get; set; }
        public LinearAcceleration ADwn { get; set; }
        public Length PosMajor { get; set; }
        public Length PosMinor { get; set; }
        public Angle DirPMajor { get; set; }
        public Length SigmaX { get; set; }

        public Length SigmaY { get; set; }
        public Area Covariance { get; set; }
        public Length StdDepth { get; set; }
        public Angle StdLevN { get; set; }
        public Angle StdLevE { get; set; }
        public Angle StdHeading { get; set; }
        public Speed VelMajor { get; set; }
        public Speed VelMinor { get; set; }
        public Angle DirVMajor { get; set; }
        public Speed VelDown { get; set; }
        public LongNavigationDataStatus Status { get; set; }
        /// <summary>
        /// Rebuilt from Lat and Lon on every get. Because those have public setters, changing them
        /// later alters InsGeo2D but not WorkingGeo2D, which is fixed at construction.
        /// </summary>
        public Geographic2D InsGeo2D => new Geographic2D(Lat, Lon, DeviceWorkingCrsCode);
        public Geographic2D WorkingGeo2D { get; }
        /// <summary>
        /// The INS and working observations differ only in position. Both pass SigmaY before
        /// SigmaX, followed by the covariance.
        /// </summary>
        public Geographic2DObservation InsGeographic2DObservation =>
            new Geographic2DObservation(ActualSystemTime, InsGeo2D, SigmaY, SigmaX, Covariance);

        public Geographic2DObservation WorkingGeographic2DObservation =>
            new Geographic2DObservation(ActualSystemTime, WorkingGeo2D, SigmaY, SigmaX, Covariance);

        /// <summary>
        /// Depth, VDwn and the down-axis terms go through Inverse() before use, while the north,
        /// east and forward terms pass unchanged.
        /// </summary>
        public ElevationObservation ElevationObservation => new ElevationObservation(ActualSystemTime, Depth.Inverse(), StdDepth);
        /// <summary>
        /// The altitude observation reuses StdDepth as its uncertainty.
        /// </summary>
        public DistanceObservation AltitudeObservation => new DistanceObservation(ActualSystemTime, Altitude, StdDepth);
        public HeadingObservation HeadingObservation => new HeadingObservation(ActualSystemTime, Heading, StdHeading);
        public PitchRollObservation PitchRollObservation => new PitchRollObservation(ActualSystemTime, Pitch, Roll, StdLevE, StdLevN);
        /// <summary>
        /// The horizontal observation passes Ve before Vn, whereas LinearVelocityObservation passes
        /// Vn first.
        /// </summary>
        public VelocityHorizontalObservation VelocityHorizontalObservation => new VelocityHorizontalObservation(ActualSystemTime, ReferenceFrame.NED, Ve, Vn);
        public VelocityVerticalObservation VelocityVerticalObservation => new VelocityVerticalObservation(ActualSystemTime, VDwn.Inverse());
        public LinearVelocityObservation LinearVelocityObservation => new LinearVelocityObservation(ActualSystemTime, ReferenceFrame.NED, Vn, Ve, VDwn.Inverse());
        /// <summary>
        /// The starboard and down rates are inverted but the forward rate is not. For acceleration
        /// below, only the down term is inverted.
        /// </summary>
        public AngularVelocityObservation AngularVelocityObservation => new AngularVelocityObservation(ActualSystemTime, ReferenceFrame.BODY, WFwd, WStbd.Inverse(), WDwn.Inverse());

        public LinearAccelerationObservation LinearAccelerationObservation => new LinearAccelerationObservation(ActualSystemTime,  ReferenceFrame.BODY, AFwd, AStbd, ADwn.Inverse());
    }
}
