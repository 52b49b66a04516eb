/*
 * Transfers the motion of a rigid body's reference origin to another point on the same body, given
 * the lever arm from the origin to that point. Each method takes the unit-typed quantities down to
 * plain SI doubles in WPF Vector3D values, then applies the cross-product relations and wraps the
 * results back into unit types. The methods share no state and can be called in any order. No
 * frame rotation is done, so all inputs must be in one frame.
 */
using System.Windows.Media.Media3D;
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;

namespace ElleVo.Common
{
    public static class RigidBody
    {
        /// <summary>
        /// Computes both the point's velocity and its acceleration in one pass, reusing ω×L for
        /// both. The formulas have no Coriolis term, so the point is treated as fixed on the body.
        /// </summary>
        public static void SolveGeneralMotion(
            LinearVelocity3D     vOrigin,
            LinearAcceleration3D aOrigin,
            Engineering3D        leverArm,
            AngularVelocity3D    omegaBody,
            AngularAcceleration3D alphaBody,
            out LinearVelocity3D     vPoint,
            out LinearAcceleration3D aPoint)
        {
            // The components are read in metres, m/s, m/s², rad/s and rad/s², so the results come
            // out in SI units without any scale factors.
            var L     = new Vector3D(leverArm.X.Metres,  leverArm.Y.Metres,  leverArm.Z.Metres);
            var v0    = new Vector3D(
                vOrigin.X.MetresPerSecond,
                vOrigin.Y.MetresPerSecond,
                vOrigin.Z.MetresPerSecond);
            var a0    = new Vector3D(
                aOrigin.X.MetresPerSecond2,
                aOrigin.Y.MetresPerSecond2,
                aOrigin.Z.MetresPerSecond2);
            var omega = new Vector3D(
                omegaBody.X.RadiansPerSecond,
                omegaBody.Y.RadiansPerSecond,
                omegaBody.Z.RadiansPerSecond);
            var alpha = new Vector3D(
                alphaBody.X.RadiansPerSecond2,
                alphaBody.Y.RadiansPerSecond2,
                alphaBody.Z.RadiansPerSecond2);

            // ω×L
            var wCrossL = Vector3D.CrossProduct(omega, L);
            // α×L
            var aCrossL = Vector3D.CrossProduct(alpha, L);
            // ω×(ω×L)
            var wCrossWcrossL = Vector3D.CrossProduct(omega, wCrossL);

            // vP = vO + ω×L
            var vRes = v0 + wCrossL;
            // aP = aO + α×L + ω×(ω×L)
            var aRes = a0 + aCrossL + wCrossWcrossL;

            // Example: ω=(0,0,2) rad/s and L=(1,0,0) m give ω×L=(0,2,0) m/s and ω×(ω×L)=(-4,0,0)
            // m/s², which points back toward the rotation axis.
            vPoint = new LinearVelocity3D(
                Speed.FromMetersPerSecond(vRes.X),
                Speed.FromMetersPerSecond(vRes.Y),
                Speed.FromMetersPerSecond(vRes.Z));

            aPoint = new LinearAcceleration3D(
                LinearAcceleration.FromMetresPerSecond2(aRes.X),
                LinearAcceleration.FromMetresPerSecond2(aRes.Y),
                LinearAcceleration.FromMetresPerSecond2(aRes.Z));
        }

        /// <summary>
        /// Gives the same velocity as the combined method when only ω is known.
        /// </summary>
        public static LinearVelocity3D SolveGeneralMotionLinearVelocity(
            LinearVelocity3D vOrigin,
            Engineering3D leverArm,
            AngularVelocity3D omegaBody)
        {
            var L = new Vector3D(leverArm.X.Metres, leverArm.Y.Metres, leverArm.Z.Metres);
            var v0 = new Vector3D(
                vOrigin.X.MetresPerSecond,
                vOrigin.Y.MetresPerSecond,
                vOrigin.Z.MetresPerSecond);
            var omega = new Vector3D(
                omegaBody.X.RadiansPerSecond,
                omegaBody.Y.RadiansPerSecond,
                omegaBody.Z.RadiansPerSecond);

            // Operand order matters: ω×L, not L×ω, which would flip the sign.
            var vRes = v0 + Vector3D.CrossProduct(omega, L);
            return new LinearVelocity3D(
                Speed.FromMetersPerSecond(vRes.X),
                Speed.FromMetersPerSecond(vRes.Y),
                Speed.FromMetersPerSecond(vRes.Z));
        }

        /// <summary>
        /// Differs from the combined overload only by its parameter list, and returns only the
        /// acceleration.
        /// </summary>
        public static LinearAcceleration3D SolveGeneralMotion(
            LinearAcceleration3D aOrigin,
            Engineering3D leverArm,
            AngularVelocity3D omegaBody,
            AngularAcceleration3D alphaBody)
        {
            var L = new Vector3D(leverArm.X.Metres, leverArm.Y.Metres, leverArm.Z.Metres);
            var a0 = new Vector3D(
                aOrigin.X.MetresPerSecond2,
                aOrigin.Y.MetresPerSecond2,
                aOrigin.Z.MetresPerSecond2);
            var omega = new Vector3D(
                omegaBody.X.RadiansPerSecond,
                omegaBody.Y.RadiansPerSecond,
                omegaBody.Z.RadiansPerSecond);
            var alpha = new Vector3D(
                alphaBody.X.RadiansPerSecond2,
                alphaBody.Y.RadiansPerSecond2,
                alphaBody.Z.RadiansPerSecond2);

            var aCrossL = Vector3D.CrossProduct(alpha, L);
            // The inner product ω×L is computed here rather than reused, because no velocity is
            // produced.
            var wCrossWcrossL = Vector3D.CrossProduct(omega, Vector3D.CrossProduct(omega, L));
            var aRes = a0 + aCrossL + wCrossWcrossL;
            return new LinearAcceleration3D(
                LinearAcceleration.FromMetresPerSecond2(aRes.X),
                LinearAcceleration.FromMetresPerSecond2(aRes.Y),
                LinearAcceleration.FromMetresPerSecond2(aRes.Z));
        }
    }
}
