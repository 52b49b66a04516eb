/*
 * Builds IReprojector instances that move 2D coordinates into or out of one projected working CRS.
 * CreateToWorking and CreateFromWorking choose a conversion lambda from the runtime kind of the
 * other CRS and wrap it with both CRS codes. Grid input is unprojected with GridToGeo, shifted
 * with ToWorking or FromWorking, then projected with GeoToGrid; results are built from two values,
 * so only X and Y survive.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using NetTopologySuite.Geometries;
using Coordinate = NetTopologySuite.Geometries.Coordinate;

namespace ElleVo.Gis.Core
{
    internal class RepojectorFactory
    {
        public static IReprojector CreateToWorking(IHorizontalCrs source, IProjectedCrs working)
        {
            // Projected is tested before geographic, so a CRS object implementing both interfaces
            // takes the projected path.
            if (source is IProjectedCrs projectedCrs)
            {
                // Matching CrsCode means both sides share one grid, so no datum or projection work
                // is done.
                var func = projectedCrs.CrsCode == working.CrsCode
                    ? CreateNopFunc(projectedCrs, working)
                    : CreateProj2DToWorkingFunc(projectedCrs, working);
                return CreateReprojector(func, projectedCrs.CrsCode, working.CrsCode);
            }

            if (source is IGeographic2DCrs geoCrs)
            {
                return CreateReprojector(CreateGeo2DToWorkingFunc(geoCrs, working), geoCrs.CrsCode, working.CrsCode);
            }

            // Reached when the source is neither projected nor 2D geographic; the exception
            // carries no message.
            throw new ArgumentException();
        }

        public static IReprojector CreateFromWorking(IProjectedCrs working, IHorizontalCrs target)
        {
            if (target is IProjectedCrs projectedCrs)
            {
                var func = projectedCrs.CrsCode == working.CrsCode
                    ? CreateNopFunc(working, projectedCrs)
                    : CreateWorkingToProj2DFunc(working, projectedCrs);
                return CreateReprojector(func, working.CrsCode, projectedCrs.CrsCode);
            }

            if (target is IGeographic2DCrs geoCrs)
            {
                return CreateReprojector(CreateWorkingToGeo2DFunc(working, geoCrs), working.CrsCode, geoCrs.CrsCode);
            }

            throw new ArgumentException();
        }

        private static IReprojector CreateReprojector(Func<Coordinate, Coordinate> func, int sourceId, int targetId)
        {
            return new Reprojector(func, sourceId, targetId);
        }

        private static Func<Coordinate, Coordinate> CreateNopFunc(IProjectedCrs sourceCrs, IProjectedCrs targetCrs)
        {
            // Returns the very instance passed in, so the result shares state with the input
            // coordinate, and Z or other ordinates stay intact, unlike the other paths.
            return c => { return c; };
        }

        private static Func<Coordinate, Coordinate> CreateGeo2DToWorkingFunc(IGeographic2DCrs sourceCrs, IProjectedCrs workingCrs)
        {
            return c =>
            {
                // Y is passed before X, matching the reverse conversion, which writes Lon into X
                // and Lat into Y.
                var geo = new Geographic2D(c[Ordinate.Y], c[Ordinate.X]);
                var geoW = sourceCrs.ToWorking(geo);
                var proj2d = workingCrs.GeoToGrid(geoW);

                return new Coordinate(proj2d.Easting.Value, proj2d.Northing.Value);
            };
        }

        private static Func<Coordinate, Coordinate> CreateProj2DToWorkingFunc(IProjectedCrs sourceCrs, IProjectedCrs workingCrs)
        {
            return c =>
            {
                var proj = new Projected2D(c[Ordinate.X], c[Ordinate.Y], sourceCrs.UoM);
                var geo = sourceCrs.GridToGeo(proj);
                // The datum shift uses the source CRS, while the projection to grid uses the
                // working CRS.
                var geoW = sourceCrs.ToWorking(geo);
                var outProj = workingCrs.GeoToGrid(geoW);

                return new Coordinate(outProj.Easting.Value, outProj.Northing.Value);
            };
        }

        private static Func<Coordinate, Coordinate> CreateWorkingToGeo2DFunc(IProjectedCrs workingCrs, IGeographic2DCrs targetCrs)
        {
            return c =>
            {
                var proj = new Projected2D(c[Ordinate.X], c[Ordinate.Y], workingCrs.UoM);
                var geo = workingCrs.GridToGeo(proj);
                var outGeo = targetCrs.FromWorking(geo);

                // Output puts longitude in X and latitude in Y, in decimal degrees.
                return new Coordinate(outGeo.Lon.DecimalDegrees, outGeo.Lat.DecimalDegrees);
            };
        }

        private static Func<Coordinate, Coordinate> CreateWorkingToProj2DFunc(IProjectedCrs workingCrs, IProjectedCrs targetCrs)
        {
            return c =>
            {
                var proj = new Projected2D(c[Ordinate.X], c[Ordinate.Y], workingCrs.UoM);
                var geo = workingCrs.GridToGeo(proj);
                // Here the target CRS performs the shift out of the working datum, the mirror of
                // ToWorking on the way in.
                var geoW = targetCrs.FromWorking(geo);
                var outProj = targetCrs.GeoToGrid(geoW);
                
                return new Coordinate(outProj.Easting.Value, outProj.Northing.Value);
            };
        }
    }
}
