/*
 * Holds one snapshot of a body's navigation state: time, geographic position with sigmas and
 * covariance, elevation, attitude with sigmas, and linear and angular velocities. Each value
 * starts as an Invalid sentinel, and a SystemTime of TimeSpan.MinValue means no time. Derived
 * values (projected position, grid heading, rotation, course and speed over ground, error ellipse)
 * are cached lazily, and the setters of their inputs replace or clear the cache. Set* methods copy
 * an observation's fields in, or reset those fields to Invalid when given null. Get* methods build
 * new observations stamped with this state's SystemTime.
 */
#nullable disable
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Rotations;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using Area = ElleVo.Common.Units.Area;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using System;
using System.Windows;

namespace ElleVo.NavViewCore.Observations
{
    public class BodyState : IBodyState
    {
        public BodyState()
        {
            // TimeSpan.MinValue is the "no time" sentinel that IsSystemTimeValid, UTC and Age test
            // for.
            SystemTime = TimeSpan.MinValue;
            Geographic2D = Geographic2D.Invalid;
            Elevation = Length.Invalid;
            // Must exist before the sigma properties are used, because SigmaLatitude,
            // SigmaLongitude and SigmaElevation read and write this object's Y, X and Z.
            Position3DSigma = new Engineering3D();
            CovarianceXY = Area.FromSquareMetres(0);
            CovarianceXZ = Area.FromSquareMetres(0);
            CovarianceYZ = Area.FromSquareMetres(0);
            // The CovarianceXY setter only rebuilds the ellipse when the value changes, so this
            // explicit call is what makes LazyErrorEllipse non-null before ErrorEllipse can be
            // read.
            UpdateErrorEllipse();
            // Assigning through the Heading setter also creates the grid-heading cache, and
            // assigning VelocityNorth and VelocityEast below creates the COG and SOG caches, so
            // these assignments are needed even though the values are Invalid.
            Heading = Angle.Invalid;
            SigmaHeading = Angle.Invalid;
            Pitch = Angle.Invalid;
            SigmaPitch = Angle.Invalid;
            Roll = Angle.Invalid;
            SigmaRoll = Angle.Invalid;
            SigmaCOG = Angle.Invalid;
            SigmaSOG = Speed.Invalid;
            VelocityNorth = Speed.Invalid;
            SigmaVelocityNorth = Speed.Invalid;
            VelocityEast = Speed.Invalid;
            SigmaVelocityEast = Speed.Invalid;
            VelocityUp = Speed.Invalid;
            SigmaVelocityUp = Speed.Invalid;
            PitchVelocity = AngularVelocity.Invalid;
            RollVelocity = AngularVelocity.Invalid;
            HeadingVelocity = AngularVelocity.Invalid;
            PitchVelocitySigma = AngularVelocity.Invalid;
            RollVelocitySigma = AngularVelocity.Invalid;
            HeadingVelocitySigma = AngularVelocity.Invalid;
        }
        /// <summary>
        /// Copies only the input values. Every cache is rebuilt from the copied inputs by the same
        /// setters the default constructor uses, and the rotation starts empty.
        /// </summary>
        public BodyState(BodyState other)
        {
            SystemTime = other.SystemTime;
            Geographic2D = other.Geographic2D;
            Elevation = other.Elevation;
            // A new Engineering3D so that sigma setters on this state do not change the sigmas of
            // the state it was copied from.
            Position3DSigma = new Engineering3D(other.Position3DSigma);
            CovarianceXY = other.CovarianceXY;
            CovarianceXZ = other.CovarianceXZ;
            CovarianceYZ = other.CovarianceYZ;
            // Needed for the same reason as in the default constructor: an equal CovarianceXY does
            // not trigger a rebuild.
            UpdateErrorEllipse();
            Heading = other.Heading;
            SigmaHeading = other.SigmaHeading;
            Pitch = other.Pitch;
            SigmaPitch = other.SigmaPitch;
            Roll = other.Roll;
            SigmaRoll = other.SigmaRoll;
            SigmaCOG = other.SigmaCOG;
            SigmaSOG = other.SigmaSOG;
            VelocityNorth = other.VelocityNorth;
            SigmaVelocityNorth = other.SigmaVelocityNorth;
            VelocityEast = other.VelocityEast;
            SigmaVelocityEast = other.SigmaVelocityEast;
            VelocityUp = other.VelocityUp;
            SigmaVelocityUp = other.SigmaVelocityUp;
            CovarianceVelocityEN = other.CovarianceVelocityEN;
            PitchVelocity = other.PitchVelocity;
            RollVelocity = other.RollVelocity;
            HeadingVelocity = other.HeadingVelocity;
            PitchVelocitySigma = other.PitchVelocitySigma;
            RollVelocitySigma = other.RollVelocitySigma;
            HeadingVelocitySigma = other.HeadingVelocitySigma;
        }

