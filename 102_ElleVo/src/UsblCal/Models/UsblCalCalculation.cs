using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.MatPack;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static System.Math;

namespace ElleVo.UsblCal.Models
{
    /// <summary>
    /// Solves heading, roll and pitch misalignment, and optionally a range scale, by iterated
    /// weighted least squares on the differences between scaled, rotated observations and
    /// calculated positions. A result is only written to DeltaH, DeltaR, DeltaP and Scale when the
    /// iteration converges.
    /// </summary>
    public class UsblCalCalculation
    {
        public UsblCalCalculation()
        {
            // A scale of 1 and empty angles mean no correction. These stay in place until
            // Calculate succeeds.
            this.Scale = 1;
            this.DeltaH = ElleVo.Common.Units.Angle.Empty;
            this.DeltaR = ElleVo.Common.Units.Angle.Empty;
            this.DeltaP = ElleVo.Common.Units.Angle.Empty;
        }

        public bool CalculateScale { get; set; }

        public ElleVo.Common.Units.Angle DeltaH { get; set; }

        public ElleVo.Common.Units.Angle DeltaR { get; set; }

        public ElleVo.Common.Units.Angle DeltaP { get; set; }

        public double Scale { get; set; }

        public ElleVo.Common.Units.Angle SigmaDeltaH { get; set; }

        public ElleVo.Common.Units.Angle SigmaDeltaP { get; set; }

        public ElleVo.Common.Units.Angle SigmaDeltaR { get; set; }

        /// <summary>
        /// Only updated when CalculateScale is set. Otherwise it keeps whatever value it had
        /// before.
        /// </summary>
        public double SigmaScale { get; set; }

