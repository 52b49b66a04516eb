/*
 * Inertial sensor samples (linear acceleration, angular velocity and angular acceleration) are
 * held as timestamped three-axis observations, each with per-axis sigma values and a reference
 * frame. FromRHS dispatches on the sensor's body coordinate system to one of four factories. Each
 * factory reorders and negates the raw axes into one fixed stored layout and tags the result as
 * Body frame, while constructors that take no frame tag it as World. Values are set only in
 * constructors, so Lerp returns a new observation whose values and sigmas are each blended in a
 * straight line between this sample and a later one. GetViewModel hands each observation to its
 * matching view model for display.
 */
using System;
using System.ComponentModel;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// A linear acceleration sample whose X, Y and Z slots the factories fill as right, forward and
    /// up, provided the inputs follow the axis order each factory is named for. Setters are
    /// private, so a different sample always means a new instance.
    /// </summary>
    [DisplayName("Linear Acceleration")]
    public class LinearAccelerationObservation : Observation, IHaveReferenceFrame, ILerp<LinearAccelerationObservation>
    {
        /// <summary>
        /// The three inputs are passed in the sensor's own x, y, z order, and the chosen factory
        /// does the remapping. Any value outside the four handled cases, such as an integer cast to
        /// the enum, throws ArgumentOutOfRangeException.
        /// </summary>
        public static LinearAccelerationObservation FromRHS(BodyCoordinateSystem bodyCrs, TimeSpan systemTime, LinearAcceleration xLinearAcceleration, LinearAcceleration yLinearAcceleration, LinearAcceleration zLinearAcceleration)
        {
            switch (bodyCrs)
            {
                case BodyCoordinateSystem.RFU: return FromRightForwardUp(systemTime, xLinearAcceleration, yLinearAcceleration, zLinearAcceleration);
                case BodyCoordinateSystem.FLU: return FromForwardLeftUp(systemTime, xLinearAcceleration, yLinearAcceleration, zLinearAcceleration);
                case BodyCoordinateSystem.FRD: return FromForwardRightDown(systemTime, xLinearAcceleration, yLinearAcceleration, zLinearAcceleration);
                case BodyCoordinateSystem.LFD: return FromLeftForwardDown(systemTime, xLinearAcceleration, yLinearAcceleration, zLinearAcceleration);
                default:
                    throw new ArgumentOutOfRangeException(nameof(bodyCrs), bodyCrs, null);
            }
        }

        /// <summary>
        /// RFU input already matches the stored layout, so the axes pass through unchanged and only
        /// the frame is set, to Body.
        /// </summary>
        public static LinearAccelerationObservation FromRightForwardUp(TimeSpan systemTime, LinearAcceleration xLinearAcceleration, LinearAcceleration yLinearAcceleration, LinearAcceleration zLinearAcceleration)
        {
            return new LinearAccelerationObservation(systemTime, ReferenceFrame.Body, xLinearAcceleration, yLinearAcceleration, zLinearAcceleration);
        }

        /// <summary>
        /// Stored X is the negated input y and stored Y is input x. A forward-left-up sample of (1,
        /// 2, 3) m/s² is stored as (-2, 1, 3): left becomes right by negation, and forward moves to
        /// the second slot.
        /// </summary>
        public static LinearAccelerationObservation FromForwardLeftUp(TimeSpan systemTime, LinearAcceleration xLinearAcceleration, LinearAcceleration yLinearAcceleration, LinearAcceleration zLinearAcceleration)
        {
            return new LinearAccelerationObservation(systemTime, ReferenceFrame.Body, yLinearAcceleration.Inverse(), xLinearAcceleration, zLinearAcceleration);
        }

        /// <summary>
        /// Input x and y swap places and z is negated, so forward-right-down (1, 2, 3) is stored as
        /// (2, 1, -3), which turns down into up.
        /// </summary>
        public static LinearAccelerationObservation FromForwardRightDown(TimeSpan systemTime, LinearAcceleration xLinearAcceleration, LinearAcceleration yLinearAcceleration, LinearAcceleration zLinearAcceleration)
        {
            return new LinearAccelerationObservation(systemTime, ReferenceFrame.Body, yLinearAcceleration, xLinearAcceleration, zLinearAcceleration.Inverse());
        }

        /// <summary>
        /// The first and third axes are negated with no swap, so left-forward-down (1, 2, 3)
        /// becomes (-1, 2, -3).
        /// </summary>
        public static LinearAccelerationObservation FromLeftForwardDown(TimeSpan systemTime, LinearAcceleration xLinearAcceleration, LinearAcceleration yLinearAcceleration, LinearAcceleration zLinearAcceleration)
        {
            return new LinearAccelerationObservation(systemTime, ReferenceFrame.Body, xLinearAcceleration.Inverse(), yLinearAcceleration, zLinearAcceleration.Inverse());
        }

        /// <summary>
        /// Unlike the factories, this tags the sample as World frame, and it gives every axis
        /// DefaultSigma.
        /// </summary>
        public LinearAccelerationObservation(TimeSpan systemTime, LinearAcceleration xAcceleration, LinearAcceleration yAcceleration, LinearAcceleration zAcceleration)
            : base(systemTime)
        {
            ReferenceFrame = ReferenceFrame.World;

            XAcceleration = xAcceleration;
            YAcceleration = yAcceleration;
            ZAcceleration = zAcceleration;
            XAccelerationSigma = DefaultSigma;
            YAccelerationSigma = DefaultSigma;
            ZAccelerationSigma = DefaultSigma;

        }

        /// <summary>
        /// The caller chooses the frame, and all three sigmas take DefaultSigma. Every factory
        /// builds through this overload with ReferenceFrame.Body.
        /// </summary>
        public LinearAccelerationObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, LinearAcceleration xAcceleration, LinearAcceleration yAcceleration, LinearAcceleration zAcceleration)
            : base(systemTime)
        {
            ReferenceFrame = referenceFrame;

            XAcceleration = xAcceleration;
            YAcceleration = yAcceleration;
            ZAcceleration = zAcceleration;
            XAccelerationSigma = DefaultSigma;
            YAccelerationSigma = DefaultSigma;
            ZAccelerationSigma = DefaultSigma;

        }

        /// <summary>
        /// This is the only constructor that takes explicit sigmas. Lerp uses it so that
        /// interpolated sigmas are kept rather than reset to DefaultSigma.
        /// </summary>
        public LinearAccelerationObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, LinearAcceleration xAcceleration, LinearAcceleration yAcceleration, LinearAcceleration zAcceleration,
            LinearAcceleration xAccelerationSigma, LinearAcceleration yAccelerationSigma, LinearAcceleration zAccelerationSigma)
            : base(systemTime)
        {
            ReferenceFrame = referenceFrame;

            XAcceleration = xAcceleration;
            YAcceleration = yAcceleration;
            ZAcceleration = zAcceleration;
            XAccelerationSigma = xAccelerationSigma;
            YAccelerationSigma = yAccelerationSigma;
            ZAccelerationSigma = zAccelerationSigma;
        }

        /// <summary>
        /// Localized name for display, separate from the fixed name in the class attribute.
        /// </summary>
        public override string DisplayName => Strings.LinearAcceleration;

        public ReferenceFrame ReferenceFrame { get; private set; }
        public LinearAcceleration XAcceleration { get; private set; }
        public LinearAcceleration YAcceleration { get; private set; }
        public LinearAcceleration ZAcceleration { get; private set; }
        /// <summary>
        /// Per-axis sigma in the same axis order as the accelerations. Lerp blends the sigmas along
        /// with the values.
        /// </summary>
        public LinearAcceleration XAccelerationSigma { get; private set; }
        public LinearAcceleration YAccelerationSigma { get; private set; }
        public LinearAcceleration ZAccelerationSigma { get; private set; }

        /// <summary>
        /// Hidden from property-grid browsing. It builds a new vector from the three stored axes on
        /// every read.
        /// </summary>
        [Browsable(false)]
        public LinearAcceleration3D LinearAcceleration3D => new LinearAcceleration3D(XAcceleration, YAcceleration, ZAcceleration);

        /// <summary>
        /// Each call creates a fresh view model wrapping this instance.
        /// </summary>
        public override ObservationViewModel GetViewModel() => new LinearAccelerationObservationViewModel(this);

        /// <summary>
        /// Interpolates between this sample and nextObs at systemTime. The result carries this
        /// instance's ReferenceFrame, and the frame of nextObs is never read.
        /// </summary>
        public LinearAccelerationObservation Lerp(LinearAccelerationObservation nextObs, TimeSpan systemTime)
        {
            // Gives the position of systemTime within the gap between the two samples, in ticks.
            // The cast makes this a floating-point division: with this sample at 0 ticks, nextObs
            // at 100 and systemTime at 25, fraction is 0.25. Times outside the pair give values
            // below 0 or above 1, which extrapolate. Equal timestamps divide by zero and produce
            // an infinite or NaN fraction rather than an exception.
            var fraction = (double)(systemTime.Ticks - SystemTime.Ticks) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);

            // Differences are taken as plain doubles in metres per second squared so they can be
            // scaled by fraction.
            var xdiff = nextObs.XAcceleration.MetresPerSecond2 - XAcceleration.MetresPerSecond2;
            var xSigma = nextObs.XAccelerationSigma.MetresPerSecond2 - XAccelerationSigma.MetresPerSecond2;
            var ydiff = nextObs.YAcceleration.MetresPerSecond2 - YAcceleration.MetresPerSecond2;
            var ySigma = nextObs.YAccelerationSigma.MetresPerSecond2 - YAccelerationSigma.MetresPerSecond2;
            var zdiff = nextObs.ZAcceleration.MetresPerSecond2 - ZAcceleration.MetresPerSecond2;
            var zSigma = nextObs.ZAccelerationSigma.MetresPerSecond2 - ZAccelerationSigma.MetresPerSecond2;

            // Each result is start plus difference times fraction. For example, X going from 2 to
            // 6 m/s² at fraction 0.25 gives 2 + 4 × 0.25 = 3 m/s². Sigmas are blended the same
            // way.
            var xInterp = XAcceleration + LinearAcceleration.FromMetresPerSecond2(xdiff * fraction);
            var xSigmaInterp = XAccelerationSigma + LinearAcceleration.FromMetresPerSecond2(xSigma * fraction);
            var yInterp = YAcceleration + LinearAcceleration.FromMetresPerSecond2(ydiff * fraction);
            var ySigmaInterp = YAccelerationSigma + LinearAcceleration.FromMetresPerSecond2(ySigma * fraction);
            var zInterp = ZAcceleration + LinearAcceleration.FromMetresPerSecond2(zdiff * fraction);
            var zSigmaInterp = ZAccelerationSigma + LinearAcceleration.FromMetresPerSecond2(zSigma * fraction);

            return new LinearAccelerationObservation(systemTime, ReferenceFrame,
                xInterp, yInterp, zInterp, xSigmaInterp, ySigmaInterp, zSigmaInterp);
        }

        /// <summary>
        /// Sigma given to every axis by the constructors that take none, set to
        /// LinearAcceleration.Invalid. It is read at construction, so each such sample carries
        /// whatever value this field holds at that moment.
        /// </summary>
        public static LinearAcceleration DefaultSigma = LinearAcceleration.Invalid;

    }

    /// <summary>
    /// An angular velocity sample with pitch, roll and heading slots. The factories fill pitch from
    /// the right-axis rate, roll from the forward-axis rate, and heading from the up-axis rate with
    /// its sign reversed. AngularVelocity3DRHS reverses that sign back.
    /// </summary>
    [DisplayName("Angular Velocity")]
    public class AngularVelocityObservation : Observation, IHaveReferenceFrame, ILerp<AngularVelocityObservation>
    {
        /// <summary>
        /// Same dispatch as the linear type. The factories differ from the linear ones only in
        /// which axes they negate.
        /// </summary>
        public static AngularVelocityObservation FromRHS(BodyCoordinateSystem bodyCrs, TimeSpan systemTime, AngularVelocity xAngularVelocity, AngularVelocity yAngularVelocity, AngularVelocity zAngularVelocity)
        {
            switch (bodyCrs)
            {
                case BodyCoordinateSystem.RFU: return FromRightForwardUp(systemTime, xAngularVelocity, yAngularVelocity, zAngularVelocity);
                case BodyCoordinateSystem.FLU: return FromForwardLeftUp(systemTime, xAngularVelocity, yAngularVelocity, zAngularVelocity);
                case BodyCoordinateSystem.FRD: return FromForwardRightDown(systemTime, xAngularVelocity, yAngularVelocity, zAngularVelocity);
                case BodyCoordinateSystem.LFD: return FromLeftForwardDown(systemTime, xAngularVelocity, yAngularVelocity, zAngularVelocity);
                default:
                    throw new ArgumentOutOfRangeException(nameof(bodyCrs), bodyCrs, null);
            }
        }
        /// <summary>
        /// Unlike the linear RFU factory, z is negated here so heading keeps the sign used by the
        /// other three factories. An up-axis rate of 0.5 rad/s is stored as a heading of -0.5
        /// rad/s.
        /// </summary>
        public static AngularVelocityObservation FromRightForwardUp(TimeSpan systemTime, AngularVelocity xAngularVelocity, AngularVelocity yAngularVelocity, AngularVelocity zAngularVelocity)
        {
            return new AngularVelocityObservation(systemTime, ReferenceFrame.Body, xAngularVelocity, yAngularVelocity, zAngularVelocity.Inverse());
        }

        /// <summary>
        /// Left is negated into pitch, forward moves to roll, and up is negated into heading, so
        /// forward-left-up (1, 2, 3) rad/s becomes (-2, 1, -3).
        /// </summary>
        public static AngularVelocityObservation FromForwardLeftUp(TimeSpan systemTime, AngularVelocity xAngularVelocity, AngularVelocity yAngularVelocity, AngularVelocity zAngularVelocity)
        {
            return new AngularVelocityObservation(systemTime, ReferenceFrame.Body, yAngularVelocity.Inverse(), xAngularVelocity, zAngularVelocity.Inverse());
        }

        /// <summary>
        /// Only a swap is needed, because the down axis already has the stored heading sign.
        /// Forward-right-down (1, 2, 3) becomes (2, 1, 3).
        /// </summary>
        public static AngularVelocityObservation FromForwardRightDown(TimeSpan systemTime, AngularVelocity xAngularVelocity, AngularVelocity yAngularVelocity, AngularVelocity zAngularVelocity)
        {
            return new AngularVelocityObservation(systemTime, ReferenceFrame.Body, yAngularVelocity, xAngularVelocity, zAngularVelocity);
        }

        /// <summary>
        /// Only left is negated, into pitch, so left-forward-down (1, 2, 3) becomes (-1, 2, 3).
        /// </summary>
        public static AngularVelocityObservation FromLeftForwardDown(TimeSpan systemTime, AngularVelocity xAngularVelocity, AngularVelocity yAngularVelocity, AngularVelocity zAngularVelocity)
        {
            return new AngularVelocityObservation(systemTime, ReferenceFrame.Body, xAngularVelocity.Inverse(), yAngularVelocity, zAngularVelocity);
        }

        /// <summary>
        /// Takes pitch, roll and heading as given and tags World frame, with none of the axis
        /// remapping the factories apply.
        /// </summary>
        public AngularVelocityObservation(TimeSpan systemTime, AngularVelocity pitchVelocity, AngularVelocity rollVelocity, AngularVelocity headingVelocity)
            : base(systemTime)
        {
            ReferenceFrame = ReferenceFrame.World;

            PitchVelocity = pitchVelocity;
            RollVelocity = rollVelocity;
            HeadingVelocity = headingVelocity;
            PitchVelocitySigma = DefaultSigma;
            RollVelocitySigma = DefaultSigma;
            HeadingVelocitySigma = DefaultSigma;
        }

        /// <summary>
        /// Caller-chosen frame with default sigmas. Every factory builds through this overload with
        /// ReferenceFrame.Body.
        /// </summary>
        public AngularVelocityObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, AngularVelocity pitchVelocity, AngularVelocity rollVelocity, AngularVelocity headingVelocity)
            : base(systemTime)
        {
            ReferenceFrame = referenceFrame;

            PitchVelocity = pitchVelocity;
            RollVelocity = rollVelocity;
            HeadingVelocity = headingVelocity;
            PitchVelocitySigma = DefaultSigma;
            RollVelocitySigma = DefaultSigma;
            HeadingVelocitySigma = DefaultSigma;
        }

        /// <summary>
        /// Explicit-sigma overload, which Lerp uses to carry blended sigmas into the result.
        /// </summary>
        public AngularVelocityObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, AngularVelocity pitchVelocity, AngularVelocity rollVelocity, AngularVelocity headingVelocity,
            AngularVelocity pitchVelocitySigma, AngularVelocity rollVelocitySigma, AngularVelocity headingVelocitySigma)
            : base(systemTime)
        {
            ReferenceFrame = referenceFrame;

            PitchVelocity = pitchVelocity;
            RollVelocity = rollVelocity;
            HeadingVelocity = headingVelocity;
            PitchVelocitySigma = pitchVelocitySigma;
            RollVelocitySigma = rollVelocitySigma;
            HeadingVelocitySigma = headingVelocitySigma;
        }

        /// <summary>
        /// Localized name for display.
        /// </summary>
        public override string DisplayName => Strings.AngularVelocity;

        public ReferenceFrame ReferenceFrame { get; private set; }
        public AngularVelocity PitchVelocity { get; private set; }
        public AngularVelocity RollVelocity { get; private set; }
        public AngularVelocity HeadingVelocity { get; private set; }
        public AngularVelocity PitchVelocitySigma { get; private set; }
        public AngularVelocity RollVelocitySigma { get; private set; }
        public AngularVelocity HeadingVelocitySigma { get; private set; }

        /// <summary>
        /// Vector in stored order, with heading in the sign the factories gave it. It is built
        /// fresh on every read.
        /// </summary>
        [Browsable(false)]
        public AngularVelocity3D AngularVelocity3D => new AngularVelocity3D(PitchVelocity, RollVelocity, HeadingVelocity);

        /// <summary>
        /// Same vector with heading negated, which undoes the sign flip the factories applied to
        /// the up-axis rate. A stored heading of -0.5 rad/s comes out here as 0.5.
        /// </summary>
        [Browsable(false)]
        public AngularVelocity3D AngularVelocity3DRHS => new AngularVelocity3D(PitchVelocity, RollVelocity, HeadingVelocity.Inverse());

        public override ObservationViewModel GetViewModel() => new AngularVelocityObservationViewModel(this);

        /// <summary>
        /// Same interpolation as the linear type, carried out in radians per second. The result
        /// keeps this instance's frame.
        /// </summary>
        public AngularVelocityObservation Lerp(AngularVelocityObservation nextObs, TimeSpan systemTime)
        {
            // Fraction of the way from this sample to nextObs in ticks. Equal timestamps give NaN
            // or infinity rather than an exception.
            var fraction = (double)(systemTime.Ticks - SystemTime.Ticks) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);

            var xdiff = nextObs.PitchVelocity.RadiansPerSecond - PitchVelocity.RadiansPerSecond;
            var xSigma = nextObs.PitchVelocitySigma.RadiansPerSecond - PitchVelocitySigma.RadiansPerSecond;
            var ydiff = nextObs.RollVelocity.RadiansPerSecond - RollVelocity.RadiansPerSecond;
            var ySigma = nextObs.RollVelocitySigma.RadiansPerSecond - RollVelocitySigma.RadiansPerSecond;
            var zdiff = nextObs.HeadingVelocity.RadiansPerSecond - HeadingVelocity.RadiansPerSecond;
            var zSigma = nextObs.HeadingVelocitySigma.RadiansPerSecond - HeadingVelocitySigma.RadiansPerSecond;

            // Each component moves in a straight line. For example, heading going from -1 to 1
            // rad/s at fraction 0.5 gives -1 + 2 × 0.5 = 0.
            var xInterp = PitchVelocity + AngularVelocity.FromRadiansPerSecond(xdiff * fraction);
            var xSigmaInterp = PitchVelocitySigma + AngularVelocity.FromRadiansPerSecond(xSigma * fraction);
            var yInterp = RollVelocity + AngularVelocity.FromRadiansPerSecond(ydiff * fraction);
            var ySigmaInterp = RollVelocitySigma + AngularVelocity.FromRadiansPerSecond(ySigma * fraction);
            var zInterp = HeadingVelocity + AngularVelocity.FromRadiansPerSecond(zdiff * fraction);
            var zSigmaInterp = HeadingVelocitySigma + AngularVelocity.FromRadiansPerSecond(zSigma * fraction);

            return new AngularVelocityObservation(systemTime, ReferenceFrame,
                xInterp, yInterp, zInterp, xSigmaInterp, ySigmaInterp, zSigmaInterp);
        }

        /// <summary>
        /// Marks the sigmas of observations built without explicit ones as AngularVelocity.Invalid.
        /// </summary>
        public static readonly AngularVelocity DefaultSigma = AngularVelocity.Invalid;
    }

    /// <summary>
    /// Angular acceleration counterpart of AngularVelocityObservation. It uses the same axis
    /// mapping, the same reversed heading sign and the same interpolation, in radians per second
    /// squared.
    /// </summary>
    [DisplayName("Angular Acceleration")]
    public class AngularAccelerationObservation : Observation, IHaveReferenceFrame, ILerp<AngularAccelerationObservation>
    {
        /// <summary>
        /// Dispatch identical to the angular velocity case.
        /// </summary>
        public static AngularAccelerationObservation FromRHS(BodyCoordinateSystem bodyCrs, TimeSpan systemTime, AngularAcceleration xAngularAcceleration, AngularAcceleration yAngularAcceleration, AngularAcceleration zAngularAcceleration)
        {
            switch (bodyCrs)
            {
                case BodyCoordinateSystem.RFU: return FromRightForwardUp(systemTime, xAngularAcceleration, yAngularAcceleration, zAngularAcceleration);
                case BodyCoordinateSystem.FLU: return FromForwardLeftUp(systemTime, xAngularAcceleration, yAngularAcceleration, zAngularAcceleration);
                case BodyCoordinateSystem.FRD: return FromForwardRightDown(systemTime, xAngularAcceleration, yAngularAcceleration, zAngularAcceleration);
                case BodyCoordinateSystem.LFD: return FromLeftForwardDown(systemTime, xAngularAcceleration, yAngularAcceleration, zAngularAcceleration);
                default:
                    throw new ArgumentOutOfRangeException(nameof(bodyCrs), bodyCrs, null);
            }
        }
        /// <summary>
        /// z is negated into heading, as in the angular velocity RFU factory, so an up-axis value
        /// of 2 rad/s² is stored as -2.
        /// </summary>
        public static AngularAccelerationObservation FromRightForwardUp(TimeSpan systemTime, AngularAcceleration xAngularAcceleration, AngularAcceleration yAngularAcceleration, AngularAcceleration zAngularAcceleration)
        {
            return new AngularAccelerationObservation(systemTime, ReferenceFrame.Body, xAngularAcceleration, yAngularAcceleration, zAngularAcceleration.Inverse());
        }

        /// <summary>
        /// Forward-left-up (1, 2, 3) rad/s² becomes (-2, 1, -3): left is negated into pitch and up
        /// is negated into heading.
        /// </summary>
        public static AngularAccelerationObservation FromForwardLeftUp(TimeSpan systemTime, AngularAcceleration xAngularAcceleration, AngularAcceleration yAngularAcceleration, AngularAcceleration zAngularAcceleration)
        {
            return new AngularAccelerationObservation(systemTime, ReferenceFrame.Body, yAngularAcceleration.Inverse(), xAngularAcceleration, zAngularAcceleration.Inverse());
        }

        /// <summary>
        /// Swap only, so forward-right-down (1, 2, 3) becomes (2, 1, 3).
        /// </summary>
        public static AngularAccelerationObservation FromForwardRightDown(TimeSpan systemTime, AngularAcceleration xAngularAcceleration, AngularAcceleration yAngularAcceleration, AngularAcceleration zAngularAcceleration)
        {
            return new AngularAccelerationObservation(systemTime, ReferenceFrame.Body, yAngularAcceleration, xAngularAcceleration, zAngularAcceleration);
        }

        /// <summary>
        /// Only left is negated, so left-forward-down (1, 2, 3) becomes (-1, 2, 3).
        /// </summary>
        public static AngularAccelerationObservation FromLeftForwardDown(TimeSpan systemTime, AngularAcceleration xAngularAcceleration, AngularAcceleration yAngularAcceleration, AngularAcceleration zAngularAcceleration)
        {
            return new AngularAccelerationObservation(systemTime, ReferenceFrame.Body, xAngularAcceleration.Inverse(), yAngularAcceleration, zAngularAcceleration);
        }

        /// <summary>
        /// Takes pitch, roll and heading as given, tags World frame and gives every axis
        /// DefaultSigma.
        /// </summary>
        public AngularAccelerationObservation(TimeSpan systemTime, AngularAcceleration pitchAcceleration, AngularAcceleration rollAcceleration, AngularAcceleration headingAcceleration)
            : base(systemTime)
        {
            ReferenceFrame = ReferenceFrame.World;

            PitchAcceleration = pitchAcceleration;
            RollAcceleration = rollAcceleration;
            HeadingAcceleration = headingAcceleration;
            PitchAccelerationSigma = DefaultSigma;
            RollAccelerationSigma = DefaultSigma;
            HeadingAccelerationSigma = DefaultSigma;
        }

        /// <summary>
        /// Caller-chosen frame with default sigmas. Every factory builds through this overload with
        /// Body.
        /// </summary>
        public AngularAccelerationObservation(TimeSpan systemTime, ReferenceFrame refereneFrame, AngularAcceleration pitchAcceleration, AngularAcceleration rollAcceleration, AngularAcceleration headingAcceleration)
            : base(systemTime)
        {
            ReferenceFrame = refereneFrame;

            PitchAcceleration = pitchAcceleration;
            RollAcceleration = rollAcceleration;
            HeadingAcceleration = headingAcceleration;
            PitchAccelerationSigma = DefaultSigma;
            RollAccelerationSigma = DefaultSigma;
            HeadingAccelerationSigma = DefaultSigma;
        }

        /// <summary>
        /// Explicit-sigma overload, used by Lerp so blended sigmas survive.
        /// </summary>
        public AngularAccelerationObservation(TimeSpan systemTime, ReferenceFrame refereneFrame, AngularAcceleration pitchAcceleration, AngularAcceleration rollAcceleration, AngularAcceleration headingAcceleration,
            AngularAcceleration pitchAccelerationSigma, AngularAcceleration rollAccelerationSigma, AngularAcceleration headingAccelerationSigma)
            : base(systemTime)
        {
            ReferenceFrame = refereneFrame;

            PitchAcceleration = pitchAcceleration;
            RollAcceleration = rollAcceleration;
            HeadingAcceleration = headingAcceleration;
            PitchAccelerationSigma = pitchAccelerationSigma;
            RollAccelerationSigma = rollAccelerationSigma;
            HeadingAccelerationSigma = headingAccelerationSigma;
        }

        public override string DisplayName => Strings.AngularAcceleration;

        public ReferenceFrame ReferenceFrame { get; private set; }
        public AngularAcceleration PitchAcceleration { get; private set; }
        public AngularAcceleration RollAcceleration { get; private set; }
        public AngularAcceleration HeadingAcceleration { get; private set; }
        public AngularAcceleration PitchAccelerationSigma { get; private set; }
        public AngularAcceleration RollAccelerationSigma { get; private set; }
        public AngularAcceleration HeadingAccelerationSigma { get; private set; }

        /// <summary>
        /// Vector in stored order, built fresh on each read.
        /// </summary>
        [Browsable(false)]
        public AngularAcceleration3D AngularAcceleration3D => new AngularAcceleration3D(PitchAcceleration, RollAcceleration, HeadingAcceleration);

        /// <summary>
        /// Negates heading to restore the up-axis sign the factories reversed. A stored heading of
        /// -2 rad/s² comes out as 2.
        /// </summary>
        [Browsable(false)]
        public AngularAcceleration3D AngularAcceleration3DRHS => new AngularAcceleration3D(PitchAcceleration, RollAcceleration, HeadingAcceleration.Inverse());

        public override ObservationViewModel GetViewModel() => new AngularAccelerationObservationViewModel(this);

        /// <summary>
        /// Interpolates every value and sigma between this sample and nextObs. The result keeps
        /// this instance's frame.
        /// </summary>
        public AngularAccelerationObservation Lerp(AngularAccelerationObservation nextObs, TimeSpan systemTime)
        {
            // Tick-based fraction, with zero at this sample and one at nextObs. Equal timestamps
            // give NaN or infinity.
            var fraction = (double)(systemTime.Ticks - SystemTime.Ticks) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);

            var xdiff = nextObs.PitchAcceleration.RadiansPerSecond2 - PitchAcceleration.RadiansPerSecond2;
            var xSigma = nextObs.PitchAccelerationSigma.RadiansPerSecond2 - PitchAccelerationSigma.RadiansPerSecond2;
            var ydiff = nextObs.RollAcceleration.RadiansPerSecond2 - RollAcceleration.RadiansPerSecond2;
            var ySigma = nextObs.RollAccelerationSigma.RadiansPerSecond2 - RollAccelerationSigma.RadiansPerSecond2;
            var zdiff = nextObs.HeadingAcceleration.RadiansPerSecond2 - HeadingAcceleration.RadiansPerSecond2;
            var zSigma = nextObs.HeadingAccelerationSigma.RadiansPerSecond2 - HeadingAccelerationSigma.RadiansPerSecond2;

            // Start plus difference times fraction: pitch going from 1 to 3 rad/s² at fraction
            // 0.75 gives 1 + 2 × 0.75 = 2.5.
            var xInterp = PitchAcceleration + AngularAcceleration.FromRadiansPerSecond2(xdiff * fraction);
            var xSigmaInterp = PitchAccelerationSigma + AngularAcceleration.FromRadiansPerSecond2(xSigma * fraction);
            var yInterp = RollAcceleration + AngularAcceleration.FromRadiansPerSecond2(ydiff * fraction);
            var ySigmaInterp = RollAccelerationSigma + AngularAcceleration.FromRadiansPerSecond2(ySigma * fraction);
            var zInterp = HeadingAcceleration + AngularAcceleration.FromRadiansPerSecond2(zdiff * fraction);
            var zSigmaInterp = HeadingAccelerationSigma + AngularAcceleration.FromRadiansPerSecond2(zSigma * fraction);

            return new AngularAccelerationObservation(systemTime, ReferenceFrame,
                xInterp, yInterp, zInterp, xSigmaInterp, ySigmaInterp, zSigmaInterp);
        }

        /// <summary>
        /// Marks the sigmas of observations built without explicit ones as
        /// AngularAcceleration.Invalid.
        /// </summary>
        public static readonly AngularAcceleration DefaultSigma = AngularAcceleration.Invalid;
    }
}
