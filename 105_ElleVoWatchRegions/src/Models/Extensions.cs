/*
 * Turns picked points, point lists and CAD polylines into region configs through dialogs, and
 * converts coordinates and WKT text to NetTopologySuite geometries. All geometry building goes
 * through one cached factory tied to the working coordinate system. As a result, the SRID and
 * precision of created and parsed geometries follow that system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Routes;
using ElleVo.WatchRegions.ViewModels;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Coordinate = NetTopologySuite.Geometries.Coordinate;

namespace ElleVo.WatchRegions.Models
{
    static class Extensions
    {
        private static GeometryFactory geometryFactory;

        public static RegionConfig ToRegionConfig(this Projected2D coordinate)
        {
            var vm = new RegionBufferViewModel
            {
                Distance = Length.FromMetres(10)
            };

            // The dialog starts at 10 m. Any result other than true, including null, returns null
            // so callers can stop.
            if (DialogHelper.ShowDialog(vm) == true)
            {
                return RegionConfig.CreateCircle(coordinate, vm.Distance, vm.Name);
            }
            return null;
        }

        public static RegionConfig ToRegionConfig(this IList<Projected2D> coordinates)
        {
            var vm = new RegionFromCoordinatesViewModel
            {
                BufferDistance = Length.FromMetres(0)
            };

            var dialogResult = DialogHelper.ShowDialog(vm);

            if (dialogResult != true)
            {
                return null;
            }

            // Only Line and Polygon are handled; any other selected type throws
            // ArgumentOutOfRangeException even though the dialog was confirmed.
            switch (vm.SelectedRegionType)
            {
                case RegionType.Line:
                    return RegionConfig.CreateLineString(coordinates, vm.BufferDistance, vm.Name);
                case RegionType.Polygon:
                    return RegionConfig.CreatePolygon(coordinates, vm.BufferDistance, vm.Name);
            }
            throw new ArgumentOutOfRangeException();
        }

        public static RegionConfig ToRegionConfig(this PolylineEntity polyline)
        {
            var vm = new RegionFromCoordinatesViewModel
            {
                BufferDistance = Length.FromMetres(0)
            };

            var dialogResult = DialogHelper.ShowDialog(vm);

            if (dialogResult != true)
            {
                return null;
            }

            // The polyline is flattened, with a 1 m length argument, only after the dialog is
            // confirmed, so a cancel does no flattening.
            var flatten = polyline.Flatten(Length.FromMetres(1)).ToList();

            switch (vm.SelectedRegionType)
            {
                case RegionType.Line:
                    {
                        return RegionConfig.CreateLineString(flatten, vm.BufferDistance, vm.Name);
                    }
                case RegionType.Polygon:
                    {
                        return RegionConfig.CreatePolygon(flatten, vm.BufferDistance, vm.Name);
                    }
            }
            throw new ArgumentOutOfRangeException();
        }
        private static GeometryFactory GeometryFactory
        {
            get
            {
                // The factory is rebuilt when none exists yet or when the working CRS code has
                // changed, so each access returns one whose SRID matches the current working
                // system.
                if (geometryFactory?.SRID != Geodesy.Instance.Working.CrsCode)
                {
                    // A fixed precision model with scale 1000 rounds coordinates to thousandths;
                    // for example, 12.34567 becomes 12.346.
                    geometryFactory = new GeometryFactory(precisionModel: new PrecisionModel(1000),
                        srid: Geodesy.Instance.Working.CrsCode);
                }
                return geometryFactory;
            }
        }

        public static LineString CreateLineString(this IList<Projected2D> coordinates)
        {
            return GeometryFactory.CreateLineString(coordinates.Select(item =>
                new Coordinate { X = item.GetXValue(), Y = item.GetYValue() }).ToArray());
        }

        public static Polygon CreatePolygon(this IList<Projected2D> coordinates)
        {
            var ntsCoordinates = coordinates.Select(proj => new Coordinate
            {
                X = proj.GetXValue(),
                Y = proj.GetYValue()
            }).ToList();
            // A polygon ring must be closed. With points A, B, C where A differs from C, a copy of
            // A is appended, giving A, B, C, A. Lists that are already closed, or that have two
            // points or fewer, are passed on as they are.
            if (coordinates.Count > 2 && !coordinates.First().Equals(coordinates.Last()))
            {
                ntsCoordinates.Add(new Coordinate(ntsCoordinates.First()));
            }
            return GeometryFactory.CreatePolygon(ntsCoordinates.ToArray());
        }

        public static Point CreatePoint(this Projected2D coordinate)
        {
            return GeometryFactory.CreatePoint(new Coordinate(coordinate.GetXValue(), coordinate.GetYValue()));
        }

        public static string ToGeometryString(this Geometry geometry)
        {
            // Output dimension 3 lets Z values appear in the text when the geometry carries them.
            var writer = new WKTWriter(3);
            return writer.Write(geometry);
        }

        public static Geometry ToGeometry(this string geometryString)
        {
            // Parsing with the shared factory gives the result the working CRS as its SRID and the
            // same precision rounding.
            var  reader= new WKTReader(GeometryFactory);
            return reader.Read(geometryString);
        }
    }
}