        /// <summary>
        /// Returns false if unable to find a solution
        /// </summary>
        public async Task<bool> Calculate(List<UsblEpoch> epochs, CancellationToken cancellation, IProgress<string> progress)
        {
            // Only epochs with IsUsed add rows. Residuals are still refreshed for every epoch
            // further down.
            var num = epochs.Count(s => s.IsUsed);
            var A = new Matrix(num * 3, this.CalculateScale ? 4 : 3);
            var W = new Matrix(num * 3, num * 3);
            var L = new Matrix(num * 3, 1);

            // The iteration starts from zero angles and unit scale, not from the current property
            // values. Each call therefore solves from scratch.
            double deltaH = 0;
            double deltaR = 0;
            double deltaP = 0;
            double scale = 1;

            #region Calculation Loop
            // Declared outside the loop so the count is still available after it. A value of 8
            // means the loop ran out without a break, i.e. no convergence.
            int epoch;
            for (epoch = 0; epoch < 8; epoch++)
            {
                int colDeltaH = 0;
                int colDeltaR = 1;
                int colDeltaP = 2;
                // When the scale is not solved it gets no column, and -1 is never used as an index
                // because every access is guarded by CalculateScale.
                int colScale = this.CalculateScale ? 3 : -1;
                int row = 0;

                // Heading enters the model negated, so every F function takes ch and sh as the
                // cosine and sine of -deltaH. Pitch and roll are used with their own sign.
                double ch = Cos(-deltaH), sh = Sin(-deltaH);
                double cp = Cos(deltaP), sp = Sin(deltaP);
                double cr = Cos(deltaR), sr = Sin(deltaR);

                // Update residuals for all epochs
                foreach (var epoch2 in epochs)
                {
                    epoch2.UpdateUsblResiduals(cancellation, progress);
                }

                foreach (var data in epochs.Where(s => s.IsUsed))
                {
                    A[row, colDeltaH] = Fx_dH(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    A[row, colDeltaR] = Fx_dR(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    A[row, colDeltaP] = Fx_dP(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    if (this.CalculateScale)
                    {
                        A[row, colScale] = Fx_s(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    }

                    A[row + 1, colDeltaH] = Fy_dH(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    A[row + 1, colDeltaR] = Fy_dR(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    A[row + 1, colDeltaP] = Fy_dP(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    if (this.CalculateScale)
                    {
                        A[row + 1, colScale] = Fy_s(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    }

                    A[row + 2, colDeltaH] = Fz_dH(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    A[row + 2, colDeltaR] = Fz_dR(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    A[row + 2, colDeltaP] = Fz_dP(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    if (this.CalculateScale)
                    {
                        A[row + 2, colScale] = Fz_s(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone);
                    }

                    L[row, 0] = Fx(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone, data.CalculatedUsblRelativeToHydrophone);
                    L[row + 1, 0] = Fy(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone, data.CalculatedUsblRelativeToHydrophone);
                    L[row + 2, 0] = Fz(ch, sh, cp, sp, cr, sr, scale, data.UsblObservationRelativeToHydrophone, data.CalculatedUsblRelativeToHydrophone);

                    // Each weight is 1/sigma², with sigma clamped to [1e-7, 100] m. For example,
                    // sigma 0.05 m gives a weight of 400. A zero sigma gives 1e14 instead of a
                    // division by zero, and anything over 100 m is treated as 100 m, a weight of
                    // 1e-4.
                    W[row, row] = 1 / Pow(MathHelpers.Clamp(data.SigmaObservedX.Metres, 0.0000001, 100), 2);
                    W[row + 1, row + 1] = 1 / Pow(MathHelpers.Clamp(data.SigmaObservedY.Metres, 0.0000001, 100), 2);
                    W[row + 2, row + 2] = 1 / Pow(MathHelpers.Clamp(data.SigmaObservedZ.Metres, 0.0000001, 100), 2);

                    // The next epoch's X, Y and Z rows start three rows further down. A, W and L
                    // are filled in the same order as the Where filter above.
                    row += 3;
                }

                var AT = A.Transpose();
                var ATxWxA = AT * W * A;
                var ATxWxL = AT * W * L;
                // The inverse of the normal matrix is kept because its diagonal gives the
                // variances used for the sigma properties below.
                var ATxWxAinverse = ATxWxA.Inverse;
                var delta = ATxWxAinverse * ATxWxL;

                var dH = delta[colDeltaH, 0];
                var dR = delta[colDeltaR, 0];
                var dP = delta[colDeltaP, 0];
                var ds = 0D;
                if (this.CalculateScale)
                {
                    ds = delta[colScale, 0];
                    // The scale correction is subtracted, matching the sign of the Fx_s/Fy_s/Fz_s
                    // columns.
                    scale -= ds;
                }

                // Heading is added while roll and pitch are subtracted. These signs go with the
                // -deltaH convention used in ch/sh, and changing one without the other changes the
                // result.
                deltaH += dH;
                deltaR -= dR;
                deltaP -= dP;

                // Standard errors are in radians, taken as the square roots of the diagonal of
                // (AᵀWA)⁻¹. They come from the latest iteration.
                this.SigmaDeltaH = ElleVo.Common.Units.Angle.FromRadians(Sqrt(ATxWxAinverse[colDeltaH, colDeltaH]));
                this.SigmaDeltaP = ElleVo.Common.Units.Angle.FromRadians(Sqrt(ATxWxAinverse[colDeltaP, colDeltaP]));
                this.SigmaDeltaR = ElleVo.Common.Units.Angle.FromRadians(Sqrt(ATxWxAinverse[colDeltaR, colDeltaR]));

                if (this.CalculateScale)
                {
                    this.SigmaScale = Sqrt(ATxWxAinverse[colScale, colScale]);
                }

                Trace.WriteLine($"Iteration {epoch} Scale {scale}\tDeltaH: {ElleVo.Common.Units.Angle.FromRadians(deltaH)}\tDeltaR: {ElleVo.Common.Units.Angle.FromRadians(deltaR)}\tDeltaP: {ElleVo.Common.Units.Angle.FromRadians(deltaP)}");

                // Convergence needs every correction to be small at once: heading below 5e-5 rad
                // (about 0.0029°), and roll, pitch and scale below 1e-5. Without scale solving, ds
                // stays 0, so it never blocks the test.
                if (Abs(dH) < 50_000e-9 && Abs(dP) < 10_000e-9 && Abs(dR) < 10_000e-9 && Abs(ds) < 10_000e-9)
                {
                    break;
                }
            }
            #endregion

            // The loop ran all 8 iterations without meeting the thresholds. The stored solution is
            // left as it was.
            if (epoch >= 8)
            {
                return false;
            }
            this.Scale = scale;
            this.DeltaH = ElleVo.Common.Units.Angle.FromRadians(deltaH);
            this.DeltaR = ElleVo.Common.Units.Angle.FromRadians(deltaR);
            this.DeltaP = ElleVo.Common.Units.Angle.FromRadians(deltaP);
            return true;
        }

        #region Function
        /// <summary>
        /// X Residual for UPB
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        /// <param name="calc">Calculated USBL</param>
        public static double Fx(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs, Engineering3D calc)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            // Z is inverted before use, and the calculated Z is treated the same way in Fz. Both
            // sides of the Z residual therefore share one sign convention.
            var z = obs.Z.Inverse().Metres;
            var calculatedX = calc.X.Metres;
            // This is the first row of the rotation applied to the observation, multiplied by s,
            // minus the calculated X. A zero result means this epoch fits exactly in X.
            return s * ((ch * cp * sr - sh * sp) * z + (ch * sp * sr + sh * cp) * y + ch * cr * x) - calculatedX;
        }

        /// <summary>
        /// Y Residual for UPB
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        /// <param name="calc">Calculated USBL</param>
        public static double Fy(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs, Engineering3D calc)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            var calculatedY = calc.Y.Metres;
            return s * ((-sh * cp * sr - ch * sp) * z + (ch * cp - sh * sp * sr) * y - sh * cr * x) - calculatedY;
        }

        /// <summary>
        /// Z Residual for UPB
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        /// <param name="calc">Calculated USBL</param>
        public static double Fz(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs, Engineering3D calc)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            var calculatedZ = calc.Z.Inverse().Metres;
            // This row has no ch or sh terms, so the Z residual does not depend on heading. That
            // is why Fz_dH is zero.
            return s * (cp * cr * z + sp * cr * y - sr * x) - calculatedZ;
        }

        /// <summary>
        /// Scale Factor for X Residual for UPB Calibration
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fx_s(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            // This equals the rotated X term of Fx without the s factor and without calc, which is
            // the derivative of Fx with respect to s. The s argument is not used.
            return (ch * cp * sr - sh * sp) * z + (ch * sp * sr + sh * cp) * y + ch * cr * x;
        }

        /// <summary>
        /// Scale Factor for Y Residual for UPB Calibration
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fy_s(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            return (-sh * cp * sr - ch * sp) * z + (ch * cp - sh * sp * sr) * y - sh * cr * x;
        }

        /// <summary>
        /// Scale Factor for Z Residual for UPB Calibration
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fz_s(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            return cp * cr * z + sp * cr * y - sr * x;
        }

        /// <summary>
        /// Partial derivative X Residual of deltaH
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fx_dH(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            // This matches the form of the rotated Y term in Fy, multiplied by s. Keep it
            // consistent with Fx if either changes.
            return s * ((-sh * cp * sr - ch * sp) * z + (ch * cp - sh * sp * sr) * y - sh * cr * x);
        }

        /// <summary>
        /// Partial derivative Y Residual of deltaH
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fy_dH(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            return s * ((sh * sp - ch * cp * sr) * z + (-ch * sp * sr - sh * cp) * y - ch * cr * x);
        }

        /// <summary>
        /// Partial derivative Z Residual of deltaH
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fz_dH(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            // Fz contains no heading term, so its derivative with respect to heading is always 0.
            return 0;
        }

        /// <summary>
        /// Partial derivative X Residual of deltaP
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fx_dP(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            // x has no pitch dependence in Fx, so only the y and z terms appear.
            return s * ((-ch * sp * sr - sh * cp) * z + (ch * cp * sr - sh * sp) * y);
        }

        /// <summary>
        /// Partial derivative Y Residual of deltaP
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fy_dP(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            return s * ((sh * sp * sr - ch * cp) * z + (-sh * cp * sr - ch * sp) * y);
        }

        /// <summary>
        /// Partial derivative Z Residual of deltaP
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fz_dP(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            return s * (cp * cr * y - sp * cr * z);
        }

        /// <summary>
        /// Partial derivative X Residual of deltaR
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fx_dR(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            return s * (ch * cp * cr * z + ch * sp * cr * y - ch * sr * x);
        }

        /// <summary>
        /// Partial derivative Y Residual of deltaR
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fy_dR(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            return s * (-sh * cp * cr * z - sh * sp * cr * y + sh * sr * x);
        }

        /// <summary>
        /// Partial derivative Z Residual of deltaR
        /// </summary>
        /// <param name="ch">Cos algorithm of -deltaH</param>
        /// <param name="sh">Sin algorithm of -deltaH</param>
        /// <param name="cp">Cos algorithm of deltaP</param>
        /// <param name="sp">Sin algorithm of deltaP</param>
        /// <param name="cr">Cos algorithm of deltaR</param>
        /// <param name="sr">Sin algorithm of deltaR</param>
        /// <param name="s">Scale factor</param>
        /// <param name="obs">Observation</param>
        public static double Fz_dR(double ch, double sh, double cp, double sp, double cr, double sr, double s, Engineering3D obs)
        {
            var x = obs.X.Metres;
            var y = obs.Y.Metres;
            var z = obs.Z.Inverse().Metres;
            // The -cr·x term comes from the -sr·x term of Fz. This is the only Z derivative that
            // involves x.
            return s * (-cp * sr * z - sp * sr * y - cr * x);
        }
        #endregion
    }

    /// <summary>
    /// Per-station state for display and loading. Config holds the persisted values, and the
    /// provider supplies the epochs and time range.
    /// </summary>
    public class StationData : BindableObject
    {
        /// <summary>
        /// A new array is built on every access, so repeated Count() and ElementAt calls each
        /// allocate one. There are 20 entries.
        /// </summary>
        public static IEnumerable<System.Windows.Media.Color> StationColours { get { return new System.Windows.Media.Color[]
        {
            System.Windows.Media.Colors.Green,
            System.Windows.Media.Colors.Peru,
            System.Windows.Media.Colors.Orange,
            System.Windows.Media.Colors.Blue,
            System.Windows.Media.Colors.Aqua,
            System.Windows.Media.Colors.Coral,
            System.Windows.Media.Colors.Chocolate,
            System.Windows.Media.Colors.GreenYellow,
            System.Windows.Media.Colors.Magenta,
            System.Windows.Media.Colors.Violet,
            System.Windows.Media.Colors.Tomato,
            System.Windows.Media.Colors.SteelBlue,
            System.Windows.Media.Colors.SpringGreen,
            System.Windows.Media.Colors.SlateGray,
            System.Windows.Media.Colors.RosyBrown,
            System.Windows.Media.Colors.MediumSeaGreen,
            System.Windows.Media.Colors.MediumSlateBlue,
            System.Windows.Media.Colors.Turquoise,
            System.Windows.Media.Colors.Brown,
            System.Windows.Media.Colors.BurlyWood
        };}}

        /// <summary>
        /// Indices 0 to 19 map to the palette, any higher index gets AliceBlue, and a negative
        /// index throws.
        /// </summary>
        public static System.Windows.Media.Color GetStationColor(int i)
        {
            if (i < 0) throw new ArgumentException("Index must be greater than zero");
            if (i >= 0 && i < StationColours.Count())
            {
                return StationColours.ElementAt(i);
            }

            return System.Windows.Media.Colors.AliceBlue;
        }

        private readonly IStationDataProvider stationDataProvider;
        private System.Windows.Media.SolidColorBrush brush;
        private readonly UsblCalibration parent;
        private int epochCount = 0;

        public StationData(StationDataConfig config, UsblCalibration parent, IStationDataProvider stationDataProvider)
        {
            this.parent = parent;
            this.stationDataProvider = stationDataProvider;
            UpdateConfig(config);
        }

        public StationDataConfig Config { get; set; }

        /// <summary>
        /// Config is set before the brush, and the provider receives the same config last.
        /// </summary>
        public void UpdateConfig(StationDataConfig config)
        {
            this.Config = config;
            this.Brush = new System.Windows.Media.SolidColorBrush(config.Color);
            // Frozen so the brush can be read from threads other than the one that created it, as
            // WPF allows for frozen Freezable objects.
            this.Brush.Freeze();
            stationDataProvider.UpdateConfig(config);
        }

        #region Properties from config
        public bool IsUsed => Config.IsUsed;

        public int Id => Config.Id;

        public string Name => Config.Name;

        public string Description => Config.Description;

        public System.Windows.Media.Color Color => Config.Color;
        public System.Windows.Media.SolidColorBrush Brush
        {
            get => brush;
            private set
            {
                brush = value;
                NotifyOfPropertyChange(nameof(Brush));
            }
        }
        #endregion

        #region From Database
        /// <summary>
        /// This is filtered from the parent's epoch list on every call. It is not a cached copy.
        /// </summary>
        public IEnumerable<UsblEpoch> EpochsThisStation => parent.Epochs.Where(s => s.Station.Id == this.Config.Id);

        /// <summary>
        /// This is the count kept by LoadData, not a count of EpochsThisStation.
        /// </summary>
        public int NumberOfEpochs => epochCount;

        public DateTime? StartTime => stationDataProvider.StartTime;

        public DateTime? EndTime => stationDataProvider.EndTime;
        #endregion

        #region Methods

        #region Database
        /// <summary>
        /// The session id is added to the config only if it is not already there, so repeated calls
        /// leave no duplicates. The provider is told every time.
        /// </summary>
        public void SetActiveSession(int sessionId)
        {
            if (!Config.SessionId.Contains(sessionId))
            {
                Config.SessionId.Add(sessionId);
            }
            stationDataProvider.SetActiveSession(sessionId);
        }

        public async System.Threading.Tasks.Task ClearActiveSessionAsync()
        {
            await stationDataProvider.ClearActiveSessionAsync();
        }

        /// <summary>
        /// FirstLoad replaces the epoch count and RealtimeLoading adds to it. Any other option
        /// leaves the count unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task LoadData(IProgress<string> progress, System.Threading.CancellationToken cancellation, LoadDataOptions loadDataOption = LoadDataOptions.RealtimeLoading)
        {
            int count = await stationDataProvider.LoadData(progress, cancellation, loadDataOption);
            if (loadDataOption == LoadDataOptions.FirstLoad)
            {
                this.epochCount = count;
            }
            else if (loadDataOption == LoadDataOptions.RealtimeLoading)
            {
                this.epochCount += count;
            }
            // Listeners are only notified when the provider reported at least one record.
            if (count > 0)
            {
                this.NotifyNewData();
            }
        }

        #region NewData
        public event EventHandler<EventArgs> NewData;
        public void NotifyNewData()
        {
            NewData?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #endregion

        #endregion
    }

    /// <summary>
    /// Quadrant choices for one station. A new instance starts with only Q1 selected.
    /// </summary>
    public class StationHeading
    {
        public StationHeading()
        {
            this.Q1 = true;
        }

        public string Name { get; set; }
        public bool Q1 { get; set; }
        public bool Q2 { get; set; }
        public bool Q3 { get; set; }
        public bool Q4 { get; set; }
        public bool OccupyingQ1 { get; set; }
        public bool OccupyingQ2 { get; set; }
        public bool OccupyingQ3 { get; set; }
        public bool OccupyingQ4 { get; set; }
    }
}
