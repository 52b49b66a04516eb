/*
 * Defines the concrete observation types for elevation, pressure, density, heading, pitch/roll,
 * heave, surge/sway and yaw. Each type holds one or two sensor values stamped with a system time,
 * and most also hold a sigma. Each implements ILerp, so a caller holding two samples of the same
 * type can build a sample at any time between them. Scalar values are interpolated by plain
 * subtraction, while angles use the difference from Angle.ShortestAngle. GetViewModel pairs each
 * type with its own view model. Heading and pitch/roll can also return a corrected copy through
 * ApplyCorrection, which combines the sigmas by root sum of squares.
 */
using ElleVo.Common.Units;
using ElleVo.MathEx;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    #region Elevation observation
    /// <summary>
    /// <see cref="ElevationObservation"/> provides an expression of elevation from a sensor that measures elevation
    /// providing elevation relative to a reference elevation (e.g. sea level or geided).
    /// </summary>
    [DataContract]
    [DisplayName("Elevation"), ObservationPrimaryPropertyType(typeof(Length))]
    public class ElevationObservation : Observation, ILerp<ElevationObservation>
    {
        /// <summary>
        /// The two-argument constructor uses this value, so an elevation built without a sigma
        /// carries Length.Invalid instead of a zero uncertainty.
        /// </summary>
        public static readonly Length SigmaDefault = Length.Invalid;

        public ElevationObservation(TimeSpan systemTime, Length value)
            : base(systemTime)
        {
            Elevation = value;
            SigmaElevation = SigmaDefault;
        }

        public ElevationObservation(TimeSpan systemTime, Length value, Length sigma)
            : base(systemTime)
        {
            Elevation = value;
            SigmaElevation = sigma;
        }

        public override string DisplayName => Strings.Elevation;

        public Length Elevation { get; private set; }

        /// <summary>
        /// Depth has no stored value; it is computed from Elevation through Inverse() on every read
        /// and tracks any change to Elevation.
        /// </summary>
        [DerivedProperty]
        public Length Depth => Elevation.Inverse();

        [DisplayName("Sigma Elevation")]
        public Length SigmaElevation { get; private set; }

        public override ObservationViewModel GetViewModel()
        {

            return new ElevationObservationViewModel(this);
        }

       
       /// <summary>
       /// dt is the fraction of the tick span from this sample to nextObs that has passed by time.
       /// For example, this sample is -100 m at 10 s and nextObs is -110 m at 20 s; at 12 s, dt is
       /// 0.2 and the result is -100 + (-10 × 0.2) = -102 m. Times outside the span give dt below 0
       /// or above 1 and extrapolate. Equal SystemTimes make the divisor zero and dt non-finite.
       /// The sigma is copied from this sample, not interpolated.
       /// </summary>
       public ElevationObservation  Lerp( ElevationObservation nextObs, TimeSpan  time)
        {
            var dt = (time.Ticks - this.SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - this.SystemTime.Ticks);

            var e = nextObs.Elevation - Elevation;
            var ie = Elevation.Add(e * dt);

            return new ElevationObservation(time, ie, this.SigmaElevation);
        }
    }

    #endregion

    #region Pressure observation
    /// <summary>
    /// Observation tha represents a reading from an underwater pressure sensor
    /// </summary>
    [DataContract]
    [DisplayName("Pressure"), ObservationPrimaryPropertyType(typeof(Pressure))]
    public class PressureObservation : Observation, ILerp<PressureObservation>
    {
        /// <summary>
        /// Used when a pressure is built without a sigma, so Invalid rather than zero marks an
        /// unknown uncertainty.
        /// </summary>
        public static readonly Pressure SigmaDefault = Pressure.Invalid;

        public PressureObservation(TimeSpan systemTime, Pressure value)
            : base(systemTime)
        {
            Pressure = value;
            SigmaPressure = SigmaDefault;
        }

        public PressureObservation(TimeSpan systemTime, Pressure value, Pressure sigma)
            : base(systemTime)
        {
            Pressure = value;
            SigmaPressure = sigma;
        }

        public override string DisplayName => Strings.Pressure;

        public Pressure Pressure { get; private set; }

        [DisplayName("Sigma Pressure")]
        public Pressure SigmaPressure { get; private set; }

        public override ObservationViewModel GetViewModel()
        {
            return new PressureObservationViewModel(this);
        }

        /// <summary>
        /// Uses the same tick-fraction interpolation as the elevation type. SigmaPressure comes
        /// from the earlier sample, and nextObs supplies only its value and time.
        /// </summary>
        public PressureObservation Lerp(PressureObservation nextObs, TimeSpan time)
        {
            double dt = (time.Ticks - this.SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - this.SystemTime.Ticks);

            var p = nextObs.Pressure - Pressure;
            var ip = Pressure.Add(p * dt);

            return new PressureObservation(time, ip, SigmaPressure);
        }
    }
    #endregion

    #region Density observation
    /// <summary>
    /// Observation that represents the density of the media that submerged equipment are moving through
    /// </summary>
    [DataContract]
    [DisplayName("Density"), ObservationPrimaryPropertyType(typeof(Density))]
    public class DensityObservation : Observation, ILerp<DensityObservation>
    {
        /// <summary>
        /// This field is not readonly, so assigning it changes the sigma that later two-argument
        /// constructions receive. Instances that already exist keep their own SigmaDensity.
        /// </summary>
        public static Density DefaultSigma = Density.Invalid;

        public DensityObservation(TimeSpan systemTime, Density value)
            : base(systemTime)
        {
            Density = value;
            SigmaDensity = DefaultSigma;
        }

        /// <summary>
        /// Chains to the two-argument constructor, which first sets SigmaDensity to DefaultSigma;
        /// the line below then replaces it with the given sigma.
        /// </summary>
        public DensityObservation(TimeSpan systemTime, Density value, Density sigma)
            : this(systemTime, value)
        {
            SigmaDensity = sigma;
        }

        public override string DisplayName => Strings.Density;

        public Density Density { get; private set; }

        [DisplayName("Sigma Density")]
        public Density SigmaDensity { get; private set; }

        public override ObservationViewModel GetViewModel()
        {
            return new DensityObservationViewModel(this);
        }

        /// <summary>
        /// Interpolates Density linearly by the tick fraction dt and copies SigmaDensity from this
        /// sample.
        /// </summary>
        public DensityObservation Lerp(DensityObservation nextObs, TimeSpan time)
        {
            double dt = (time.Ticks - this.SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - this.SystemTime.Ticks);

            var d = nextObs.Density - Density;
            var id = Density.Add(d * dt);

            return new DensityObservation(time, id, SigmaDensity);
        }
    }
    #endregion

    #region Heading observation
    /// <summary>
    /// Observation that represents the true heading of a heading sensor
    /// </summary>
    [DataContract]
    [DisplayName("Heading"), ObservationPrimaryPropertyType(typeof(Angle))]
    public class HeadingObservation : Observation, ILerp<HeadingObservation>
    {
        public static readonly Angle SigmaHeadingDefault = Angle.Invalid;

        /// <summary>
        /// Treats the double as degrees and converts it with Angle.FromDegrees before the Angle
        /// constructor stores it.
        /// </summary>
        public HeadingObservation(TimeSpan systemTime, double heading)
            : this(systemTime, Angle.FromDegrees(heading))
        {
        }

        public HeadingObservation(TimeSpan systemTime, Angle heading)
            : base(systemTime)
        {
            Heading = heading;
            SigmaHeading = SigmaHeadingDefault;
        }

        public HeadingObservation(TimeSpan systemTime, Angle heading, Angle sigmaHeading)
            : this(systemTime, heading)
        {
            SigmaHeading = sigmaHeading;
        }

        public override string DisplayName => Strings.Heading;

        public Angle Heading { get; set; }

        [DisplayName("Sigma Heading")]
        public Angle SigmaHeading { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new HeadingObservationViewModel(this);
        }

        /// <summary>
        /// The change between the two headings comes from Angle.ShortestAngle rather than from
        /// subtraction, and Heading.Add steps by that change scaled by dt. No Normalize call is
        /// made here. SigmaHeading is copied from this sample.
        /// </summary>
        public HeadingObservation Lerp(HeadingObservation nextObs, TimeSpan time)
        {
            var dt = (time.Ticks - this.SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - this.SystemTime.Ticks);

            var dcse = Angle.ShortestAngle(Heading, nextObs.Heading);
            var cse = Heading.Add(dcse * dt);

            return new HeadingObservation(time, cse, SigmaHeading);
        }

        /// <summary>
        /// Returns a new observation with the correction applied and leaves this one unchanged. If
        /// the correction is empty, the same instance is returned, not a copy.
        /// </summary>
        public HeadingObservation ApplyCorrection(HeadingConfiguration value)
        {
            if ( value.HeadingCorrection.IsEmpty)
                return this;

            // The sigma of the sensor and the sigma of the correction are combined as the square
            // root of the sum of their squares. For example, 0.3° and 0.4° give 0.5°.
            var sigma =
                Angle.FromRadians(Math.Sqrt(Math.Pow(SigmaHeading.Radians, 2.0) +
                                                    Math.Pow(value.SigmaHeadingCorrection.Radians, 2.0)));

            // The corrected heading goes through NormalizePositive, so the sum of heading and
            // correction is brought back into the Angle type's positive range.
            return  new HeadingObservation(this.SystemTime, (this.Heading + value.HeadingCorrection).NormalizePositive(), sigma);
            
        }
    }
    #endregion

    #region PitchRoll observation
    /// <summary>
    /// Observation that represents pitch of roll with respect to the plane perpendicular to the force of gravity
    /// </summary>
    [DataContract]
    [DisplayName("Pitch/Roll")]
    public class PitchRollObservation : Observation, ILerp<PitchRollObservation>
    {
        /// <summary>
        /// Used for both SigmaPitch and SigmaRoll when a constructor is given no sigmas.
        /// </summary>
        public static readonly Angle SigmaDefault = Angle.Invalid;

        public PitchRollObservation(TimeSpan systemTime, Angle pitch, Angle roll)
            : base(systemTime)
        {
            Pitch = pitch;
            Roll = roll;
            SigmaPitch = SigmaDefault;
            SigmaRoll = SigmaDefault;
        }

        /// <summary>
        /// Both doubles are read as degrees and converted before the Angle constructor is called.
        /// </summary>
        public PitchRollObservation(TimeSpan systemTime, double pitch, double roll)
            : this(systemTime, Angle.FromDegrees(pitch), Angle.FromDegrees(roll))
        {
        }

        public PitchRollObservation(TimeSpan systemTime, Angle pitch, Angle roll, Angle sigmaPitch, Angle sigmaRoll)
            : this(systemTime, pitch, roll)
        {
            SigmaPitch = sigmaPitch;
            SigmaRoll = sigmaRoll;
        }

        public override string DisplayName => Strings.PitchRoll;

        public Angle Pitch { get; set; }

        public Angle Roll { get; set; }

        [DisplayName("Sigma Pitch")]
        public Angle SigmaPitch { get; set; }

        [DisplayName("Sigma Roll")]
        public Angle SigmaRoll { get; set; }

        /// <summary>
        /// Tilt is the angle between the vertical unit vector v0 and the same vector after the
        /// pitch and roll rotations. It is rebuilt from Pitch and Roll on each read.
        /// </summary>
        [DerivedProperty]
        public Angle Tilt
        {
            get
            {
                var v0 = MathNet.Numerics.LinearAlgebra.Vector<double>.Build.Dense(new[] { 0.0, 0.0, 1.0 });

                var R1 = Rotation.R1(Pitch.Inverse());
                var R2 = Rotation.R2(Roll.Inverse());
                // R1 is applied to v0 first and R2 second. Matrix products do not commute, so
                // swapping the order changes the result when both pitch and roll are nonzero.
                var v = R2 * R1 * v0;
                // For a v of unit length, this dot product is the cosine of the angle from
                // vertical, so Acos gives the tilt. A value outside [-1, 1] would make Acos return
                // NaN.
                var tilt = v0.DotProduct(v);
                return Angle.FromRadians(Math.Acos(tilt)).Normalize();
            }
        }

        /// <summary>
        /// Uses the same rotated vector as Tilt, but keeps only its x and y components to find the
        /// direction of the lean.
        /// </summary>
        [DerivedProperty]
        public Angle TitltAzimuth
        {
            get
            {
                var v0 = MathNet.Numerics.LinearAlgebra.Vector<double>.Build.Dense(new[] { 0.0, 0.0, 1.0 });

                var R1 = Rotation.R1(Pitch.Inverse());
                var R2 = Rotation.R2(Roll.Inverse());
                var v = R2 * R1 * v0;

                var x = v[0];
                var y = v[1];

                // Passing x first makes Atan2 measure the angle from +y toward +x. For example, (x
                // 0, y 1) gives 0°, (1, 0) gives 90°, (0, -1) gives 180°, and (-1, 0) gives -90°,
                // which NormalizePositive then remaps. With no tilt, both components are 0 and
                // Math.Atan2 returns 0.
                return Angle.FromRadians(Math.Atan2(x, y)).NormalizePositive();
            }
        }

        public override ObservationViewModel GetViewModel()
        {
            return new PitchRollObservationViewModel(this);
        }

        /// <summary>
        /// Returns a new PitchRollConfiguration on every call; it is not linked to this
        /// observation.
        /// </summary>
        public IObservationConfiguration CreateConfiguration()
        {
            return new PitchRollConfiguration();
        }

        /// <summary>
        /// Create a new observation that reflects a correction on top of an
        /// existing observation
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public PitchRollObservation ApplyCorrection(PitchRollConfiguration value)
        {

            // Returns this instance only when both corrections are empty. If just one is empty,
            // both sums below are still computed, with the empty correction added to its axis.
            if (value.PitchCorrection.IsEmpty && value.RollCorrection.IsEmpty)
                return this;

            // Each axis combines its own sensor sigma and correction sigma by root sum of squares,
            // independently of the other axis.
            var spitch =
                Angle.FromRadians(Math.Sqrt(Math.Pow(SigmaPitch.Radians, 2.0) +
                                                    Math.Pow(value.PitchCorrectionSigma.Radians, 2.0)));

            var sroll =
                Angle.FromRadians(Math.Sqrt(Math.Pow(SigmaRoll.Radians, 2.0) +
                                                    Math.Pow(value.RollCorrectionSigma.Radians, 2.0)));


            // Pitch and roll go through Normalize, while heading uses NormalizePositive; the Angle
            // type decides the two ranges.
            return new PitchRollObservation(this.SystemTime,
                                            (this.Pitch + value.PitchCorrection).Normalize(),
                                            (this.Roll + value.RollCorrection).Normalize(),
                                            spitch,
                                            sroll);

        }


        /// <summary>
        /// Pitch and roll are interpolated separately, each stepping by its ShortestAngle
        /// difference times the same dt. Both sigmas are copied from this sample.
        /// </summary>
        public PitchRollObservation Lerp(PitchRollObservation nextObs, TimeSpan time)
        {
            var dt = (time.Ticks - this.SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - this.SystemTime.Ticks);

            var dp = Angle.ShortestAngle(Pitch, nextObs.Pitch);
            var p = Pitch.Add(dp * dt);

            var dr = Angle.ShortestAngle(Roll, nextObs.Roll);
            var r = Roll.Add(dr * dt);

            return new PitchRollObservation(time, p, r, this.SigmaPitch, this.SigmaRoll);
        }
    }
    #endregion

    #region Heave observation
    /// <summary>
    /// Observation encapsulates the vertical height above a reference elevation (can be negative)
    /// provided by the heave sensor.
    /// </summary>
    [DisplayName("Heave"), ObservationPrimaryPropertyType(typeof(Length))]
    public class HeaveObservation : Observation, ILerp<HeaveObservation>
    {
        /// <summary>
        /// Chooses the factory for the sign convention given. Any value other than Up or Down
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static HeaveObservation FromHeaveCrs(HeaveCoordinateSystem heaveCrs, TimeSpan systemTime, Length heave)
        {
            switch (heaveCrs)
            {
                case HeaveCoordinateSystem.Up:
                    return FromUp(systemTime, heave);
                case HeaveCoordinateSystem.Down:
                    return FromDown(systemTime, heave);
                default:
                    throw new ArgumentOutOfRangeException("heaveCrs", heaveCrs, null);
            }

        }

        public static HeaveObservation FromUp(TimeSpan systemTime, Length heave)
        {
            return new HeaveObservation(systemTime, heave);
        }

        /// <summary>
        /// Passes the reading through Inverse() before storing it; FromUp stores its reading
        /// unchanged.
        /// </summary>
        public static HeaveObservation FromDown(TimeSpan systemTime, Length heave)
        {
            return new HeaveObservation(systemTime, heave.Inverse());
        }

        /// <summary>
        /// Sets Heave only, so SigmaHeave keeps whatever default value Length has.
        /// </summary>
        public HeaveObservation(TimeSpan systemTime, Length heave)
            : base(systemTime)
        {
            Heave = heave;
        }

        public HeaveObservation(TimeSpan systemTime, Length heave, Length sigmaHeave)
            : base(systemTime)
        {
            Heave = heave;
            SigmaHeave = sigmaHeave;
        }

        public override string DisplayName => Strings.Heave;

        public Length Heave { get; set; }

        public Length SigmaHeave { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new HeaveObservationViewModel(this);
        }

        /// <summary>
        /// Interpolates Heave linearly by dt and copies SigmaHeave from this sample.
        /// </summary>
        public HeaveObservation Lerp(HeaveObservation nextObs, TimeSpan time)
        {
            double dt = (time.Ticks - this.SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - this.SystemTime.Ticks);

            var h = nextObs.Heave - Heave;
            var h1 = Heave.Add(h * dt);

            return new HeaveObservation(time, h1, this.SigmaHeave);
        }
    }
    #endregion

    #region SurgeSway observation

    /// <summary>
    /// Observation that represents the orthogonal displacement of an vessel from the vessels reference point
    /// </summary>
    [DisplayName("SurgeSway")]
    public class SurgeSwayObservation : Observation, ILerp<SurgeSwayObservation>
    {
        /// <summary>
        /// This type has no sigma and no DisplayName override, so DisplayName returns the base text
        /// "Observation".
        /// </summary>
        public SurgeSwayObservation(TimeSpan systemTime, Length surge, Length sway)
            : base(systemTime)
        {
            Surge = surge;
            Sway = sway;
        }

        public Length Surge { get; set; }

        public Length Sway { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new SurgeSwayObservationViewModel(this);
        }

        /// <summary>
        /// Surge and sway are interpolated separately by plain difference, using the same fraction
        /// dt.
        /// </summary>
        public SurgeSwayObservation Lerp(SurgeSwayObservation nextObs, TimeSpan time)
        {
            var dt = (time.Ticks - this.SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - this.SystemTime.Ticks);

            var s = nextObs.Surge - Surge;
            var is0 = Surge.Add(s * dt);

            var s1 = nextObs.Sway - Sway;
            var is1 = Sway.Add(s1 * dt);

            return new SurgeSwayObservation(time, is0, is1);
        }
    }
    #endregion

    #region Yaw Observation
    [DataContract]
    [DisplayName("Yaw"), ObservationPrimaryPropertyType(typeof(Angle))]
    public class YawObservation : Observation, ILerp<YawObservation>
    {
        /// <summary>
        /// Reads the double as degrees and normalizes it. The Angle constructors store the yaw as
        /// given, without normalizing.
        /// </summary>
        public YawObservation(TimeSpan systemTime, double yaw)
            : base(systemTime)
        {
            this.Yaw = new Angle(yaw, AngleUnit.Degrees).Normalize();
            this.SigmaYaw = Angle.Invalid;
        }

        public YawObservation(TimeSpan systemTime, Angle yaw)
            : base(systemTime)
        {
            Yaw = yaw;
            SigmaYaw = Angle.Invalid;
        }

        public YawObservation(TimeSpan systemTime, Angle yaw, Angle sigmaYaw)
            : base(systemTime)
        {
            Yaw = yaw;
            SigmaYaw = sigmaYaw;
        }

        public override string DisplayName { get { return Strings.Yaw; } }

        /// <summary>
        /// Gets the device yaw value
        /// </summary>
        public Angle Yaw { get; }

        /// <summary>
        /// Gets the device yaw sigma value
        /// </summary>
        [DisplayName("Sigma Yaw")]
        public Angle SigmaYaw { get; }

        public override ObservationViewModel GetViewModel()
        {
            return new YawObservationViewModel(this);
        }

        /// <summary>
        /// Unlike the other types, this Lerp interpolates the sigma as well as the value, and both
        /// use Angle.ShortestAngle differences scaled by the same dt.
        /// </summary>
        public YawObservation Lerp(YawObservation nextObs, TimeSpan time)
        {
            var dt = (time.Ticks - this.SystemTime.Ticks) / (double)(nextObs.SystemTime.Ticks - this.SystemTime.Ticks);

            var dy = Angle.ShortestAngle(this.Yaw, nextObs.Yaw);
            var y = this.Yaw.Add(dy * dt);

            var dSy = Angle.ShortestAngle(this.SigmaYaw, nextObs.SigmaYaw);
            var Sy = this.SigmaYaw.Add(dSy * dt);

            return new YawObservation(time, y, Sy);
        }
    }
    #endregion
}
