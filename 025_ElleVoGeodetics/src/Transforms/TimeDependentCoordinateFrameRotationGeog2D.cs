/*
 * Applies the geocentric time-dependent frame rotation to latitude/longitude pairs by wrapping
 * each point. The point is lifted to a 3D geographic point with no height set, converted to
 * geocentric X, Y, Z on one ellipsoid, transformed by the parent class, converted back on the
 * other ellipsoid, and its height is dropped. Forward goes from the source ellipsoid to the target
 * one and Reverse the other way, using two converters built in the database constructor from
 * CoordOp's ellipsoids.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Conversions;
using System;
using System.Linq;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Implementation of 1057 - Time-dependent Coordinate Frame rotation (geog2D domain)
    /// Based on the geocentric equivalent with conversions of the points wrapping the parent
    /// </summary>
    public class TimeDependentCoordinateFrameRotationGeog2D : TimeDependentCoordinateFrameRotation
    {
        /// <summary>
        /// Converter on the source ellipsoid: used to leave the source side in Forward and to
        /// return to it in Reverse.
        /// </summary>
        private readonly GeographicGeocentric sourceGeogToGeocent;
        private readonly GeographicGeocentric targetGeogToGeocent;




        public TimeDependentCoordinateFrameRotationGeog2D(int coordOpCode) : base(coordOpCode) 
        {
            // Overrides the code set by the base constructor, which runs first.
            this.coord_op_method_code = 1057;
        }
        public TimeDependentCoordinateFrameRotationGeog2D(EPSGModel.epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation) 
        {
            // Method code is taken from the database record instead of a fixed value.
            coord_op_method_code = epsgCoordOpMethod.coord_op_method_code;

            sourceGeogToGeocent = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid };
            targetGeogToGeocent = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid };

        }


        #region Section for point conversions

        /// <summary>
        /// Convert coordinate from source to target
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D pt = value as Geographic2D;

            // Height is not set, so it keeps whatever default Geographic3D gives, and that height
            // enters the geocentric conversion.
            Geographic3D pt3D = new Geographic3D()
            {
                Lat = pt.Lat,
                Lon = pt.Lon
            };
            
            Geocentric pt3DGeocent = sourceGeogToGeocent.Forward(pt3D) as Geocentric;
            Geocentric pt3DGeocentXformed = base.Forward(pt3DGeocent) as Geocentric;
            Geographic3D retval = targetGeogToGeocent.Reverse(pt3DGeocentXformed) as Geographic3D;

            // Any height produced by the transform is discarded.
            return new Geographic2D()
            {
                Lat = retval.Lat,
                Lon = retval.Lon,
            };
        }


        /// <summary>
        /// Convert coordinate from target to source
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Coordinate Reverse(Coordinate value)
        {
            Geographic2D pt = value as Geographic2D;

            Geographic3D pt3D = new Geographic3D()
            {
                Lat = pt.Lat,
                Lon = pt.Lon
            };

            // Starts on the target ellipsoid and ends on the source one, mirroring Forward.
            Geocentric pt3DGeocent = targetGeogToGeocent.Forward(pt3D) as Geocentric;
            Geocentric pt3DGeocentXformed = base.Reverse(pt3DGeocent) as Geocentric;
            Geographic3D retval = sourceGeogToGeocent.Reverse(pt3DGeocentXformed) as Geographic3D;

            return new Geographic2D()
            {
                Lat = retval.Lat,
                Lon = retval.Lon,
            };
        }   
        #endregion Section for point conversions
    }
}
