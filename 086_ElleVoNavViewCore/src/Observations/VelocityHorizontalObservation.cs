/*
 * Represents one horizontal velocity as X and Y components in a stated reference frame, each with
 * an optional accuracy, and derives speed and course from them. Constructors take the components
 * directly or take a speed and a track angle, which Rotator.Rotate turns into components. Every
 * constructor that receives no accuracy sets both sigmas to Speed.Invalid. All setters are
 * private, so ApplyCorrection and Lerp return new instances, except that ApplyCorrection returns
 * this one when there is nothing to correct.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.LocalizedResources;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Windows = System.Windows;

namespace ElleVo.NavViewCore.Observations
{
    [DataContract]
    [DisplayName("Horizontal Velocity")]
    public class VelocityHorizontalObservation : Observation, IHaveReferenceFrame, ILerp<VelocityHorizontalObservation>
    {
        /// <summary>
        /// With no components given, the velocities and sigmas are all Speed.Invalid, so SOG
        /// reports Invalid for such an instance.
        /// </summary>
        public VelocityHorizontalObservation(TimeSpan systemTime, ReferenceFrame referenceFrame)
            : base(systemTime)
        {
            ReferenceFrame = referenceFrame;
            VelocityX = Speed.Invalid;
            VelocityY = Speed.Invalid;
            SigmaVelocityX = Speed.Invalid;
            SigmaVelocityY = Speed.Invalid;
        }

        public VelocityHorizontalObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, Speed x, Speed y)
            : base(systemTime)
        {
            ReferenceFrame = referenceFrame;
            VelocityX = x;
            VelocityY = y;
            SigmaVelocityX = Speed.Invalid;
            SigmaVelocityY = Speed.Invalid;
        }

        /// <summary>
        /// Components given without a frame are taken as ReferenceFrame.World.
        /// </summary>
        public VelocityHorizontalObservation(TimeSpan systemTime, Speed x, Speed y)
            : base(systemTime)
        {
            ReferenceFrame = ReferenceFrame.World;
            VelocityX = x;
            VelocityY = y;
            SigmaVelocityX = Speed.Invalid;
            SigmaVelocityY = Speed.Invalid;
        }

        /// <summary>
        /// Starts from the vector (0, speed in m/s) and has Rotator.Rotate turn it by minus the
        /// track angle in degrees. The two outputs become X and Y, and the frame is fixed to World.
        /// </summary>
        public VelocityHorizontalObservation(TimeSpan systemTime, Speed speedOverGround, Angle trackMadeGoodTrue)
            : base(systemTime)
        {
            ReferenceFrame = ReferenceFrame.World;

            double u1 = speedOverGround.MetresPerSecond;
            double ang = trackMadeGoodTrue.DecimalDegrees;
            Rotator.Rotate(0, u1, -ang,out double u, out double v);

            // if t_t = 0, u = lon;  v = lat
            VelocityX = Speed.FromMetersPerSecond(u);
            VelocityY = Speed.FromMetersPerSecond(v);
            SigmaVelocityX = Speed.Invalid;
            SigmaVelocityY = Speed.Invalid;
        }

        /// <summary>
        /// Same conversion as the constructor above, but the caller chooses the frame.
        /// </summary>
        public VelocityHorizontalObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, Speed speedOverGround, Angle trackMadeGoodTrue)
            : base(systemTime)
        {
            ReferenceFrame = referenceFrame;

            double u1 = speedOverGround.MetresPerSecond;
            double ang = trackMadeGoodTrue.DecimalDegrees;
            Rotator.Rotate(0, u1, -ang, out double u, out double v);

            // if t_t = 0, u = lon;  v = lat
            VelocityX = Speed.FromMetersPerSecond(u);
            VelocityY = Speed.FromMetersPerSecond(v);
            SigmaVelocityX = Speed.Invalid;
            SigmaVelocityY = Speed.Invalid;
        }

        /// <summary>
        /// The only constructor that takes accuracies. It chains to the component constructor,
        /// which first sets the sigmas to Invalid, and then overwrites them.
        /// </summary>
        public VelocityHorizontalObservation(TimeSpan systemTime, ReferenceFrame referenceFrame, Speed x, Speed y, Speed sigmaX, Speed sigmaY)
            : this(systemTime, referenceFrame, x, y)
        {
            SigmaVelocityX = sigmaX;
            SigmaVelocityY = sigmaY;
        }

        public override string DisplayName
        {
            get { return Strings.HorizontalVelocity; }
        }

        public ReferenceFrame ReferenceFrame { get; private set; }

        public Speed VelocityX { get; private set; }

        public Speed VelocityY { get; private set; }

        [DerivedProperty]
        public Speed SOG
        {
            get
            {
                // The magnitude is the square root of the summed squared components and is
                // computed only when both components are valid. Otherwise SOG is Speed.Invalid.
                if (VelocityX.IsValid && VelocityY.IsValid)
                    return Speed.FromMetersPerSecond(Math.Sqrt((VelocityX *VelocityX+VelocityY*VelocityY).MetresPerSecond));

                return Speed.Invalid;
            }
        }

        [DerivedProperty]
        public Angle COG
        {
            get
            {
                // Windows.Vector.AngleBetween gives the signed angle from +Y to the velocity,
                // positive counterclockwise, and negating it makes the course grow clockwise from
                // +Y. E.g. velocity (1, 0) gives −90, negated to 90. NormalizePositive is applied
                // to the result.
                return Angle.FromDegrees(
                    -Windows.Vector.AngleBetween(new Windows.Vector(0.0, 1.0),
                        new Windows.Vector(VelocityX.MetresPerSecond, VelocityY.MetresPerSecond))).NormalizePositive();
            }
        }

        [DisplayName("Sigma X")]
        public Speed SigmaVelocityX { get; private set; }

        [DisplayName("Sigma Y")]
        public Speed SigmaVelocityY { get; private set; }


        /// <summary>
        /// Rotates both the velocity pair and the sigma pair by minus the sum of the heading
        /// correction and the mounting angle, then multiplies only the velocity by ScaleCorrection.
        /// E.g. a heading of 2°, a mounting of 3° and a scale of 1.1 rotate by −5° and multiply
        /// both velocity components by 1.1. The result is a new observation with the same time and
        /// frame.
        /// </summary>
        public VelocityHorizontalObservation ApplyCorrection(IVelocityHorizontalConfiguration value)
        {
            // A null configuration, or one with both angles empty and a scale of exactly 1,
            // returns this same instance instead of a copy.
            if (value == null || (value.HeadingCorrection.IsEmpty && value.MountingAngle.IsEmpty && value.ScaleCorrection == 1d))
                return this;

            Rotator.Rotate(VelocityX.MetresPerSecond, VelocityY.MetresPerSecond,
                -(value.HeadingCorrection.DecimalDegrees + value.MountingAngle.DecimalDegrees),
                out double u, out double v);

            Rotator.Rotate(SigmaVelocityX.MetresPerSecond, SigmaVelocityY.MetresPerSecond,
                -(value.HeadingCorrection.DecimalDegrees + value.MountingAngle.DecimalDegrees),
                out double u_sigma, out double v_sigma);

            Speed vx = Speed.FromMetersPerSecond(u * value.ScaleCorrection);
            Speed vy = Speed.FromMetersPerSecond(v * value.ScaleCorrection);

            Speed vx_sigma = Speed.FromMetersPerSecond(u_sigma);
            Speed vy_sigma = Speed.FromMetersPerSecond(v_sigma);

            return new VelocityHorizontalObservation(TimeSpan.FromTicks(SystemTime.Ticks), ReferenceFrame,
                new Speed(vx), new Speed(vy), new Speed(vx_sigma), new Speed(vy_sigma));
        }

        public override ObservationViewModel GetViewModel()
        {
            return new VelocityHorizontalObservationViewModel(this);
        }
        
        /// <summary>
        /// Interpolates X and Y separately using the shared fraction from the two timestamps, so
        /// halfway between X values of 1 and 3 gives 2. The result takes this ReferenceFrame and
        /// uses the constructor without accuracies, so its sigmas are Invalid.
        /// </summary>
        public VelocityHorizontalObservation Lerp(VelocityHorizontalObservation nextObs, TimeSpan time)
        {
            double lerpValue = (time.Ticks - SystemTime.Ticks) /
                               (double) (nextObs.SystemTime.Ticks - SystemTime.Ticks);

            Speed vDiffX = nextObs.VelocityX - VelocityX;
            Speed velX = VelocityX.Add(vDiffX * lerpValue);

            Speed vDiffY = nextObs.VelocityY - VelocityY;
            Speed velY = VelocityY.Add(vDiffY * lerpValue);

            return new VelocityHorizontalObservation(time, ReferenceFrame, velX, velY);
        }
    }
}
