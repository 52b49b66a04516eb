/*
 * Holds a three-axis lever arm as X, Y and Z lengths with optional per-axis sigmas, and can be
 * built from an Engineering3D or turned back into one. Through ILerp it interpolates linearly
 * between two observations by system time. The interpolation works in metres and carries each
 * sigma only where this observation has one.
 */
using System;
using System.ComponentModel;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;
using ObservationViewModel = ElleVo.NavViewCore.Observations.ViewModels.ObservationViewModel;

namespace ElleVo.NavViewCore.Observations
{
    [DisplayName("Lever Arm")]
    public class LeverArmObservation : Observation, ILerp<LeverArmObservation>
    {
        public LeverArmObservation(TimeSpan systemTime, Length x, Length y, Length z, Length? sigmaX = null, Length? sigmaY = null, Length? sigmaZ = null)
            : base(systemTime)
        {
            X = x;
            Y = y;
            Z = z;
            XSigma = sigmaX;
            YSigma = sigmaY;
            ZSigma = sigmaZ;
        }

        /// <summary>
        /// This overload leaves all three sigmas null.
        /// </summary>
        public LeverArmObservation(TimeSpan systemTime, Engineering3D leverArm)
            : base(systemTime)
        {
            X = leverArm.X;
            Y = leverArm.Y;
            Z = leverArm.Z;
        }

        public override string DisplayName => LocalizedResources.Strings.LeverArm;

        public Length X { get; private set; }
        public Length Y { get; private set; }
        public Length Z { get; private set; }

        public Length? XSigma { get; set; }
        public Length? YSigma { get; set; }
        public Length? ZSigma { get; set; }

        /// <summary>
        /// A new Engineering3D is built on each read. Browsable(false) hides it from property
        /// grids.
        /// </summary>
        [Browsable(false)]
        public Engineering3D LeverArm => new Engineering3D(X, Y, Z);

        public override ObservationViewModel GetViewModel()
        {
            return new LeverArmObservationViewModel(this);
        }

        /// <summary>
        /// The weight w is the fraction of the stamp gap at which systemTime falls. Example: stamps
        /// at 0 and 10 ticks with systemTime at 4 give w = 0.4, so X going from 1 m to 2 m
        /// interpolates to 1.4 m.
        /// </summary>
        public LeverArmObservation Lerp(LeverArmObservation nextObs, TimeSpan systemTime)
        {
            double deltaSystemTime = systemTime.Ticks - this.SystemTime.Ticks;
            var denom = nextObs.SystemTime.Ticks - this.SystemTime.Ticks;
            var w = deltaSystemTime / denom;
            var deltaX = nextObs.X.Metres - this.X.Metres;
            var deltaY = nextObs.Y.Metres - this.Y.Metres;
            var deltaZ = nextObs.Z.Metres - this.Z.Metres;

            // If either sigma is null, the lifted subtraction gives null, which then falls back to
            // NaN.
            var deltaSigX = nextObs.XSigma?.Metres - this.XSigma?.Metres ?? double.NaN;
            var deltaSigY = nextObs.YSigma?.Metres - this.YSigma?.Metres ?? double.NaN;
            var deltaSigZ = nextObs.ZSigma?.Metres - this.ZSigma?.Metres ?? double.NaN;
            var x = this.X + Length.FromMetres(deltaX * w);
            // A null sigma on this observation gives Length.Invalid. If only nextObs lacks a
            // sigma, the NaN delta is carried into the sum with this observation's sigma.
            var sx = this.XSigma == null ? Length.Invalid : this.XSigma.Value + Length.FromMetres(deltaSigX * w);
            var y = this.Y + Length.FromMetres(deltaY * w);
            var sy = this.YSigma == null ? Length.Invalid : this.YSigma.Value + Length.FromMetres(deltaSigY * w);
            var z = this.Z + Length.FromMetres(deltaZ * w);
            var sz = this.ZSigma == null ? Length.Invalid : this.ZSigma.Value + Length.FromMetres(deltaSigZ * w);
            // Passing sx, sy and sz makes every sigma of the result non-null, so a missing input
            // sigma comes out as Length.Invalid rather than staying null.
            return new LeverArmObservation(systemTime, x, y, z, sx, sy, sz);
        }
    }
}
