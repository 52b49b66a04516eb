using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Internal implemntation of geocentric translation transformation.
    /// </summary>
    public class GeocentricTranslation : CoordinateOperationMethod
    {
        Length dX;
        Length dY;
        Length dZ;
 
        /// <summary>
        /// internal constructor for geocentric translation based coordinate transforms for EPSG codes 1031.
        /// </summary>
        /// <param name="epsgCoordOpMethod">coordinate transformation method from EPSG database.</param>
        /// <param name="coordOperation">corresponding cooordinate  transformation for this method.</param>
        public GeocentricTranslation(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation) 
        {
            this.coord_op_method_code = 1031;
            // Only the first three parameters are read, in the order dX, dY, dZ; the list must
            // hold at least three entries with values and units.
            this.dX = Length.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            this.dY = Length.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            this.dZ = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
        }

        #region Overrides from CoordinateOperationMethod

        /// <summary>
        /// forward coordinate transformation.
        /// </summary>
        /// <param name="value">input coordinate.</param>
        /// <returns>output transformed coordinate.</returns>
        public override Coordinate Forward(Coordinate value)
        {
            Geocentric inGeocentric = value as Geocentric;
            // A pure translation is exactly invertible, so Reverse(Forward(p)) returns p up to
            // floating-point rounding.
            Geocentric outGeo = new Geocentric { X = inGeocentric.X + dX, Y = inGeocentric.Y + dY, Z = inGeocentric.Z + dZ };
            return outGeo;
        }

        /// <summary>
        /// reverse transform.
        /// </summary>
        /// <param name="value">forward transformed coordinate.</param>
        /// <returns>input coordinate back.</returns>
        public override Coordinate Reverse(Coordinate value)
        {
            Geocentric inGeocentric = value as Geocentric;
            Geocentric outGeo = new Geocentric { X = inGeocentric.X - dX, Y = inGeocentric.Y - dY, Z = inGeocentric.Z - dZ };
            return outGeo;
        }

        #endregion
    }

    #region 2D and 3D Transformations
    /// <summary>
    /// geocentric translation transformation in geog 2D coordinate system.
    /// </summary>
    public class GeocentricTranslationGeog2D : GeocentricTranslation
    {
        GeographicGeocentric sourceGeogToGeocent;
        GeographicGeocentric targetGeogToGeocent;

        /// <summary>
        /// internal constructor for geocentric translation based coordinate transforms for only EPSG codes 9603
        /// </summary>
        /// <param name="epsgCoordOpMethod">coordinate transformation method from EPSG database.</param>
        /// <param name="coordOperation">corresponding cooordinate  transformation for this method.</param>
        public GeocentricTranslationGeog2D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            // The converters are built from this.CoordOp in the constructor, so the operation must
            // already be set by the base constructor or this line throws.
            this.coord_op_method_code = 9603;
            sourceGeogToGeocent = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.SourceEllipsoid };
            targetGeogToGeocent = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.TargetEllipsoid };
        }

        #region Overrides from GeocentricTranslation

        /// <summary>
        /// forward coordinate transformation.
        /// </summary>
        /// <param name="value">input coordinate.</param>
        /// <returns>output transformed coordinate.</returns>
        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D inGeog2D = value as Geographic2D;
            // Height is left at its default, placing the point on the source ellipsoid; a 2D input
            // that is not Geographic2D makes inGeog2D null and throws here.
            Geographic3D inGeog3D = new Geographic3D { Lat = inGeog2D.Lat, Lon = inGeog2D.Lon };

            // convert to geocentric
            Geocentric toGeocent = sourceGeogToGeocent.Forward(inGeog3D) as Geocentric;

            // do the geocentric transform
            Geocentric tranGeocent = base.Forward(toGeocent) as Geocentric;

            // convert to geodetic
            Geographic3D toGeog3D = targetGeogToGeocent.Reverse(tranGeocent) as Geographic3D;
            // The height obtained after the shift is discarded so the output stays 2D.
            Geographic2D toGeog2D =  new Geographic2D { Lat = toGeog3D.Lat, Lon = toGeog3D.Lon};
            return toGeog2D;
        }

        /// <summary>
        /// reverse transform.
        /// </summary>
        /// <param name="value">forward transformed coordinate.</param>
        /// <returns>input coordinate back.</returns>
        public override Coordinate Reverse(Coordinate value)
        {
            // Reverse converts on the target ellipsoid first and finishes on the source ellipsoid.
            Geographic2D inGeog2D = value as Geographic2D;
            Geographic3D inGeog3D = new Geographic3D { Lat = inGeog2D.Lat, Lon = inGeog2D.Lon };
            // convert to geocentric
            Geocentric toGeocent = targetGeogToGeocent.Forward(inGeog3D) as Geocentric;

            // do the geocentric transform
            Geocentric tranGeocent = base.Reverse(toGeocent) as Geocentric;

            // convert to geodetic
            Geographic3D toGeog3D = sourceGeogToGeocent.Reverse(tranGeocent) as Geographic3D;
            Geographic2D toGeog2D = new Geographic2D { Lat = toGeog3D.Lat, Lon = toGeog3D.Lon};
            return toGeog2D;
        }
        #endregion
    }

    /// <summary>
    /// Geocentric translation based coordinate transforms in Geog 3D coordinate system.
    /// </summary>
    public class GeocentricTranslationGeog3D : GeocentricTranslation
    {
        GeographicGeocentric sourceGeogToGeocent;
        GeographicGeocentric targetGeogToGeocent;
        public GeocentricTranslationGeog3D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            // Both converters are created once here and then reused by Forward for every point.
            this.coord_op_method_code = 1035;
            sourceGeogToGeocent = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.SourceEllipsoid };
            targetGeogToGeocent = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.TargetEllipsoid };
        }

        #region Overrides from GeocentricTranslation

        /// <summary>
        /// forward coordinate transformation.
        /// </summary>
        /// <param name="value">input coordinate.</param>
        /// <returns>output transformed coordinate.</returns>
        public override Coordinate Forward(Coordinate value)
        {
            Geographic3D inGeog3D = value as Geographic3D;

            // convert to geocentric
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
            Geographic3D inGeog3D = value as Geographic3D;
           
            // convert to geocentric
            Geocentric toGeocent = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.TargetEllipsoid }.Forward(inGeog3D) as Geocentric;

            // do the geocentric transform
            Geocentric tranGeocent = base.Reverse(toGeocent) as Geocentric;

            // convert to geodetic
            Geographic3D toGeog3D = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.SourceEllipsoid }.Reverse(tranGeocent) as Geographic3D;
            
            return toGeog3D;
        }
        #endregion
    }
    #endregion
}
