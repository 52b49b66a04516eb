/*
 * Builds a three-component velocity with per-axis accuracies in either a body or a world reference
 * frame. Static factories rearrange and invert the incoming axes from several axis conventions
 * into the X/Y/Z order stored here. Two constructors derive X and Y from a speed and a track
 * angle. SOG and COG turn X and Y back into a horizontal speed and course, and Lerp interpolates
 * every component and accuracy between two samples. Speed.Invalid marks components that a given
 * constructor does not receive.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System.ComponentModel;
    using Common.Helpers;
    using Common.Time;
    using Common.Units;
    using System;
    using System.Windows;
    using ViewModels;

    /// <summary>
    /// An observation of linear velocity
    /// </summary>
    [DisplayName("Linear Velocity")]
    public class LinearVelocityObservation : Observation, IHaveReferenceFrame, ILerp<LinearVelocityObservation>
    {
        /// <summary>
        /// FromRHS dispatches on the body convention. FRD and Sonar share one mapping, and any
        /// other enum value throws ArgumentOutOfRangeException.
        /// </summary>
        public static LinearVelocityObservation FromRHS(BodyCoordinateSystem bodyCrs, TimeSpan systemTime, Speed xLinearVelocity, Speed yLinearVelocity, Speed zLinearVelocity)
        {
            switch (bodyCrs)
            {
                case (BodyCoordinateSystem.RFU):
                    return FromRightForwardUp(systemTime, xLinearVelocity, yLinearVelocity, zLinearVelocity);

                case (BodyCoordinateSystem.FLU):
                    return FromForwardLeftUp(systemTime, xLinearVelocity, yLinearVelocity, zLinearVelocity);

                case (BodyCoordinateSystem.FRD):
                case (BodyCoordinateSystem.Sonar):
                    return FromForwardRightDown(systemTime, xLinearVelocity, yLinearVelocity, zLinearVelocity);

                case (BodyCoordinateSystem.LFD):
                    return FromLeftForwardDown(systemTime, xLinearVelocity, yLinearVelocity, zLinearVelocity);

                default:
                    throw new ArgumentOutOfRangeException(nameof(bodyCrs), bodyCrs, null);
            }
        }

        /// <summary>
        /// The stored body order is the right-forward-up one: this factory passes the three speeds
        /// straight through, and the others below rearrange into it.
        /// </summary>
        public static LinearVelocityObservation FromRightForwardUp(TimeSpan systemTime, Speed xLinearVelocity, Speed yLinearVelocity, Speed zLinearVelocity)
        {
            return new LinearVelocityObservation(systemTime, ReferenceFrame.Body, xLinearVelocity, yLinearVelocity, zLinearVelocity);
        }
        /// <summary>
        /// Forward-left-up input: X becomes the Inverse() of the left component and Y the forward
        /// one, while up is kept.
        /// </summary>
        public static LinearVelocityObservation FromForwardLeftUp(TimeSpan systemTime, Speed xLinearVelocity, Speed yLinearVelocity, Speed zLinearVelocity)
        {
            return new LinearVelocityObservation(systemTime, ReferenceFrame.Body, yLinearVelocity.Inverse(), xLinearVelocity, zLinearVelocity);
        }
        /// <summary>
        /// Forward-right-down input: the right and forward components swap into X and Y, and Z
        /// takes the Inverse() of down.
        /// </summary>
        public static LinearVelocityObservation FromForwardRightDown(TimeSpan systemTime, Speed xLinearVelocity, Speed yLinearVelocity, Speed zLinearVelocity)
        {
            return new LinearVelocityObservation(systemTime, ReferenceFrame.Body, yLinearVelocity, xLinearVelocity, zLinearVelocity.Inverse());
        }
        /// <summary>
        /// Left-forward-down input: X and Z take the Inverse() of left and down, and Y stays
        /// forward.
        /// </summary>
        public static LinearVelocityObservation FromLeftForwardDown(TimeSpan systemTime, Speed xLinearVelocity, Speed yLinearVelocity, Speed zLinearVelocity)
        {
            return new LinearVelocityObservation(systemTime, ReferenceFrame.Body, xLinearVelocity.Inverse(), yLinearVelocity, zLinearVelocity.Inverse());
        }
        /// <summary>
        /// North-east-down input is stored in the world frame as east, north and the Inverse() of
        /// down, the same order FromENU uses.
        /// </summary>
        public static LinearVelocityObservation FromNED(TimeSpan systemTime, Speed northLinearVelocity, Speed eastLinearVelocity, Speed downLinearVelocity)
        {
            return new LinearVelocityObservation(systemTime, ReferenceFrame.World, eastLinearVelocity, northLinearVelocity, downLinearVelocity.Inverse());
        }

        public static LinearVelocityObservation FromENU(TimeSpan systemTime, Speed eastLinearVelocity, Speed northLinearVelocity, Speed upLinearVelocity)
        {
            return new LinearVelocityObservation(systemTime, ReferenceFrame.World, eastLinearVelocity, northLinearVelocity, upLinearVelocity);
        }

        /// <summary>
        /// This constructor assumes the body frame, and all accuracies start at DefaultSigma.
        /// </summary>
        public LinearVelocityObservation(TimeSpan systemTime, Speed xVelocity, Speed yVelocity, Speed zVelocity)
            : base(systemTime)
        {
            ReferenceFrame = ReferenceFrame.Body;
            XVelocity = xVelocity;
            YVelocity = yVelocity;
            ZVelocity = zVelocity;
            XVelocitySigma = DefaultSigma;
            YVelocitySigma = DefaultSigma;
            ZVelocitySigma = DefaultSigma;
        }

        /// <summary>
        /// Same as the body-frame constructor above, but the caller chooses the frame.
        /// </summary>
        public LinearVelocityObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, Speed xVelocity, Speed yVelocity, Speed zVelocity)
            : base(systemTime)
        {
            ReferenceFrame = referenceFrame;
            XVelocity = xVelocity;
            YVelocity = yVelocity;
            ZVelocity = zVelocity;
            XVelocitySigma = DefaultSigma;
            YVelocitySigma = DefaultSigma;
            ZVelocitySigma = DefaultSigma;
        }

        /// <summary>
        /// Full variant: every component and accuracy comes from the arguments.
        /// </summary>
        public LinearVelocityObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, Speed xVelocity, Speed yVelocity, Speed zVelocity,
            Speed xVelocitySigma, Speed yVelocitySigma, Speed zVelocitySigma)
            : base(systemTime)
        {
            this.ReferenceFrame = referenceFrame;
            this.XVelocity = xVelocity;
            this.YVelocity = yVelocity;
            this.ZVelocity = zVelocity;
            this.XVelocitySigma = xVelocitySigma;
            this.YVelocitySigma = yVelocitySigma;
            this.ZVelocitySigma = zVelocitySigma;
        }

        /// <summary>
        /// Two-axis variant: X and Y and their accuracies come from the arguments, and Z's value
        /// and accuracy are set from DefaultSigma.
        /// </summary>
        public LinearVelocityObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, Speed xVelocity, Speed yVelocity, Speed xVelocitySigma, Speed yVelocitySigma)
            :
                base(systemTime)
        {
            this.ReferenceFrame = referenceFrame;
            this.XVelocity = xVelocity;
            this.YVelocity = yVelocity;
            this.ZVelocity = DefaultSigma;
            this.XVelocitySigma = xVelocitySigma;
            this.YVelocitySigma = yVelocitySigma;
            this.ZVelocitySigma = DefaultSigma;
        }

        /// <summary>
        /// Vertical-only variant: X and Y are Speed.Invalid, so SOG and COG report Invalid for it.
        /// </summary>
        public LinearVelocityObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, Speed zVelocity, Speed zVelocitySigma)
            : base(systemTime)
        {
            ReferenceFrame = referenceFrame;
            ZVelocity = zVelocity;
            ZVelocitySigma = zVelocitySigma;

            XVelocity = Speed.Invalid;
            YVelocity = Speed.Invalid;
            XVelocitySigma = DefaultSigma;
            YVelocitySigma = DefaultSigma;
        }

        /// <summary>
        /// Speed-and-track variant fixed to the world frame. The vector (0, speed) and the negated
        /// track in degrees go to Rotator.Rotate, whose two outputs become X and Y. Z and all
        /// accuracies are Invalid.
        /// </summary>
        public LinearVelocityObservation(TimeSpan systemTime, Speed speedOverGround, Angle trackMadeGoodTrue)
            : base(systemTime)
        {
            ReferenceFrame = ReferenceFrame.World;
            var speed = speedOverGround.MetresPerSecond;
            var angle = trackMadeGoodTrue.DecimalDegrees;
            double xVelocity;
            double yVelocity;
            Rotator.Rotate(0, speed, -angle, out xVelocity, out yVelocity);
            XVelocity = Speed.FromMetersPerSecond(xVelocity);
            YVelocity = Speed.FromMetersPerSecond(yVelocity);
            XVelocitySigma = Speed.Invalid;
            YVelocitySigma = Speed.Invalid;
            ZVelocity = Speed.Invalid;
            ZVelocitySigma = Speed.Invalid;
        }
        /// <summary>
        /// Same computation as the constructor above, but the caller chooses the reference frame.
        /// </summary>
        public LinearVelocityObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, Speed speedOverGround, Angle trackMadeGoodTrue)
            : base(systemTime)
        {
            ReferenceFrame = referenceFrame;
            var speed = speedOverGround.MetresPerSecond;
            var angle = trackMadeGoodTrue.DecimalDegrees;
            double xVelocity;
            double yVelocity;
            Rotator.Rotate(0, speed, -angle, out xVelocity, out yVelocity);
            XVelocity = Speed.FromMetersPerSecond(xVelocity);
            YVelocity = Speed.FromMetersPerSecond(yVelocity);
            XVelocitySigma = Speed.Invalid;
            YVelocitySigma = Speed.Invalid;
            ZVelocity = Speed.Invalid;
            ZVelocitySigma = Speed.Invalid;
        }

        public override string DisplayName { get { return LocalizedResources.Strings.LinearVelocity; } }

        /// <summary>
        /// DefaultSigma is a public static mutable field, so assigning it changes the accuracy that
        /// every later construction reading it receives.
        /// </summary>
        public static Speed DefaultSigma = Speed.Invalid;

        /// <summary>
        /// ReferenceFrame has a public setter, unlike the velocity components, which are fixed
        /// after construction.
        /// </summary>
        public ReferenceFrame ReferenceFrame { get; set; }

        public Speed XVelocity { get; private set; }

        public Speed YVelocity { get; private set; }

        public Speed ZVelocity { get; private set; }

        public Speed XVelocitySigma { get; private set; }

        public Speed YVelocitySigma { get; private set; }

        public Speed ZVelocitySigma { get; private set; }

        [Browsable(false)]
        public LinearVelocity3D LinearVelocity3D { get { return new LinearVelocity3D(XVelocity, YVelocity, ZVelocity); } }

        /// <summary>
        /// Speed Over Ground (SOG)
        /// </summary>
        [DerivedProperty]
        public Speed SOG
        {
            //Speed = Math.Sqrt(x ^ 2 + y ^ 2) 
            get
            {
                // Both horizontal components must be valid, and Z plays no part. E.g. X of 3 m/s
                // and Y of 4 m/s give 5 m/s.
                if (XVelocity.IsValid && YVelocity.IsValid)
                {
                    return Speed.FromMetersPerSecond(Math.Sqrt(XVelocity.MetresPerSecond * XVelocity.MetresPerSecond + YVelocity.MetresPerSecond * YVelocity.MetresPerSecond));
                }
                return Speed.Invalid;
            }
        }


        /// <summary>
        /// CourseOverGround (COG)
        /// </summary>
        [DerivedProperty]
        public Angle COG
        {
            get
            {
                if (XVelocity.IsValid && YVelocity.IsValid)
                {
                    // Vector.AngleBetween returns the signed counterclockwise angle in degrees
                    // from (0, 1) to (X, Y), and negating it measures clockwise from +Y. E.g. X 1
                    // and Y 0 give -90, negated to 90, before NormalizePositive.
                    return Angle.FromDegrees(-(Vector.AngleBetween(new Vector(0, 1), new Vector(XVelocity.MetresPerSecond, YVelocity.MetresPerSecond)))).NormalizePositive();
                }
                return Angle.Invalid;
            }
        }
        public override ObservationViewModel GetViewModel()
        {
            return new LinearVelocityObservationViewModel(this);
        }

        public LinearVelocityObservation Lerp(LinearVelocityObservation nextObs, TimeSpan systemTime)
        {
            // Fraction of elapsed ticks from this timestamp to nextObs; e.g. stamps 0 and 20 with
            // time 5 give 0.25. Times outside that span extrapolate.
            var linearVelocityDeltaSeconds = (double)(systemTime.Ticks - SystemTime.Ticks) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);

            // Each component and accuracy is differenced in metres per second; e.g. X going from 2
            // to 6 at fraction 0.25 yields 2 + 1 = 3 m/s.
            var xVelocityDelta = nextObs.XVelocity.MetresPerSecond - this.XVelocity.MetresPerSecond;
            var xVelocitySigmaDelta = nextObs.XVelocitySigma.MetresPerSecond - this.XVelocitySigma.MetresPerSecond;

            var yVelocityDelta = nextObs.YVelocity.MetresPerSecond - this.YVelocity.MetresPerSecond;
            var yVelocitySigmaDelta = nextObs.YVelocitySigma.MetresPerSecond - this.YVelocitySigma.MetresPerSecond;

            var zVelocityDelta = nextObs.ZVelocity.MetresPerSecond - this.ZVelocity.MetresPerSecond;
            var zVelocitySigmaDelta = nextObs.ZVelocitySigma.MetresPerSecond - this.ZVelocitySigma.MetresPerSecond;

            // The scaled delta is added back as a Speed to this observation's own component.
            var xVelocity = XVelocity + Speed.FromMetersPerSecond(xVelocityDelta * linearVelocityDeltaSeconds);
            var xVelocitySigma = XVelocitySigma + Speed.FromMetersPerSecond(xVelocitySigmaDelta * linearVelocityDeltaSeconds);

            var yVelocity = YVelocity + Speed.FromMetersPerSecond(yVelocityDelta * linearVelocityDeltaSeconds);
            var yVelocitySigma = YVelocitySigma + Speed.FromMetersPerSecond(yVelocitySigmaDelta * linearVelocityDeltaSeconds);

            var zVelocity = ZVelocity + Speed.FromMetersPerSecond(zVelocityDelta * linearVelocityDeltaSeconds);
            var zVelocitySigma = ZVelocitySigma + Speed.FromMetersPerSecond(zVelocitySigmaDelta * linearVelocityDeltaSeconds);

            // The result keeps this observation's ReferenceFrame and is stamped with the requested
            // time.
            return new LinearVelocityObservation(systemTime, this.ReferenceFrame, xVelocity, yVelocity, zVelocity, xVelocitySigma, yVelocitySigma, zVelocitySigma);
        }
    }
}