        public TimeSpan SystemTime { get; set; }
        public bool IsSystemTimeValid => SystemTime != TimeSpan.MinValue;
        /// <summary>
        /// Returns DateTime.MinValue when no time is set; otherwise TimeController converts the
        /// system time to UTC.
        /// </summary>
        public DateTime UTC => SystemTime != TimeSpan.MinValue ? TimeController.UtcFromSystem(this.SystemTime) : DateTime.MinValue;
        /// <summary>
        /// Time elapsed since SystemTime on the TimeController clock, or TimeSpan.MinValue when no
        /// time is set.
        /// </summary>
        public TimeSpan Age => SystemTime != TimeSpan.MinValue ? TimeController.SystemNow - SystemTime : TimeSpan.MinValue;
        Geographic2D geographic2d;
        public Geographic2D Geographic2D
        {
            get => this.geographic2d;
            set
            {
                this.geographic2d = value;
                // Each assignment replaces the cache, so the projection runs at most once per
                // assigned position and only when Projected2D is read.
                this.LazyProjected2D = new Lazy<Projected2D>(() => Geographic2D.ToProjected2D());
            }
        }
        private Lazy<Projected2D> LazyProjected2D { get; set; }
        public Projected2D Projected2D => this.LazyProjected2D.Value;
        public Length Elevation { get; set; }
        /// <summary>
        /// Latitude sigma is the Y (north) component of Position3DSigma. Its setter rebuilds the
        /// error ellipse only when the value actually changes.
        /// </summary>
        public Length SigmaLatitude 
        { 
            get => this.Position3DSigma.Y;
            set
            {
                if ( this.SigmaLatitude != value)
                {
                    this.Position3DSigma.Y = value;
                    UpdateErrorEllipse();
                }
            }
        }
        /// <summary>
        /// Longitude sigma is the X (east) component of Position3DSigma.
        /// </summary>
        public Length SigmaLongitude
        { 
            get => this.Position3DSigma.X;
            set
            {
                if (this.SigmaLongitude != value)
                {
                    this.Position3DSigma.X = value;
                    UpdateErrorEllipse();
                }
            }
        }
        /// <summary>
        /// The Z component does not feed the horizontal error ellipse, so no rebuild is done here.
        /// </summary>
        public Length SigmaElevation
        { 
            get => this.Position3DSigma.Z;
            set
            {
                this.Position3DSigma.Z = value;
            }
        }
        Area covarianceXY;
        public Area CovarianceXY
        {
            get => this.covarianceXY;
            set
            {
                if (this.covarianceXY != value)
                {
                    this.covarianceXY = value;
                    UpdateErrorEllipse();
                }
            }
        }
        public Area CovarianceXZ { get; set; }
        public Area CovarianceYZ { get; set; }

        /// <summary>
        /// The ellipse lambda reads these sigmas when ErrorEllipse is first read. Edits made
        /// directly on this object after that are not seen until a sigma or CovarianceXY setter
        /// rebuilds the cache.
        /// </summary>
        public Engineering3D Position3DSigma { get; set; }

        Angle heading;
        public Angle Heading
        {
            get => this.heading;
            set
            {
                this.heading = value;
                // The true heading is converted to a grid heading by the working geodesy at the
                // position that Geographic2D holds when GridHeading is first read. Only a Heading
                // assignment resets this cache.
                this.lazyGridHeading = new Lazy<Angle>(() => Geodesy.Instance.Working.TrueToGridHeading(Heading, Geographic2D));
                // Clearing the rotation makes Rotation3D rebuild from the new heading on its next
                // read.
                this.rotation3d = null;
            }
        }
        public Angle SigmaHeading { get; set; }
        private Lazy<Angle> lazyGridHeading;
        public Angle GridHeading => lazyGridHeading.Value;
        Angle pitch;
        public Angle Pitch
        {
            get => this.pitch;
            set
            {
                // Assigning an equal value returns early and keeps the cached rotation.
                if (this.pitch == value)
                    return;

                this.pitch = value;
                this.rotation3d = null;
            }
        }
        public Angle SigmaPitch { get; set; }
        Angle roll;
        public Angle Roll
        {
            get => this.roll;
            set
            {
                if (this.roll == value)
                    return;

                this.roll = value;
                this.rotation3d = null;
            }
        }
        public Angle SigmaRoll { get; set; }
        Rotation3D rotation3d;

