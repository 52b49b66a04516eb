using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;
using System;
using System.Linq;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Coordinate frame rotation in geographic 2D coordinate system.
    /// Internally uses CoordinateFrame Geocentric class to do the coordinate transformation.
    /// </summary>
    public sealed class CoordinateFrameRotationGeog2D : CoordinateFrameRotation
    {
        private GeographicGeocentric sourceGeogToGeocent;
        private GeographicGeocentric targetGeogToGeocent;

        /// <summary>
        /// internal constructor for geog2D based coordinate frame rotation used in EPSG codes 9607.
        /// </summary>
        /// <param name="epsgCoordOpMethod">coordinate transformation method from EPSG database.</param>
        /// <param name="coordOperation">corresponding cooordinate  transformation for this method.</param>
        public CoordinateFrameRotationGeog2D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation) 
        {
            this.coord_op_method_code = 9607;   // EPSG.DB: Coordinate frame rotation (geog2D domain)
            // Init only creates the geographic/geocentric converters when CoordOp is set; the
            // constructor taking only a code leaves them null, and Forward or Reverse then throws.
            this.Init();
        }

        /// <summary>
        /// constructor available for creating transforms when no coordinate operation instance exists from EPSG database.
        /// </summary>
        /// <param name="coordOpCode">to be used as code for the corresponding transformations (including conversions).
        /// </param>
        public CoordinateFrameRotationGeog2D(int coordOpCode) : base(coordOpCode)
        {
            this.coord_op_method_code = 9607;   // EPSG.DB: Coordinate frame rotation (geog2D domain)
            this.Init();
        }

        /// <summary>
        /// init.
        /// </summary>
        public override bool Init()
        {
            if (this.CoordOp != null)
            {
                // Each side uses its own ellipsoid: source ellipsoid to go in, target ellipsoid to
                // come out, since the two frames may sit on different ellipsoids.
                sourceGeogToGeocent = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.SourceEllipsoid };
                targetGeogToGeocent = new GeographicGeocentric { CoordOp = this.CoordOp, Ellipsoid = this.CoordOp.TargetEllipsoid };
            }
            return true;
        }
        #region Overrides from CoordinateFrameRotation

        /// <summary>
        /// forward coordinate transformation.
        /// </summary>
        /// <param name="value">input coordinate.</param>
        /// <returns>output transformed coordinate.</returns>
        public override Coordinate Forward(Coordinate value)
        {
            // convert from geog2D on source UoM to geog3D, then to geocentric

            Geographic3D inGeog3D = new Geographic3D(value as Geographic2D, Length.Empty);

            // Input height is set to Length.Empty, so the 2D point is treated as lying on the
            // source ellipsoid; the height produced on the target side is discarded.
            Geocentric toGeocent = sourceGeogToGeocent.Forward(inGeog3D) as Geocentric;

            // do the geocentric transform
            Geocentric tranGeocent = base.Forward(toGeocent) as Geocentric;

            // convert to geodetic
            Geographic3D toGeog3D = targetGeogToGeocent.Reverse(tranGeocent) as Geographic3D;
            // Only latitude and longitude are kept; the height change caused by the shift is
            // dropped to keep the result 2D.
            Geographic2D toGeog2D = new Geographic2D { Lat = toGeog3D.Lat, Lon = toGeog3D.Lon };

            return toGeog2D;
        }

        /// <summary>
        /// reverse transform.
        /// </summary>
        /// <param name="value">forward transformed coordinate.</param>
        /// <returns>input coordinate back.</returns>
        public override Coordinate Reverse(Coordinate value)
        {
            // convert from geog2D on target UoM to geog3D, then to geocentric

            Geographic3D inGeog3D = new Geographic3D(value as Geographic2D, Length.Empty);

            // Reverse swaps the converters: the input belongs to the target frame, and the result
            // is returned on the source ellipsoid.
            Geocentric toGeocent =  targetGeogToGeocent.Forward(inGeog3D) as Geocentric;

            // do the geocentric transform
            Geocentric tranGeocent = base.Reverse(toGeocent) as Geocentric;

            // convert to geodetic
            Geographic3D toGeog3D = sourceGeogToGeocent.Reverse(tranGeocent) as Geographic3D;
            Geographic2D toGeog2D = new Geographic2D { Lat = toGeog3D.Lat, Lon = toGeog3D.Lon};

            return toGeog2D;
        }
        #endregion
    }
}
