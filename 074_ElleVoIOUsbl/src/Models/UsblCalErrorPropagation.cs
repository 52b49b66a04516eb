/*
 * Transforms a USBL observation into a rotated, scaled frame and estimates the resulting standard
 * deviations. UsblCalc subtracts an offset from the observation, multiplies by a scale factor and
 * rotates by roll, pitch and negated heading; PropagateUSblCalcErrors repeats the same set-up and,
 * per axis, sums each input variance times the square of a coefficient built from the same angles
 * and differences. Both negate Z on the way in, and UsblCalc negates it again on the way out, so
 * callers pass and receive Z in one sign convention. The two methods share no state and can be
 * called in either order.
 */
#region using Directives

using System;


using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

#endregion


namespace ElleVo.IO.Usbl.Models
{
    /// <summary>
    /// Implements the equations described in the paper titled 
    /// "Error Analysis of USBL Tracking Systems" dated 2 Aug 2017. The calc
    /// function is an implementation of the section titled "A Simple Comparison".
    /// </summary>



    public static class UsblCalErrorPropagation
    {
        /// <summary>
        /// Extension on double, called in plain static form in the expressions below.
        /// </summary>
        private static double Squared(this double value) => value * value;

        public static Engineering3D UsblCalc(Engineering3D obs, Engineering3D os, double s, Angle pitch,
            Angle roll, Angle heading)
        {
            // Heading enters the rotation with its sign reversed: heading 90° gives h = -1 and hc
            // = 0, so with zero pitch and roll, differences dx = 9 and dy = 5 come out as x = -5
            // and y = 9.
            Angle hdg = heading.Multiply(-1);
            // Only Z is negated; X and Y of the observation are used as given, while the offset os
            // is used entirely as given.
            Engineering3D reobs = new Engineering3D(obs.X, obs.Y, obs.Z.Inverse());
            var r = Math.Sin(roll.Radians);
            var rc = Math.Cos(roll.Radians);
            var p = Math.Sin(pitch.Radians);
            var pc = Math.Cos(pitch.Radians);
            var h = Math.Sin(hdg.Radians);
            var hc = Math.Cos(hdg.Radians);

            var x0 = os.X.Metres;
            var y0 = os.Y.Metres;
            var z0 = os.Z.Metres;
            var x1 = reobs.X.Metres;
            var y1 = reobs.Y.Metres;
            var z1 = reobs.Z.Metres;

            // Each axis is one row of the combined rotation applied to s times (observation minus
            // offset); with all angles zero this reduces to x = s·dx, y = s·dy and z = s·dz.
            var x = (hc * pc * r - h * p) * s * (z1 - z0) + (hc * p * r + h * pc) * s * (y1 - y0) + hc * rc * s * (x1 - x0);
            var y = (-h * pc * r - hc * p) * s * (z1 - z0) + (hc * pc - h * p * r) * s * (y1 - y0) - h * rc * s * (x1 - x0);
            var z = pc * rc * s * (z1 - z0) + p * rc * s * (y1 - y0) - r * s * (x1 - x0);

            // Z is negated back so the result uses the same vertical sign as the input obs.
            return new Engineering3D(Length.FromMetres(x), Length.FromMetres(y),
                Length.FromMetres(z).Inverse());
        }

