/*
 * Models a reference ellipsoid, built either from an EPSG ellipsoid record or from explicit WGS
 * 84-style parameters, and keeps the inherited EPSG columns in step with a typed semi-major axis
 * and inverse flattening. Every constructor and both setters end in CalculateVariables, which
 * derives the squared eccentricities used by the curvature radii N, M, R and RAlpha. Direct and
 * Inverse pass only the inverse flattening and semi-major axis to Vincenty. Terrain and ellipsoid
 * distance conversions combine that Inverse result with the mean of the RAlpha values taken from
 * each end. Geographic–geocentric conversions go through a GeographicGeocentric instance that
 * refers back to this ellipsoid.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics
{
    public class Ellipsoid : epsg_ellipsoid, IEllipsoid, IGeographic3DToGeocentric
    {
        /// <summary>
        /// Typed copy of semi_major_axis; the curvature formulas read it in metres.
        /// </summary>
        private Length semiMajorAxis;
        /// <summary>
        /// Stays 0 until a constructor or setter assigns it; a value of zero or less leaves the
        /// eccentricity fields untouched.
        /// </summary>
        private double inverseFlattening;
        /// <summary>
        /// Squared first eccentricity e² = 2f − f², about 0.00669438 for WGS 84.
        /// </summary>
        private double eSquared = 0;
        private double ePrime = 0;
        /// <summary>
        /// Squared second eccentricity e'² = e²/(1 − e²), about 0.00673950 for WGS 84.
        /// </summary>
        private double ePrimeSquared = 0;
        private GeographicGeocentric geographicGeocentric;
        /// <summary>
        /// Loads the EPSG ellipsoid row with the given code; First throws InvalidOperationException
        /// when no row matches, and the context is disposed once the copy is made.
        /// </summary>
        public static Ellipsoid Create(int code)
        {
            using (EPSGEntities context = EPSGContextFactory.EpsgContext())
            {
                return new Ellipsoid(context.epsg_ellipsoids.First(i => i.ellipsoid_code == code));
            }
        }

        /// <summary>
        /// Copies every EPSG column, then derives the typed axis and, when the record has no
        /// inverse flattening, computes it from the semi-minor axis.
        /// </summary>
        private Ellipsoid(epsg_ellipsoid ellipsoid)
        {
            if (ellipsoid == null)
            {
                throw new ArgumentNullException();
            }

            this.ellipsoid_code = ellipsoid.ellipsoid_code;
            this.ellipsoid_name = ellipsoid.ellipsoid_name;
            this.semi_major_axis = ellipsoid.semi_major_axis;
            this.uom_code = ellipsoid.uom_code;
            this.inv_flattening = ellipsoid.inv_flattening;
            this.semi_minor_axis = ellipsoid.semi_minor_axis;
            this.ellipsoid_shape = ellipsoid.ellipsoid_shape;
            this.remarks = ellipsoid.remarks;
            this.information_source = ellipsoid.information_source;
            this.data_source = ellipsoid.data_source;
            this.revision_date = ellipsoid.revision_date;
            this.change_id = ellipsoid.change_id;
            this.deprecated = ellipsoid.deprecated;

            // Turns the record's uom_code into a unit, and the semi-major axis into a Length in
            // that unit.
            UoM = EpsgUom.LengthUom(ellipsoid.uom_code);
            semiMajorAxis = Length.FromEpsgUom(ellipsoid.semi_major_axis, ellipsoid.uom_code);

            if (ellipsoid.inv_flattening.HasValue)
            {
                inverseFlattening = ellipsoid.inv_flattening.Value;
            }
            else if (ellipsoid.semi_minor_axis.HasValue)
            {
                // Here b holds a − b, the axis difference, so a/(a − b) = 1/f; for a = 6378137 and
                // a semi-minor axis of 6356752.314245 the difference is 21384.685755 and the
                // result about 298.257.
                var b = ellipsoid.semi_major_axis - ellipsoid.semi_minor_axis.Value;

                // A sphere has equal axes and a difference of 0, so inverseFlattening stays 0 and
                // the eccentricities remain 0.
                if (b > 0)
                    inverseFlattening = ellipsoid.semi_major_axis / b;

            }

            // Must run before any curvature radius is used; otherwise eSquared stays 0 and N and M
            // both equal the semi-major axis.
            CalculateVariables();
            geographicGeocentric = new GeographicGeocentric { Ellipsoid = this };
        }

        /// <summary>
        /// Builds a WGS 84 ellipsoid (a = 6378137 m, 1/f = 298.257223563) without reading the EPSG
        /// database.
        /// </summary>
        public Ellipsoid()
        {
            this.ellipsoid_code = 40000;
            this.uom_code = 9001;//9001 is m
            this.ellipsoid_name = "WGS 84";
            this.ellipsoid_shape = 1;
            this.remarks = "New user created ellipsoid";

            semiMajorAxis = Length.FromMetres(6378137);
            inverseFlattening = 298.257223563;

            CalculateVariables();
            geographicGeocentric = new GeographicGeocentric { Ellipsoid = this };
        }


        /// <summary>
        /// Stores the axis in metres with uom_code 9001 in the EPSG columns, so SemiMajorAxisValue
        /// agrees with the typed axis.
        /// </summary>
        public Ellipsoid(Length semiMajorAxis, double inverseFlattening, string name = "WGS 84")
        {
            this.ellipsoid_code = 40000;
            this.ellipsoid_name = name;
            this.ellipsoid_shape = 1;
            this.remarks = "New user created ellipsoid";

            this.semi_major_axis = semiMajorAxis.Metres;
            this.inv_flattening = inverseFlattening;
            this.uom_code = 9001;//9001 is m

            this.semiMajorAxis = semiMajorAxis;
            this.inverseFlattening = inverseFlattening;

            CalculateVariables();
            geographicGeocentric = new GeographicGeocentric { Ellipsoid = this };

        }

        public int EpsgCode { get { return ellipsoid_code; } }
        public int UoMCode { get { return uom_code; } }
        public double SemiMajorAxisValue { get { return semi_major_axis; } }
        public double? SemiMinorAxisValue { get { return semi_minor_axis; } }
        public UnitOfMeasure UoM { get; set; }

        /// <summary>
        /// Setting the axis also updates the raw column and recomputes the eccentricities; the
        /// inverse flattening is unchanged.
        /// </summary>
        public Length SemiMajorAxis
        {
            get
            {
                return semiMajorAxis;
            }
            set
            {
                semiMajorAxis = value;
                this.semi_major_axis = semiMajorAxis.Value;
                CalculateVariables();
            }
        }

        /// <summary>
        /// Setting also updates inv_flattening and recomputes the eccentricities; a value of zero
        /// or less keeps the previous ones.
        /// </summary>
        public double InverseFlattening
        {
            get
            {
                return inverseFlattening;
            }
            set
            {
                inverseFlattening = value;
                this.inv_flattening = value;
                CalculateVariables();
            }
        }


        public double ESquared
        {
            get
            {
                return eSquared;
            }
        }

        public double EPrimeSquared
        {
            get
            {
                return ePrimeSquared;
            }
        }

        /// <summary>
        /// Derives the eccentricities from the current inverse flattening; when it is zero or less,
        /// nothing is assigned.
        /// </summary>
        private void CalculateVariables()
        {
            if (inverseFlattening > 0)
            {
                //https://en.wikipedia.org/wiki/Eccentricity_(mathematics)#Ellipses
                var e = 1 / inverseFlattening;
                // Here e is the flattening f = 1/inverseFlattening; for WGS 84 f ≈ 0.00335281, so
                // eSquared ≈ 0.00669438 and ePrimeSquared ≈ 0.00673950.
                eSquared = 2 * e - (e * e);
                ePrimeSquared = eSquared / (1 - eSquared);
                ePrime = Math.Sqrt(ePrimeSquared);
            }
        }

        public string EllipsoidName
        {
            get { return ellipsoid_name; }
        }


        /// <summary>
        /// The radius of curvature IN THE PRIME VERTICAL transverse curvature radius
        /// </summary>
        public double N(double phiRadians)
        {
            // N = a / √(1 − e² sin²φ) with φ in radians; for WGS 84, N = 6378137 m at the equator
            // and about 6399594 m at the poles.
            var sin = Math.Sin(phiRadians);
            return semiMajorAxis.Metres / Math.Sqrt(1 - eSquared * sin * sin);
        }

        /// <summary>
        /// The radius of curvature in the MERIDIAN
        /// </summary>
        public double M(double phiRadians)
        {
            // M = a(1 − e²) / (1 − e² sin²φ)^1.5; for WGS 84 it is about 6335439 m at the equator
            // and equals N at the poles.
            var sin = Math.Sin(phiRadians);
            return semiMajorAxis.Metres * ((1 - eSquared) / Math.Pow(1 - eSquared * sin * sin, 1.5));
        }

        /// <summary>
        /// Gaussian mean radius √(M·N) at latitude phiRadians.
        /// </summary>
        public double R(double phiRadians)
        {
            return Math.Sqrt(M(phiRadians) * N(phiRadians));
        }

        /// <summary>
        /// Radius of curvature along azimuth azRadians, from Euler's formula M·N/(M sin²α + N
        /// cos²α): α = 0 gives M and α = π/2 gives N.
        /// </summary>
        public double RAlpha(double phiRadians, double azRadians)
        {
            var sin = Math.Sin(azRadians);
            var cos = Math.Cos(azRadians);
            var m = M(phiRadians);
            var n = N(phiRadians);
            return m * n / (m * sin * sin + n * cos * cos);
        }

        /// <summary>
        /// Takes the forward azimuth from the Vincenty Inverse between the points and evaluates the
        /// azimuth radius at the start latitude; the range is discarded.
        /// </summary>
        public double RAlpha(Geographic2D aFromPoint, Geographic2D aToPoint)
        {
            Length range;
            Angle bearing;
            Inverse(aFromPoint, aToPoint, out range, out bearing);
            return RAlpha(aFromPoint.Lat.Radians, bearing.Radians);
        }



        /// <summary>
        /// Ellipsoid distance from earth center from point to point
        /// </summary>
        public Length EllipsoidDistance(Geographic2D aFromPoint, Length aFromOrthoH, Geographic2D aToPoint, Length aToOrthoH, Length terrainDistance, Length aGeoidN, bool aUseAverageH = true)
        {
            // Averaging the radius from each end, each along its own forward azimuth, makes the
            // result symmetric in the two points.
            var recBearing = RAlpha(aFromPoint, aToPoint);
            var brgBearing = RAlpha(aToPoint, aFromPoint);
            var rAlpha = (recBearing + brgBearing) / 2.0;
            var fromH = aFromOrthoH.Metres;
            var toH = aToOrthoH.Metres;
            // With averaging, both ends use the mean height, so deltaH becomes 0.
            if (aUseAverageH)
            {
                fromH = (aFromOrthoH.Metres + aToOrthoH.Metres) / 2.0;
                toH = fromH;
            }

            // Adding the geoid separation turns orthometric heights into ellipsoidal heights; an
            // invalid separation leaves them orthometric.
            if (aGeoidN.IsValid)
            {
                fromH += aGeoidN.Metres;
                toH += aGeoidN.Metres;
            }

            var deltaH = toH - fromH;
            // Removes the height difference from the terrain distance and scales the chord down to
            // the ellipsoid surface by (1 + h/R) at each end, giving the squared ellipsoid chord.
            var cK = (terrainDistance.Metres * terrainDistance.Metres - deltaH * deltaH) / ((1.0 + fromH / rAlpha) * (1.0 + toH / rAlpha));
            if (cK > 0)
                cK = Math.Sqrt(cK);
            // Turns the chord into an arc of radius rAlpha: s = 2R·asin(c / 2R).
            var theta = Math.Asin(cK / (2.0 * rAlpha));
            var ellipsoidDistance = 2.0 * rAlpha * theta;
            return new Length(ellipsoidDistance);
        }


        /// <summary>
        /// Create Slant angle (Terrain distance) between two points.
        /// 
        /// https://v8doc.sas.com/sashtml/lgref/z0245929.htm#z0245922 
        /// </summary>
        public Length TerrainDistance(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN, Geographic2D toPoint, Length toOrthoH, Length toGeoidN, Length ellipsoidDistance, bool useAverageH = false)
        {
            // Any invalid point or orthometric height yields Length.Invalid; an invalid geoid
            // separation is allowed and is then treated as zero.
            if (!fromPoint.IsValid || !fromOrthoH.IsValid || !toPoint.IsValid || !toOrthoH.IsValid)
                return Length.Invalid;

            var recBearing = RAlpha(fromPoint, toPoint);
            var brgBearing = RAlpha(toPoint, fromPoint);
            var rAlpha = (recBearing + brgBearing) / 2.0;
            var fromH = fromOrthoH.Metres;
            var toH = toOrthoH.Metres;
            if (fromGeoidN.IsValid)
            {
                fromH += fromGeoidN.Metres;
            }

            if (toGeoidN.IsValid)
            {
                toH += toGeoidN.Metres;
            }

            if (useAverageH)
            {
                fromH = (fromH + toH) / 2.0;
                toH = fromH;
            }

            var deltaH = toH - fromH;
            // Reverses EllipsoidDistance: the arc becomes a chord c = 2R·sin(s/2R), which is
            // scaled up by (1 + h/R) at each end, and the height difference is added back in
            // quadrature.
            var c = 2.0 * rAlpha * Math.Sin(ellipsoidDistance.Metres / (2.0 * rAlpha));
            var slantAngle = ((c * c) * (1.0 + fromH / rAlpha) * (1.0 + toH / rAlpha)) + (deltaH * deltaH);
            // A chord of zero or less, such as for coincident points, gives Length.Invalid.
            if (c > 0)
                return Length.FromMetres(Math.Sqrt(slantAngle)).ToProjected2D();

            return Length.Invalid;

        }

        /// <summary>
        /// Create Slant angle (Terrain distance) between two points.
        /// 
        /// https://v8doc.sas.com/sashtml/lgref/z0245929.htm#z0245922 
        /// </summary>
        public Length TerrainDistance(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN, Geographic2D toPoint, Length toOrthoH, Length toGeoidN, bool useAverageH = false)
        {
            if (!fromPoint.IsValid || !fromOrthoH.IsValid || !toPoint.IsValid || !toOrthoH.IsValid)
                return Length.Invalid;

            // Gets the ellipsoid arc from the Vincenty Inverse and passes it to the overload
            // above.
            var range = Inverse(fromPoint, toPoint);

            if (range.Range.IsValid)
                return TerrainDistance(fromPoint, fromOrthoH, fromGeoidN, toPoint, toOrthoH, toGeoidN, range.Range, useAverageH);

            return Length.Invalid;
        }

        /// <summary>
        /// Returns the Vincenty range and bearing together with the terrain distance; the terrain
        /// distance is filled in only when the Inverse result is valid, and any invalid input
        /// returns the package from InverseDataPackage.Invalid.
        /// </summary>
        public InverseDataPackage TerrainDistancePackage(Geographic2D fromPoint, Length fromOrthoH, Length fromGeoidN, Geographic2D toPoint, Length toOrthoH, Length toGeoidN, bool useAverageH = false)
        {
            var dataPackage = InverseDataPackage.Invalid;

            if (!fromPoint.IsValid || !fromOrthoH.IsValid || !toPoint.IsValid || !toOrthoH.IsValid)
                return dataPackage;

            dataPackage.EllipsoidRangeBearing = Inverse(fromPoint, toPoint);

            if (dataPackage.EllipsoidRangeBearing.IsValid)
                dataPackage.TerrainDistance = TerrainDistance(fromPoint, fromOrthoH, fromGeoidN, toPoint, toOrthoH, toGeoidN, dataPackage.EllipsoidRangeBearing.Range, useAverageH);

            return dataPackage;
        }


        /// <summary>
        /// https://gis.stackexchange.com/questions/75528/understanding-terms-in-length-of-degree-formula
        /// </summary>
        public void MetersPerDegree(double phi, ref double dLat, ref double dLon)
        {
            // phi is in degrees here; dLat receives degrees of latitude per metre, 180/(π·M),
            // about 9.04e-6 at the equator for WGS 84, and dLon receives degrees of longitude per
            // metre, which grows without bound toward the poles as cos φ approaches 0.
            var sin = Math.Sin((phi) * Math.PI / 180);
            var cos = Math.Cos((phi) * Math.PI / 180);
            var N = semiMajorAxis.Metres / Math.Sqrt(1 - eSquared * sin * sin);
            var M = semiMajorAxis.Metres * ((1 - eSquared) / Math.Pow(1 - eSquared * sin * sin, 1.5));
            dLat = 1 / M * 180 / Math.PI;
            dLon = 1 / N * 180 / Math.PI / cos;
        }

        /// <summary>
        /// https://gis.stackexchange.com/questions/75528/understanding-terms-in-length-of-degree-formula
        /// </summary>
        public void RadiansPerMetre(double phi, ref double dLat, ref double dLon)
        {
            // Works as MetersPerDegree does, but phi is in radians and the results are radians per
            // metre: 1/M for latitude and 1/(N cos φ) for longitude.
            var sin = Math.Sin((phi));
            var cos = Math.Cos((phi));
            var N = semiMajorAxis.Metres / Math.Sqrt(1 - eSquared * sin * sin);
            var M = semiMajorAxis.Metres * ((1 - eSquared) / Math.Pow(1 - eSquared * sin * sin, 1.5));

            dLat = 1 / M;
            dLon = 1 / N / cos;
        }

        /// <summary>
        /// Builds a 2D matrix that scales an east/north offset in metres into longitude/latitude
        /// degrees: M11 = 180/(π·N cos φ) and M22 = 180/(π·M), with the other entries left as
        /// identity.
        /// </summary>
        public Matrix LeverArmApproximation(Latitude latitude)
        {

            var lat = latitude.DecimalDegrees;
            var sin = Math.Sin((lat) * Math.PI / 180);
            var cos = Math.Cos((lat) * Math.PI / 180);
            var M = semiMajorAxis.Metres * ((1 - eSquared) / Math.Pow(1 - eSquared * sin * sin, 1.5));
            var N = semiMajorAxis.Metres / Math.Sqrt(1 - eSquared * sin * sin);

            //Assumes only for latitude
            Matrix matrix = Matrix.Identity;
            matrix.M11 = 1 / ((N) * cos) * 180 / Math.PI;
            matrix.M22 = 1 / (M) * 180 / Math.PI;

            return matrix;
        }

        /// <summary>
        /// Adds the height to both radii before scaling, and keeps the vertical component in metres
        /// through M33 = 1.
        /// </summary>
        public Matrix3D LeverArmApproximation(Latitude latitude, Length height)
        {

            var lat = latitude.DecimalDegrees;
            var sin = Math.Sin((lat) * Math.PI / 180);
            var cos = Math.Cos((lat) * Math.PI / 180);
            var M = semiMajorAxis.Metres * ((1 - eSquared) / Math.Pow(1 - eSquared * sin * sin, 1.5));
            var N = semiMajorAxis.Metres / Math.Sqrt(1 - eSquared * sin * sin);

            //Assumes only for latitude
            Matrix3D matrix = Matrix3D.Identity;
            matrix.M11 = 1 / ((N + height.Metres) * cos) * 180 / Math.PI;
            matrix.M22 = 1 / (M + height.Metres) * 180 / Math.PI;
            matrix.M33 = 1;

            return matrix;
        }


        /// <summary>
        /// Wraps the Geographic2D Direct: alpha1 is read in radians and s in metres, while phi2 and
        /// lambda2 are returned in decimal degrees.
        /// </summary>
        public void Direct(double phi1, double lambda1, double s, double alpha1, ref double phi2, ref double lambda2)
        {
            var geo1 = new Geographic2D(new Latitude(phi1), new Longitude(lambda1));
            var range = Length.FromMetres(s);
            var bearing = new Angle(alpha1, AngleUnit.Radians);
            Geographic2D geo2;
            Direct(geo1, range, bearing, out geo2);
            phi2 = geo2.Lat.DecimalDegrees;
            lambda2 = geo2.Lon.DecimalDegrees;
        }

        public void Direct(Geographic2D geoIn, Length range, Angle bearing, out Geographic2D geoOut)
        {
            geoOut = Direct(geoIn, range, bearing);
        }

        /// <summary>
        /// Solves the direct geodesic with Vincenty from the inverse flattening and semi-major axis
        /// alone; eSquared is not used here.
        /// </summary>
        public Geographic2D Direct(Geographic2D geoIn, Length range, Angle bearing)
        {
            Geographic2D geo;

            geo = Vincenty.Direct(geoIn, range, bearing, inverseFlattening, semiMajorAxis);


            return geo;
        }


        /// <summary>
        /// Wraps the Geographic2D Inverse: s is returned in metres and alpha1, the forward azimuth,
        /// in decimal degrees.
        /// </summary>
        public void Inverse(double phi1, double lambda1, double phi2, double lambda2, ref double s, ref double alpha1)
        {
            var geo1 = new Geographic2D(new Latitude(phi1), new Longitude(lambda1));
            var geo2 = new Geographic2D(new Latitude(phi2), new Longitude(lambda2));
            Length range;
            Angle az;
            Inverse(geo1, geo2, out range, out az);
            s = range.Metres;
            alpha1 = az.DecimalDegrees;
        }

        public void Inverse(Geographic2D geoIn1, Geographic2D geoIn2, out Length range, out Angle bearing)
        {
            var range_bearing = Inverse(geoIn1, geoIn2);
            range = range_bearing.Range;
            bearing = range_bearing.Bearing;
        }


        public RangeBearing Inverse(double phi1, double lambda1, double phi2, double lambda2)
        {
            var from = new Geographic2D(new Latitude(phi1), new Longitude(lambda1));
            var to = new Geographic2D(new Latitude(phi2), new Longitude(lambda2));

            return Inverse(from, to);
            
        }

        /// <summary>
        /// Every Inverse overload ends here, calling Vincenty with the inverse flattening and
        /// semi-major axis.
        /// </summary>
        public RangeBearing Inverse(Geographic2D geoIn1, Geographic2D geoIn2)
        {
            return Vincenty.Inverse(geoIn1, geoIn2, inverseFlattening, semiMajorAxis);
        }

        /// <summary>
        /// Gives the east, north and up offsets of 'to' relative to 'from': both points become
        /// geocentric, their difference is taken in metres, and it is rotated by the ECEF-to-ENU
        /// matrix at the 'from' latitude and longitude.
        /// </summary>
        public Engineering3D GetLocalCoordinateSystemENU(Geographic3D from, Geographic3D to)
        {

            var g = new GeographicGeocentric { Ellipsoid = this };
            var geocentricFrom = g.Forward(from) as Geocentric;
            var geocentricTo = g.Forward(to) as Geocentric;

            var delta = new Vector3D(
                geocentricTo.X.Metres - geocentricFrom.X.Metres,
                geocentricTo.Y.Metres - geocentricFrom.Y.Metres,
                geocentricTo.Z.Metres - geocentricFrom.Z.Metres);

            var ECEF_ENU_Matrix = GeographicGeocentric.CreateECEFToENU(from.Lat, from.Lon);
            var enu = Vector3D.Multiply(delta, ECEF_ENU_Matrix);

            return new Engineering3D(Length.FromMetres(enu.X), Length.FromMetres(enu.Y), Length.FromMetres(enu.Z));
        }

        /// <summary>
        /// Uses the converter created in the constructor; the as-cast yields null if Forward
        /// returns another type.
        /// </summary>
        public Geocentric ToGeocentric(Geographic3D value)
        {
            return geographicGeocentric.Forward(value) as Geocentric;
        }

        public Geographic3D ToGeographic3D(Geocentric value)
        {
            return geographicGeocentric.Reverse(value) as Geographic3D;
        }

        /// <summary>
        /// Delegates to the static GeographicGeocentric rotation builders, which take only latitude
        /// and longitude.
        /// </summary>
        public Matrix3D CreateECEFToENU(Latitude lat, Longitude lon)
        {
            return GeographicGeocentric.CreateECEFToENU(lat, lon);
        }

        public Matrix3D CreateENUtoECEF(Latitude lat, Longitude lon)
        {
            return GeographicGeocentric.CreateENUtoECEF(lat, lon);
        }

    }

}
