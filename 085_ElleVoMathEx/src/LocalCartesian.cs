/*
 * Converts between geographic positions and a local Cartesian frame fixed at one origin point on a
 * given ellipsoid, optionally turned by a rotation angle about the frame's third axis. Init
 * converts the origin to geocentric coordinates and builds the forward matrix Rem and the reverse
 * matrix Rme. Forward subtracts the geocentric origin and applies Rem; Reverse applies Rme, adds
 * the origin back and converts to geographic.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.MathEx
{
    public class LocalCartesian
    {
        public Geographic3D Geographic3DOrigin { get; private set; }
        public Angle RotationAngle { get; private set; }
        public Geocentric GeocentricOrigin { get; private set; }
        public IGeographic3DToGeocentric Ellipsoid { get; }

        public Matrix<double> Rem { get; private set; }
        public Matrix<double> Rme { get; private set; }

        public LocalCartesian(Geographic3D origin, Angle rotationAngle, IGeographic3DToGeocentric ellipsoid)
        {
            Geographic3DOrigin = origin;
            RotationAngle = rotationAngle;
            Ellipsoid = ellipsoid;
            Init();
        }

        public LocalCartesian(Geographic3D origin, IGeographic3DToGeocentric ellipsoid)
            : this(origin, Angle.Empty, ellipsoid) { }

        public void Reset(Geographic3D origin, Angle rotationAngle)
        {
            // Returning early keeps the cached matrices and geocentric origin when nothing
            // changed; the ellipsoid is fixed at construction, so it is not compared.
            if (Geographic3DOrigin.Equals(origin) && RotationAngle.Equals(rotationAngle))
            {
                return;
            }

            Geographic3DOrigin = origin;
            RotationAngle = rotationAngle;
            Init();
        }

        private void Init()
        {
            GeocentricOrigin = Ellipsoid.ToGeocentric(Geographic3DOrigin);
            // Rem is built from three rotations (the rightmost factor applies first): a third-axis
            // rotation by 90° plus longitude, then a first-axis rotation by 90° minus latitude,
            // then a third-axis rotation by the negated RotationAngle.
            var r1Gem = Rotation.R1(Angle.FromDegrees( 90.0  - Geographic3DOrigin.Lat.DecimalDegrees));
            var r3Gem = Rotation.R3(Angle.FromDegrees( 90.0  + Geographic3DOrigin.Lon.DecimalDegrees));
            var r3EL  = Rotation.R3(RotationAngle.Inverse());
            Rem = r3EL * r1Gem * r3Gem;

            // Rme multiplies the same three rotations with negated angles in reverse order, which
            // is the inverse of Rem when each factor is an axis rotation, so Reverse undoes
            // Forward.
            r3Gem = Rotation.R3(Angle.FromDegrees(-90.0 - Geographic3DOrigin.Lon.DecimalDegrees));
            r1Gem = Rotation.R1(Angle.FromDegrees(-90.0 + Geographic3DOrigin.Lat.DecimalDegrees));
            r3EL  = Rotation.R3(RotationAngle);
            Rme = r3Gem * r1Gem * r3EL;
        }

        public Engineering3D Forward(Geographic3D value)
        {
            return ForwardVector(value).ToEngineering3D();
        }

        public Engineering3D Forward(Geographic2D value)
        {
            // A 2D position gets Length.Empty as its height before the same conversion.
            return ForwardVector(new Geographic3D(value.Lat, value.Lon, Length.Empty)).ToEngineering3D();
        }

        internal Vector<double> ForwardVector(Geographic3D value)
        {
            var g = Ellipsoid.ToGeocentric(value);
            return Rem.Multiply(Vector<double>.Build.Dense(new[]
            {
                g.X.Metres-GeocentricOrigin.X.Metres, 
                g.Y.Metres-GeocentricOrigin.Y.Metres, 
                g.Z.Metres-GeocentricOrigin.Z.Metres
            }));
        }

        public Geographic3D Reverse(Vector<double> value)
        {
            var result = Rme.Multiply(value);
            var result2 = Ellipsoid.ToGeographic3D(new Geocentric(
                Length.FromMetres(result[0])+GeocentricOrigin.X,
                Length.FromMetres(result[1])+GeocentricOrigin.Y,
                Length.FromMetres(result[2])+GeocentricOrigin.Z)
            );
            // The result is labelled with the origin's CrsCode rather than anything the ellipsoid
            // conversion set.
            result2.CrsCode = Geographic3DOrigin.CrsCode;
            return result2;
        }

        public Geographic3D Reverse(double[] values)
        {
            return Reverse(Vector<double>.Build.DenseOfArray(values));
        }

        public Geographic3D Reverse(Engineering3D value)
        {
            return Reverse(value.ToVector());
        }

        public Angle ToLocalAzimuth(Angle globalAzimuth)
        {
            // Example: with RotationAngle 30°, a global azimuth of 10° gives −20°, which
            // NormalizePositive maps into its positive range; with Angle.Empty the input is
            // returned without normalising.
            return RotationAngle != Angle.Empty ? (globalAzimuth - RotationAngle).NormalizePositive() : globalAzimuth;
        }

        public Angle ToGlobalAzimuth(Angle localAzimuth)
        {
            return RotationAngle != Angle.Empty ? (localAzimuth + RotationAngle).NormalizePositive() : localAzimuth;
        }
    }
}