        public static Engineering3D PropagateUSblCalcErrors(Engineering3D obs, Engineering3D os, double s,
            Angle pitch, Angle roll, Angle heading, Engineering3D sigmaObs, Engineering3D sigmaOffsets, double sigmaScale,
            Angle sigmaPitch, Angle sigmaRoll, Angle sigmaHeading)
        {
            // Angles, offsets and the Z negation match UsblCalc exactly, so the coefficients below
            // are evaluated at the same point as its result.
            var hdg =  heading.Multiply(-1);

            Engineering3D reobs = new Engineering3D(obs.X, obs.Y, obs.Z.Inverse());

            var r = Math.Sin(roll.Radians);
            var rc = Math.Cos(roll.Radians);
            var p = Math.Sin(pitch.Radians);
            var pc = Math.Cos(pitch.Radians);
            var h = Math.Sin(hdg.Radians);
            var hc = Math.Cos(hdg.Radians);

            var x0 = os.X.Metres;
            var y0 = os.Y.Metres;
            var z0 = os.Z.Metres;
            var x1 = reobs.X.Metres;
            var y1 = reobs.Y.Metres;
            var z1 = reobs.Z.Metres;

            // The inputs are sigmas and squaring turns them into variances; angle sigmas are taken
            // in radians.
            var sx02 = Squared(sigmaOffsets.X.Metres);
            var sy02 = Squared(sigmaOffsets.Y.Metres);
            var sz02 = Squared(sigmaOffsets.Z.Metres);
            var ss2 = Squared(sigmaScale);
            var sx12 = Squared(sigmaObs.X.Metres);
            var sy12 = Squared(sigmaObs.Y.Metres);
            var sz12 = Squared(sigmaObs.Z.Metres);
            var sp2 = Squared(sigmaPitch.Radians);
            var sr2 = Squared(sigmaRoll.Radians);
            var sh2 = Squared(sigmaHeading.Radians);

            // X variance: pitch, heading, roll and scale terms, then offset and observation terms
            // for each axis. With zero angles and s = 1 it reduces to sh²·dy² + sr²·dz² + ss²·dx²
            // + sx0² + sx1²; e.g. only sigmaObs.X = 0.3 and sigmaOffsets.X = 0.4 gives sqrt(0.09 +
            // 0.16) = 0.5 m.
            var sx = sp2 * Squared((-hc * p * r - h * pc) * s * (z1 - z0) + (hc * pc * r - h * p) * s * (y1 - y0)) +
                sh2 * Squared((-h * pc * r - hc * p) * s * (z1 - z0)
                    + (hc * pc - h * p * r) * s * (y1 - y0) - h * rc * s * (x1 - x0)) +
                sr2 * Squared(hc * pc * rc * s * (z1 - z0) + hc * p * rc * s * (y1 - y0) - hc * r * s * (x1 - x0)) +
                ss2 * Squared((hc * pc * r - h * p) * (z1 - z0) + (hc * p * r + h * pc) * (y1 - y0) + hc * rc * (x1 - x0)) +
                Squared(hc * pc * r - h * p) * Squared(s) * sz02 +
                Squared(hc * pc * r - h * p) * Squared(s) * sz12 +
                Squared(hc * p * r + h * pc) * Squared(s) * sy02 +
                Squared(hc * p * r + h * pc) * Squared(s) * sy12 +
                Squared(hc) * Squared(rc) * Squared(s) * sx02 +
                Squared(hc) * Squared(rc) * Squared(s) * sx12;
            
            var sy = sp2 * Squared((h * p * r - hc * pc) * s * (z1 - z0) + (-h * pc * r - hc * p) * s * (y1 - y0)) +
                sh2 * Squared((h * p - hc * pc * r) * s * (z1 - z0) +
                    (-hc * p * r - h * pc) * s * (y1 - y0) - hc * rc * s * (x1 - x0)) +
                sr2 * Squared(-h * pc * rc * s * (z1 - z0) - h * p * rc * s * (y1 - y0) + h * r * s * (x1 - x0)) +
                ss2 * Squared((-h * pc * r - hc * p) * (z1 - z0) + (hc * pc - h * p * r) * (y1 - y0) - h * rc * (x1 - x0)) +
                Squared(-h * pc * r - hc * p) * Squared(s) * sz02 +
                Squared(-h * pc * r - hc * p) * Squared(s) * sz12 +
                Squared(hc * pc - h * p * r) * Squared(s) * sy02 +
                Squared(hc * pc - h * p * r) * Squared(s) * sy12 +
                Squared(h) * Squared(rc) * Squared(s) * sx02 +
                Squared(h) * Squared(rc) * Squared(s) * sx12;

            // The Z sum has no heading term, matching the z formula in UsblCalc, which contains no
            // h or hc.
            var sz = sr2 * Squared(-pc * r * s * (z1 - z0) - p * r * s * (y1 - y0) - rc * s * (x1 - x0)) +
                sp2 * Squared(pc * rc * s * (y1 - y0) - p * rc * s * (z1 - z0)) +
                ss2 * Squared(pc * rc * (z1 - z0) + p * rc * (y1 - y0) - r * (x1 - x0)) +
                Squared(pc) * Squared(rc) * Squared(s) * sz02 +
                Squared(pc) * Squared(rc) * Squared(s) * sz12 +
                Squared(p) * Squared(rc) * Squared(s) * sy02 +
                Squared(p) * Squared(rc) * Squared(s) * sy12 +
                Squared(r) * Squared(s) * sx02 +
                Squared(r) * Squared(s) * sx12;
            // Each variance sum is returned as its square root, a standard deviation in metres;
            // every term is a product of squares, so the sums are non-negative.
            return new Engineering3D(Length.FromMetres(sx).SquareRoot(), Length.FromMetres(sy).SquareRoot(),
                Length.FromMetres(sz).SquareRoot());
        }
    }
}
