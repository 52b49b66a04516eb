/*
 * Reads a binary navigation log of fixed-size records into NavLabItem values and turns them into
 * map geometry. CreateFromFile runs Read to completion with ToList. Read's iterator widens the
 * latitude and longitude bounds fields as each record is yielded, so the bounds are only complete
 * after full enumeration. ToSpatialEntities and ToMapPolylinePoints then sample the stored items
 * every nStep records and project each position to easting and northing. The first builds scaled
 * error ellipses in an R-tree index; the second builds polyline points.
 */
using ElleVo.Common;
using ElleVo.Common.Cad;
using ElleVo.Common.Cad.SpatialIndex;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace ElleVo.Gis.NavLab
{
    internal class NavLabData
    {
        /// <summary>
        /// These start at opposite extremes so the first record sets both the min and the max; with
        /// zero records they keep these starting values.
        /// </summary>
        private double minLatitude = double.MaxValue;
        private double maxLatitude = double.MinValue;
        private double minLongitude = double.MaxValue;
        private double maxLongitude = double.MinValue;

        public static NavLabData CreateFromFile(string fileName)
        {
            NavLabData navLabData = new NavLabData();
            // ToList forces the whole lazy iterator to run, which is what fills the bounds fields
            // before the instance is returned.
            navLabData.NavLabItems = navLabData.Read(fileName).ToList();
            return navLabData;
        }

        public Latitude MinLatitude { get { return Latitude.FromDegrees(minLatitude); } }
        public Latitude MaxLatitude { get { return Latitude.FromDegrees(maxLatitude); } }
        public Longitude MinLongitude { get { return Longitude.FromDegrees(minLongitude); } }
        public Longitude MaxLongitude { get { return Longitude.FromDegrees(maxLongitude); } }
        public IReadOnlyList<NavLabItem> NavLabItems { get; private set; }

        public IEnumerable<NavLabItem> Read(string fileName)
        {
            // The file is opened right away, but no bytes are read until the returned sequence is
            // enumerated; FileShare.ReadWrite lets another process keep the file open for writing
            // meanwhile.
            return Read(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        public IEnumerable<NavLabItem> Read(Stream stream)
        {
            // Disposing the reader also closes the stream, both at the end of the data and when a
            // caller stops enumerating early.
            using (BinaryReader br = new BinaryReader(stream))
            {
                // Each record is 21 doubles, 168 bytes; a trailing partial record makes ReadDouble
                // throw EndOfStreamException.
                while (br.BaseStream.Position != br.BaseStream.Length)
                {
                    var Time = br.ReadDouble();
                    var Lat = br.ReadDouble();
                    var Lon = br.ReadDouble();
                    var Zbed = br.ReadDouble();
                    var Roll = br.ReadDouble();
                    var Pitch = br.ReadDouble();
                    var Heading = br.ReadDouble();
                    var Vnorth = br.ReadDouble();
                    var Veast = br.ReadDouble();
                    var Vdown = br.ReadDouble();
                    var StdN = br.ReadDouble();
                    var StdE = br.ReadDouble();
                    var StdD = br.ReadDouble();
                    var CovNE = br.ReadDouble();
                    var StdRoll = br.ReadDouble();
                    var StdPitch = br.ReadDouble();
                    var StdHeading = br.ReadDouble();
                    var StdVNorth = br.ReadDouble();
                    var StdVEast = br.ReadDouble();
                    var StdVDown = br.ReadDouble();
                    var CovVNVE = br.ReadDouble();

                    // Bounds update as each record is read, so a caller of Read who stops early
                    // sees only partial bounds.
                    if (Lat < minLatitude)
                    {
                        minLatitude = Lat;
                    }

                    if (Lat > maxLatitude)
                    {
                        maxLatitude = Lat;
                    }

                    if (Lon < minLongitude)
                    {
                        minLongitude = Lon;
                    }

                    if (Lon > maxLongitude)
                    {
                        maxLongitude = Lon;
                    }

                    // Time is in seconds since the Unix epoch; for example, 1.2345 s becomes 1234
                    // ms because the long cast truncates. Elevation takes Zbed with its sign
                    // flipped, so a Zbed of 12 gives -12 m.
                    yield return new NavLabItem()
                    {
                        TimeStamp = DateTimeOffset.FromUnixTimeMilliseconds((long)(Time * 1000)),
                        Latitude = Latitude.FromDegrees(Lat),
                        Longitude = Longitude.FromDegrees(Lon),
                        Elevation = Length.FromMetres(-Zbed),
                        Roll = Angle.FromDegrees(Roll),
                        Pitch = Angle.FromDegrees(Pitch),
                        Heading = Angle.FromDegrees(Heading),
                        VelocityNorth = Speed.FromMetersPerSecond(Vnorth),
                        VelocityEast = Speed.FromMetersPerSecond(Veast),
                        VelocityDown = Speed.FromMetersPerSecond(Vdown),
                        StdLatitude = Length.FromMetres(StdN),
                        StdLongitude = Length.FromMetres(StdE),
                        StdElevation = Length.FromMetres(StdD),
                        CovLatitudeLongitude = Area.FromSquareMetres(CovNE),
                        StdRoll = Angle.FromDegrees(StdRoll),
                        StdPitch = Angle.FromDegrees(StdPitch),
                        StdHeading = Angle.FromDegrees(StdHeading),
                        StdVelocityNorth = Speed.FromMetersPerSecond(StdVNorth),
                        StdVelocityEast = Speed.FromMetersPerSecond(StdVEast),
                        StdVelocityDown = Speed.FromMetersPerSecond(StdVDown),
                        CovVelocityNVelocityE = CovVNVE
                    };
                }
            }
        }

        /// <summary>
        /// nStep thins the data: with 1201 items and nStep 500, items 0, 500 and 1000 are indexed.
        /// An nStep of 0 throws DivideByZeroException. BulkLoad builds the R-tree in one pass from
        /// the sampled ellipses.
        /// </summary>
        public ISpatialIndex<SpatialEntity<AutoCadEntity>> ToSpatialEntities(int nStep = 500)
        {
            Stopwatch st = Stopwatch.StartNew();

            RBush<SpatialEntity<AutoCadEntity>> spatialIndex = new RBush<SpatialEntity<AutoCadEntity>>();

            spatialIndex.BulkLoad(NavLabItems.Where((x, i) => (i % nStep) == 0).Select((i) => new SpatialEntity<AutoCadEntity>(ToEllipseEntity(i))));

            return spatialIndex;
        }

        /// <summary>
        /// Uses the same sampling as ToSpatialEntities, but the Y value is the negated northing,
        /// while the ellipses keep northing positive.
        /// </summary>
        public IList<Point> ToMapPolylinePoints(int nStep = 500)
        {
            return new List<Point>(NavLabItems.Where((x, i) => (i % nStep) == 0).Select((i) =>
            {
                Projected2D projected2D = new Geographic2D(i.Latitude, i.Longitude).ToProjected2D();
                return new Point(projected2D.Easting.Projected2DValue, -projected2D.Northing.Projected2DValue);
            }));
        }

        private static EllipseEntity ToEllipseEntity(NavLabItem item)
        {
            ErrorEllipse errorEllipse = item.ToErrorEllipse();
            Projected2D projected2D = new Geographic2D(item.Latitude, item.Longitude).ToProjected2D();
            // Ellipse axes are scaled by five, so a semi-major axis of 2 becomes 10; the ellipse
            // is oriented by the azimuth in decimal degrees.
            double nStdDev = 5;
            return EllipseEntity.Create(projected2D.Easting.Projected2DValue, projected2D.Northing.Projected2DValue, errorEllipse.SemiMajorAxis.Projected2DValue * nStdDev, errorEllipse.SemiMinorAxis.Projected2DValue * nStdDev, errorEllipse.Azimuth.DecimalDegrees);
        }
    }
}
