/*
 * Converts between geographic latitude and longitude and projected easting and northing on a
 * Lambert conic with two standard parallels. It keeps its six settings in two mirrored forms:
 * typed properties and an indexed ParameterList. The first constructor starts from fixed defaults
 * and builds the list from the properties. The other two constructors read the properties from a
 * list the base class fills, by index, in this order: origin latitude, central meridian, first
 * parallel, second parallel, false easting, false northing. Forward and Reverse share the
 * constants e, sinPhi0, K and Rb, which ComputeZoneConstants caches on first use. Both compute in
 * metres, and Forward returns its results in the false-origin units.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElleVo.Geodetics.Conversions
{
    public class LambertTwoStandardParallels : MapProjection
    {
        /// <summary>
        /// Builds the projection from built-in defaults instead of stored parameters; coordOpCode
        /// only feeds the generated parameter records.
        /// </summary>
        public LambertTwoStandardParallels(int coordOpCode)
        {
            coord_op_method_code = 9802;

            coord_op_method_name = "User Lambert Two Standard Parallel";

            // Default zone values; the lengths are in US survey feet, so UoM and Forward's output
            // use that unit unless the properties are changed.
            OriginLat = new Latitude(39.33333333333333);
            CentralMeridian = new Longitude(-122);
            SouthParallel = new Latitude(41.6666666666667);
            NorthParallel = new Latitude(40);
            FalseEasting = Length.FromUsSurveyFeet(2000000);
            FalseNorthing = Length.FromUsSurveyFeet(0);

            UoM = LengthUnits.GetUnit(FalseEasting.Units);

            // The list must exist before UpdateParametersFromProperties runs, because its first
            // step calls Clear on it.
            this.ParameterList = new List<Parameter>();

            UpdateParametersFromProperties(coordOpCode);
        }


        /// <summary>
        /// The base constructor is expected to fill ParameterList; UpdatePropertiesFromParameters
        /// then reads it by fixed slot.
        /// </summary>
        public LambertTwoStandardParallels(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9802;

            UpdatePropertiesFromParameters();
        }


        /// <summary>
        /// Works like the two-argument constructor, but takes the method from the coordinate
        /// operation itself and leaves the method name empty.
        /// </summary>
        public LambertTwoStandardParallels(CoordinateOperation coordOperation) : base(coordOperation.CoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9802;

            coord_op_method_name = "";
            UpdatePropertiesFromParameters();
        }


        /// <summary>
        /// Maps list slots 0 to 5 onto the six properties and converts each value from its EPSG
        /// unit code. A list with fewer than six entries throws ArgumentOutOfRangeException, and a
        /// missing value or unit code throws InvalidOperationException from Nullable.Value.
        /// </summary>
        private void UpdatePropertiesFromParameters()
        {
            OriginLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            CentralMeridian = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            SouthParallel = Latitude.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            NorthParallel = Latitude.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);

            FalseEasting = Length.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);
            FalseNorthing = Length.FromEpsgUom(ParameterList[5].parameter_value.Value, ParameterList[5].uom_code.Value);

            // UoM is taken from the false easting unit alone.
            UoM = LengthUnits.GetUnit(FalseEasting.Units);
        }


        /// <summary>
        /// Rebuilds the list from the current properties, using the same slot order that
        /// UpdatePropertiesFromParameters reads, so the two round-trip. Angles are written as
        /// decimal degrees under unit code 9102, and lengths keep their own unit and its EPSG code.
        /// Parameter ids count up from coordOpCode: for example, 5000 gives 5000 to 5005, and the
        /// sort order runs 1 to 6.
        /// </summary>
        public override void UpdateParametersFromProperties(int coordOpCode)
        {
            this.ParameterList.Clear();

            this.ParameterList.Add(new Parameter(
                coordOpCode,                // Not required to populate this
                coord_op_method_code,
                coordOpCode,
                OriginLat.DecimalDegrees,
                9102,
                "Latitude of false origin",
                1,
                "No"));

            this.ParameterList.Add(new Parameter(
                coordOpCode + 1,        // Not required to populate this
                coord_op_method_code,
                coordOpCode,
                CentralMeridian.DecimalDegrees,
                9102,
                "Longitude of false origin",
                2,
                "No"));

            this.ParameterList.Add(new Parameter(
                coordOpCode + 2,        // Not required to populate this
                coord_op_method_code,
                coordOpCode,
                SouthParallel.DecimalDegrees,
                9102,
                "Latitude of 1st standard parallel",
                3,
                "No"));

            this.ParameterList.Add(new Parameter(
                coordOpCode + 3,        // Not required to populate this
                coord_op_method_code,
                coordOpCode,
                NorthParallel.DecimalDegrees,
                9102,
                "Latitude of 2nd standard parallel",
                4,
                "No"));

            // EpsgCode.Value throws InvalidOperationException if the length unit has no EPSG code.
            this.ParameterList.Add(new Parameter(
                coordOpCode + 4,        // Not required to populate this
                coord_op_method_code,
                coordOpCode,
                FalseEasting.Value,
                LengthUnits.GetUnit(FalseEasting.Units).EpsgCode.Value,
                "Easting at false origin",
                5,
                "No"));

            this.ParameterList.Add(new Parameter(
                coordOpCode + 5,        // Not required to populate this
                coord_op_method_code,
                coordOpCode,
                FalseNorthing.Value,
                LengthUnits.GetUnit(FalseNorthing.Units).EpsgCode.Value,
                "Northing at false origin",
                6,
                "No"));
        }

        public Latitude OriginLat { get; internal set; }      // Latitude of false origin (degrees)
        public Latitude SouthParallel { get; internal set; }  // Latitude of 1st standard parallel (degrees)
        public Latitude NorthParallel { get; internal set; }  // Latitude of 2nd standard parallel (degrees)
        public Longitude CentralMeridian { get; internal set; } // Longitude of false origin (degrees)
        public Length FalseNorthing { get; internal set; }     // Northing at false origin (survey foot)
        public Length FalseEasting { get; internal set; }      // Easting at false origin (survey foot)

        /// <summary>
        /// Names come from ParameterList by slot while values come from the properties, so the list
        /// must hold six entries in the expected order.
        /// </summary>
        public override List<string> ParameterStringList
        {
            get
            {
                return new List<string>
                {
                    string.Format("{0} {1}", ParameterList[0].parameter_name, OriginLat.ToString()),
                    string.Format("{0} {1}", ParameterList[1].parameter_name, CentralMeridian.ToString()),
                    string.Format("{0} {1}", ParameterList[2].parameter_name, SouthParallel.ToString()),
                    string.Format("{0} {1}", ParameterList[3].parameter_name, NorthParallel.ToString()),
                    string.Format("{0} {1}", ParameterList[4].parameter_name, FalseEasting.ToString()),
                    string.Format("{0} {1}", ParameterList[5].parameter_name, FalseNorthing.ToString()),
                };
            }
        }


        /// <summary>
        /// Gives the same six values as ParameterStringList, in the same order, without the names.
        /// </summary>
        public override List<string> ParameterValueList
        {
            get
            {
                return new List<string>
                {
                    string.Format("{0}", OriginLat.ToString()),
                    string.Format("{0}", CentralMeridian.ToString()),
                    string.Format("{0}", SouthParallel.ToString()),
                    string.Format("{0}", NorthParallel.ToString()),
                    string.Format("{0}", FalseEasting.ToString()),
                    string.Format("{0}", FalseNorthing.ToString()),
                };
            }
        }


        /// <summary>
        /// Builds fresh EPSG parameter-value rows from the properties. Each row is identified by a
        /// named parameter code instead of a list position, and ParameterList is left untouched.
        /// </summary>
        public override IEnumerable<epsg_coordoperationparamvalue> GetEpsgParamValues(int coordOpCode)
        {
            return new List<epsg_coordoperationparamvalue>
            {
                new epsg_coordoperationparamvalue
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = coord_op_method_code,
                    parameter_code = ParameterCodeConstants.LatitudeOfFalseOrigin,
                    parameter_value = OriginLat.DecimalDegrees,
                    uom_code = 9102
                },
                new epsg_coordoperationparamvalue
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = coord_op_method_code,
                    parameter_code = ParameterCodeConstants.LongitudeOfFalseOriginAtCentralMeridian,
                    parameter_value = CentralMeridian.DecimalDegrees,
                    uom_code = 9102
                },
                new epsg_coordoperationparamvalue
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = coord_op_method_code,
                    parameter_code = ParameterCodeConstants.LatitudeOfFirstStandardParallel,
                    parameter_value = SouthParallel.DecimalDegrees,
                    uom_code = 9102
                },
                new epsg_coordoperationparamvalue
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = coord_op_method_code,
                    parameter_code = ParameterCodeConstants.LatitudeOfSecondStandardParallel,
                    parameter_value = NorthParallel.DecimalDegrees,
                    uom_code = 9102
                },
                new epsg_coordoperationparamvalue
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = coord_op_method_code,
                    parameter_code = ParameterCodeConstants.EastingAtFalseOrigin,
                    parameter_value = FalseEasting.Value,
                    uom_code = LengthUnits.GetUnit(FalseEasting.Units).EpsgCode
                },
                new epsg_coordoperationparamvalue
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = coord_op_method_code,
                    parameter_code = ParameterCodeConstants.NorthingAtFalseOrigin,
                    parameter_value = FalseNorthing.Value,
                    uom_code = LengthUnits.GetUnit(FalseNorthing.Units).EpsgCode
                },
            };
        }


        /// <summary>
        /// Projects a Geographic2D to a Projected2D. Any other coordinate type makes the as-cast
        /// null, and the first use of geog2d then throws NullReferenceException.
        /// </summary>
        public override Coordinate Forward(Coordinate value)
        {
            Geographic2D geog2d = value as Geographic2D;

            if (!zoneConstantsComputed)
            {
                ComputeZoneConstants();
            }

            double sinLat = Math.Sin(geog2d.Lat.Radians);

            // v is the isometric latitude: half of ln((1+sinφ)/(1−sinφ)) minus e times the same
            // term in e·sinφ. At the equator sinLat is 0, so v is 0 and Rh equals K.
            double v = 0.5 * (Math.Log((1 + sinLat) / (1 - sinLat)) - e * Math.Log((1 + e * sinLat) / (1 - e * sinLat)));
            double Rh = K / Math.Exp(v * sinPhi0);// EPSGG: P. (1-GK2)

            // The angle about the cone apex is the central meridian minus the longitude, scaled by
            // the cone constant sinPhi0. A point east of the meridian therefore gets a negative d,
            // which makes the easting below larger than the false easting.
            double d = (CentralMeridian - geog2d.Lon).Radians * sinPhi0;

            // The false origin is converted to metres because K, Rb and Rh are in metres. On the
            // central meridian d is 0, so easting = FE and northing = FN + Rb − Rh; at the origin
            // latitude Rh equals Rb, which gives exactly FN.
            Length northing = Length.FromMetres(Rb + FalseNorthing.ToMeters().Value - Rh * Math.Cos(d));       // Equation (1.3) of Snyder - slightly changed as per E.P.S.G.
            Length easting = Length.FromMetres(FalseEasting.ToMeters().Value - Rh * Math.Sin(d));        // Equation (1.2) of Snyder - slightly changed as per E.P.S.G.

            // Converts the metre results back to the false-origin units, so a false origin in feet
            // yields coordinates in feet.
            return new Projected2D { Northing = northing.ToUnitType(FalseNorthing.Units), Easting = easting.ToUnitType(FalseEasting.Units) };
        }


        /// <summary>
        /// Inverts Forward for a Projected2D. Any other type makes proj2D null and throws
        /// NullReferenceException.
        /// </summary>
        public override Coordinate Reverse(Coordinate value)
        {
            Projected2D proj2D = value as Projected2D;

            if (!zoneConstantsComputed)
            {
                ComputeZoneConstants();
            }

            // deltaNorthing is the distance from the cone apex along the central meridian: Rb
            // minus the metre offset from the false northing. At the false origin deltaNorthing =
            // Rb and deltaEasting = 0, so d = 0 and Rh = Rb, and t below equals the origin
            // latitude's isometric latitude.
            double deltaNorthing = Rb - (proj2D.Northing - FalseNorthing).ToMeters().Value;
            double deltaEasting = (proj2D.Easting - FalseEasting).ToMeters().Value;

            // Uses Atan of the ratio, so d stays within ±π/2.
            double d = Math.Atan(deltaEasting / deltaNorthing);     // P. (1-GK3)
            double Rh = Math.Sqrt(deltaNorthing * deltaNorthing + deltaEasting * deltaEasting);                 //EPSGP:(1-GK4)
            // Recovers the isometric latitude by inverting Rh = K·exp(−t·sinPhi0).
            double t = Math.Log(K / Rh) / sinPhi0;
            // The starting guess for sin(latitude) is tanh(t), which is the exact answer on a
            // sphere where e = 0.
            double sLat = (Math.Exp(2 * t) - 1) / (Math.Exp(2 * t) + 1);    // P. (1-GK6)    q(v)

            // Iteratively calculate sLat
            for (int i = 0; i < 10; i++)
            {
                // Newton's method on sin(latitude). The residual is the isometric latitude of sLat
                // minus t, and the derivative is its slope, 1/(1−s²) − e²/(1−e²s²). The loop
                // always runs ten steps, with no convergence test.
                double residual = ((Math.Log((1 + sLat) / (1 - sLat)) - e * Math.Log((1 + e * sLat) / (1 - e * sLat))) / 2) - t;
                double derivative = 1 / (1 - sLat * sLat) - (e * e) / (1 - e * e * sLat * sLat);

                sLat -= residual / derivative;
            }

            // Latitude comes from Asin of the refined sine. Longitude divides the apex angle by
            // the cone constant and adds it to the central meridian.
            return new Geographic2D
            {
                Lat = Latitude.FromRadians(Math.Asin(sLat)),
                Lon = Longitude.FromRadians(CentralMeridian.Radians + (d / sinPhi0)),
            };
        }


        /// <summary>
        /// Derives the cone constants from the ellipsoid and both standard parallels and caches
        /// them for Forward and Reverse. Forward and Reverse call this only while the flag is
        /// false, so it must be called directly to pick up later property changes.
        /// </summary>
        public void ComputeZoneConstants()
        {
            e = Math.Sqrt(Ellipsoid.ESquared);
            double a = Ellipsoid.SemiMajorAxis.Metres;

            double cosLat = 0, sinLat = 0, ex1 = 0, msfn = 0, polyTn = 0;

            sinLat = Math.Sin(SouthParallel.Radians);
            cosLat = Math.Cos(SouthParallel.Radians);

            // ex1 and msfn are the isometric latitude and sqrt(1 − e²sin²φ) at the first parallel,
            // which makes cosLat/msfn that parallel's m value.
            ex1 = 0.5 * (Math.Log((1 + sinLat) / (1 - sinLat)) - e * Math.Log((1 + e * sinLat) / (1 - e * sinLat)));

            msfn = Math.Sqrt(1 - (e * e) * sinLat * sinLat);

            sinLat = Math.Sin(NorthParallel.Radians);
            double cosLatNorth = Math.Cos(NorthParallel.Radians);

            double ex2 = 0.5 * (Math.Log((1 + sinLat) / (1 - sinLat)) - e * Math.Log((1 + e * sinLat) / (1 - e * sinLat)));

            polyTn = Math.Sqrt(1 - (e * e) * sinLat * sinLat);

            // The cone constant n = ln(m1/m2)/(ψ2 − ψ1) is stored as sinPhi0. The two parallels
            // must differ, or ψ2 − ψ1 is zero.
            sinPhi0 = Math.Log((polyTn * cosLat / (msfn * cosLatNorth))) / (ex2 - ex1);
            // m0, ex0 and polyTn0 treat sinPhi0 as the sine of a latitude and feed only R0 and K0.
            double m0 = Math.Tan(Math.Asin(sinPhi0));

            double ex0 = 0.5 * (Math.Log((1 + sinPhi0) / (1 - sinPhi0)) - e * Math.Log((1 + e * sinPhi0) / (1 - e * sinPhi0)));
            double polyTn0 = Math.Sqrt(1 - (e * e) * sinPhi0 * sinPhi0);

            // K = a·m1·exp(n·ψ1)/n is chosen so that the radius at the first parallel,
            // K·exp(−n·ψ1), equals a·m1/n.
            K = (a * cosLat * Math.Exp(ex1 * sinPhi0)) / (msfn * sinPhi0);      // EPSGG: (1-GK2)

            // Radius of parallel of latitude of false origin
            sinLat = Math.Sin(OriginLat.Radians);
            double exLat = 0.5 * (Math.Log((1 + sinLat) / (1 - sinLat)) - e * Math.Log((1 + e * sinLat) / (1 - e * sinLat)));
            // Uses the same radius formula as Forward's Rh, so a point at the origin latitude gets
            // a northing equal to the false northing.
            Rb = K / Math.Exp(exLat * sinPhi0);                   //EPSGG: P. (1-GK4)

            // Radius of parallel of latitude at P (center of arc defined for northing) - precomputed
            R0 = K / Math.Exp(ex0 * sinPhi0);              // EPSGG: P. (1-GK4)

            // K0 - Scale factor at latitude of P and meridian of origin
            K0 = polyTn0 * m0 * R0 / a;

            // Northing of projection origin
            N0 = Rb - R0 + FalseNorthing.Value;                  // Equation (1.4) of Snyder

            zoneConstantsComputed = true;
        }

        /// <summary>
        /// Set only by ComputeZoneConstants; nothing in this class clears it.
        /// </summary>
        bool zoneConstantsComputed = false;
        double sinPhi0;
        double K;
        double Rb;
        double R0;
        double K0;
        double N0;
        double e;
    }
}