        /// <summary>
        /// Built on first read from heading, pitch and roll, then kept until one of those three
        /// setters clears it.
        /// </summary>
        public Rotation3D Rotation3D => this.rotation3d ?? (this.rotation3d = new Rotation3D(Heading, Pitch, Roll));

        private Lazy<Angle> lazyCOG;
        public Angle COG => this.lazyCOG.Value;
        public Angle SigmaCOG { get; set; }
        private Lazy<Speed> lazySOG;
        public Speed SOG => this.lazySOG.Value;
        public Speed SigmaSOG { get; set; }

        /// <summary>
        /// Every assignment rebuilds both the COG and SOG caches, so either velocity component can
        /// change last.
        /// </summary>
        public Speed VelocityNorth
        {
            get => this.velocityNorth;
            set
            {
                this.velocityNorth = value;
                InitializeLazyCourseAndSpeed();
            }
        }

        public Speed SigmaVelocityNorth { get; set; }
        Speed velocityNorth;
        public Speed VelocityEast
        {
            get => this.velocityEast;
            set
            {
                this.velocityEast = value;
                InitializeLazyCourseAndSpeed();
            }
        }

        public Speed SigmaVelocityEast { get; set; }
        Speed velocityEast;
        public Speed CovarianceVelocityEN { get; set; }
        public Speed VelocityUp { get; set; }
        public Speed SigmaVelocityUp { get; set; }

        /// <summary>
        /// Private setters: only the constructors and SetAngularVelocityObservation change the
        /// angular rates.
        /// </summary>
        public AngularVelocity PitchVelocity { get; private set; }
        public AngularVelocity RollVelocity { get; private set; }
        public AngularVelocity HeadingVelocity { get; private set; }
        public AngularVelocity PitchVelocitySigma { get; private set; }
        public AngularVelocity RollVelocitySigma { get; private set; }
        public AngularVelocity HeadingVelocitySigma { get; private set; }
        private Lazy<ErrorEllipse> LazyErrorEllipse { get; set; }

        private void UpdateErrorEllipse()
        {
            // The ellipse comes from the east sigma, the north sigma and their covariance, and it
            // is computed on the first ErrorEllipse read.
            this.LazyErrorEllipse = new Lazy<ErrorEllipse>(() => ErrorEllipse.Calculate(this.SigmaLongitude, this.SigmaLatitude, this.CovarianceXY));
        }

        private void InitializeLazyCourseAndSpeed()
        {
            // Course is Invalid unless both the east and north velocities are valid.
            this.lazyCOG = new Lazy<Angle>(() =>
            {
                if (this.VelocityEast.IsValid)
                {
                    if (this.VelocityNorth.IsValid)
                    {
                        // Cast the to WPF.Vector to use it's ability to retrieve an angle between two vectors (NED)
                        double cogDegrees = -Vector.AngleBetween(new Vector(0, 1), new Vector(this.VelocityEast.MetresPerSecond, this.VelocityNorth.MetresPerSecond));
                        // AngleBetween is counter-clockwise positive from north (0,1), so it is
                        // negated to get a clockwise bearing. For example, east 1, north 0 gives
                        // AngleBetween -90, which becomes 90. West gives 90, which becomes -90 and
                        // is then normalized into the positive range.
                        return Angle.FromDegrees(cogDegrees).NormalizePositive();
                    }
                }
                return Angle.Invalid;
            });
            this.lazySOG = new Lazy<Speed>(() =>
            {
                if (this.VelocityEast.IsValid)
                {
                    if (this.VelocityNorth.IsValid)
                    {
                        // Speed is the horizontal magnitude. For example, east 3 m/s and north 4
                        // m/s give a squared sum of 25, so SOG is 5 m/s. It is Invalid if either
                        // component is invalid.
                        return Speed.FromMetersPerSecond(Math.Sqrt((this.VelocityEast * this.VelocityEast + this.VelocityNorth * this.VelocityNorth).MetresPerSecond));
                    }
                }
                return Speed.Invalid;
            });
        }
        public ErrorEllipse ErrorEllipse => LazyErrorEllipse.Value;

