using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Conversions;
using ElleVo.EPSGModel;
using System;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Coordinate frame rotation in geographic 3D coordinate system.
    /// Internally uses CoordinateFrame Geocentric class to do the coordinate transformation.
    /// </summary>
    public class CoordinateFrameRotationGeog3D : CoordinateFrameRotation
    {
        private GeographicGeocentric sourceGeogToGeocent;
        private GeographicGeocentric targetGeogToGeocent;
        /// <summary>
        /// internal constructor for geog3D based coordinate frame rotation used in EPSG codes 1033.
        /// </summary>
        /// <param name="epsgCoordOpMethod">coordinate transformation method from EPSG database.</param>
        /// <param name="coordOperation">corresponding cooordinate  transformation for this method.</param>
        public CoordinateFrameRotationGeog3D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation) 
        {
            this.coord_op_method_code = 1033;
            // The source converter takes coordOperation from the parameter while the target one
            // uses this.CoordOp; both must refer to the same operation for a round trip to be
            // consistent.
            sourceGeogToGeocent = new GeographicGeocentric { CoordOp = coordOperation, Ellipsoid = coordOperation.SourceEllipsoid };
            targetGeogToGeocent = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.TargetEllipsoid };
        }

        #region Overrides from CoordinateFrameRotation

        /// <summary>
        /// forward coordinate transformation.
        /// </summary>
        /// <param name="value">input coordinate.</param>
        /// <returns>output transformed coordinate.</returns>
        public override Coordinate Forward(Coordinate value)
        {
            // convert from geog3D to geocentric
            Geographic3D inGeog3D = value as Geographic3D;

            // The input must be Geographic3D; the height is carried through the geocentric step,
            // so both the input and output heights are ellipsoidal heights.
            Geocentric toGeocent = sourceGeogToGeocent.Forward(inGeog3D) as Geocentric;
            // do the geocentric transform
            Geocentric tranGeocent = base.Forward(toGeocent) as Geocentric;

            // convert to geodetic
            Geographic3D toGeog3D = targetGeogToGeocent.Reverse(tranGeocent) as Geographic3D;
            return toGeog3D;
        }

        /// <summary>
        /// reverse transform.
        /// </summary>
        /// <param name="value">forward transformed coordinate.</param>
        /// <returns>input coordinate back.</returns>
        public override Coordinate Reverse(Coordinate value)
        {
            // convert from geog3D to geocentric
            Geographic3D inGeog3D = value as Geographic3D;
            // Reverse starts on the target ellipsoid and ends on the source ellipsoid, the mirror
            // of Forward.
            Geocentric toGeocent = targetGeogToGeocent.Forward(inGeog3D) as Geocentric;

            // do the geocentric transform
            Geocentric tranGeocent = base.Reverse(toGeocent) as Geocentric;

            // convert to geodetic
            Geographic3D toGeog3D = sourceGeogToGeocent.Reverse(tranGeocent) as Geographic3D;

            return toGeog3D;
        }
        #endregion
    }
}