        /// <summary>
        /// SystemTime comes from the observation. With null, SystemTime is left unchanged and the
        /// position, its sigmas and its covariance become Invalid. Geographic2D is assigned first,
        /// which resets the projected-position cache.
        /// </summary>
        public void SetGeographic2DObservation(Geographic2DObservation obs)
        {
            if (obs != null)
            {
                this.SystemTime = obs.SystemTime;
                this.Geographic2D =  new Geographic2D(obs.Geographic2D);
                this.SigmaLatitude = new Length(obs.SigmaLatitude);
                this.SigmaLongitude = new Length(obs.SigmaLongitude);
                this.CovarianceXY = new Area(obs.CovarianceLatLon);
            }
            else
            {
                this.Geographic2D = Geographic2D.Invalid;
                this.SigmaLatitude = Length.Invalid;
                this.SigmaLongitude = Length.Invalid;
                this.CovarianceXY = Area.Invalid;
            }
        }
        /// <summary>
        /// Same as the one-argument overload, except that the state is stamped with
        /// actualSystemTime instead of the observation's own time.
        /// </summary>
        public void SetGeographic2DObservation(Geographic2DObservation obs, TimeSpan actualSystemTime)
        {
            if (obs != null)
            {
                this.SystemTime = actualSystemTime;
                this.Geographic2D =  new Geographic2D(obs.Geographic2D);
                this.SigmaLatitude = new Length(obs.SigmaLatitude);
                this.SigmaLongitude = new Length(obs.SigmaLongitude);
                this.CovarianceXY = new Area(obs.CovarianceLatLon);
            }
            else
            {
                this.Geographic2D = Geographic2D.Invalid;
                this.SigmaLatitude = Length.Invalid;
                this.SigmaLongitude = Length.Invalid;
                this.CovarianceXY = Area.Invalid;
            }
        }

        public Geographic2DObservation GetGeographic2DObservation()
        {
            return new Geographic2DObservation(SystemTime, Geographic2D, SigmaLatitude, SigmaLongitude, CovarianceXY);
        }

        /// <summary>
        /// Does not touch SystemTime. The elevation later returned by GetElevationObservation
        /// carries whatever time the state already holds.
        /// </summary>
        public void SetElevationObservation(ElevationObservation obs)
        {
            this.Elevation = obs?.Elevation ?? Length.Invalid;
            this.SigmaElevation = obs?.SigmaElevation ?? Length.Invalid;
        }

        public ElevationObservation GetElevationObservation()
        {
            return new ElevationObservation(this.SystemTime, this.Elevation, this.SigmaElevation);
        }

        /// <summary>
        /// Goes through the Heading setter, so the grid heading and the rotation are recomputed on
        /// their next read.
        /// </summary>
        public void SetHeadingObservation(HeadingObservation obs)
        {
            this.Heading = obs?.Heading ?? Angle.Invalid;
            this.SigmaHeading = obs?.SigmaHeading ?? Angle.Invalid;
        }

        public HeadingObservation GetHeadingObservation()
        {
            return new HeadingObservation(this.SystemTime, this.Heading, this.SigmaHeading);
        }

        public void SetPitchRollObservation(PitchRollObservation obs)
        {
            this.Pitch = obs?.Pitch ?? Angle.Invalid;
            this.SigmaPitch = obs?.SigmaPitch ?? Angle.Invalid;
            this.Roll = obs?.Roll ?? Angle.Invalid;
            this.SigmaRoll = obs?.SigmaRoll ?? Angle.Invalid;
        }

        public PitchRollObservation GetPitchRollObservation()
        {
            return new PitchRollObservation(this.SystemTime, this.Pitch, this.Roll, this.SigmaPitch, this.SigmaRoll);
        }

        /// <summary>
        /// X maps to east and Y to north. Each velocity assignment rebuilds the COG and SOG caches.
        /// </summary>
        public void SetVelocityHorizontalObservation(VelocityHorizontalObservation obs)
        {
            this.VelocityEast = obs?.VelocityX ?? Speed.Invalid;
            this.VelocityNorth = obs?.VelocityY ?? Speed.Invalid;
            this.SigmaVelocityEast = obs?.SigmaVelocityX ?? Speed.Invalid;
            this.SigmaVelocityNorth = obs?.SigmaVelocityY ?? Speed.Invalid;
        }

        public VelocityHorizontalObservation GetVelocityHorizontalObservation()
        {
            return new VelocityHorizontalObservation(this.SystemTime, ReferenceFrame.World, this.VelocityEast, this.VelocityNorth, this.SigmaVelocityEast, this.SigmaVelocityNorth);
        }

        /// <summary>
        /// Unlike SetVelocityHorizontalObservation, this also sets the vertical velocity and its
        /// sigma.
        /// </summary>
        public void SetLinearVelocityObservation(LinearVelocityObservation obs)
        {
            this.VelocityEast = obs?.XVelocity ?? Speed.Invalid;
            this.VelocityNorth = obs?.YVelocity ?? Speed.Invalid;
            this.VelocityUp = obs?.ZVelocity ?? Speed.Invalid;
            this.SigmaVelocityEast = obs?.XVelocitySigma ?? Speed.Invalid;
            this.SigmaVelocityNorth = obs?.YVelocitySigma ?? Speed.Invalid;
            this.SigmaVelocityUp = obs?.ZVelocitySigma ?? Speed.Invalid;
        }

        public LinearVelocityObservation GetLinearVelocityObservation()
        {

            return new LinearVelocityObservation(this.SystemTime, ReferenceFrame.World, this.VelocityEast, this.VelocityNorth, this.VelocityUp, this.SigmaVelocityEast, this.SigmaVelocityNorth, this.SigmaVelocityUp);
        }

        public void SetVelocityVerticalObservation(VelocityVerticalObservation obs)
        {
            this.VelocityUp = obs?.VelocityZ ?? Speed.Invalid;
            this.SigmaVelocityUp = obs?.SigmaVelocityZ ?? Speed.Invalid;
        }

        public VelocityVerticalObservation GetVelocityVerticalObservation()
        {
            return new VelocityVerticalObservation(this.SystemTime, this.VelocityUp, this.SigmaVelocityUp);
        }

        public void SetAngularVelocityObservation(AngularVelocityObservation obs)
        {
            this.PitchVelocity = obs?.PitchVelocity ?? AngularVelocity.Invalid;
            this.RollVelocity = obs?.RollVelocity ?? AngularVelocity.Invalid;
            this.HeadingVelocity = obs?.HeadingVelocity ?? AngularVelocity.Invalid;
            this.PitchVelocitySigma = obs?.PitchVelocitySigma ?? AngularVelocity.Invalid;
            this.RollVelocitySigma = obs?.RollVelocitySigma ?? AngularVelocity.Invalid;
            this.HeadingVelocitySigma = obs?.HeadingVelocitySigma ?? AngularVelocity.Invalid;
        }

        public AngularVelocityObservation GetAngularVelocityObservation()
        {
            return new AngularVelocityObservation(SystemTime, ReferenceFrame.World, PitchVelocity, RollVelocity, HeadingVelocity, PitchVelocitySigma, RollVelocitySigma, HeadingVelocitySigma);
        }

        /// <summary>
        /// Returns null unless all three velocity components are valid.
        /// </summary>
        public LinearVelocity3D GetLinearVelocity3D()
        {
            if (VelocityEast.IsInvalid || VelocityNorth.IsInvalid || VelocityUp.IsInvalid)
                return null;

            return new LinearVelocity3D(VelocityEast, VelocityNorth, VelocityUp);
        }
        
        /// <summary>
        /// Returns null unless all three rates are valid. The heading rate is passed as
        /// HeadingVelocity.Inverse(), while the pitch and roll rates pass as stored.
        /// </summary>
        public AngularVelocity3D GetAngularVelocity3D()
        {
            if (PitchVelocity.IsInvalid || RollVelocity.IsInvalid || HeadingVelocity.IsInvalid)
                return null;

            return new AngularVelocity3D(PitchVelocity, RollVelocity, HeadingVelocity.Inverse());
        }

    }
}
