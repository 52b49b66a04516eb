/*
 * Describes one watch region: an id, a name, an enabled flag, a geometry stored as text with its
 * EPSG CRS code, a buffer distance, and the source of the geometry. That source is either static
 * text or a guidance data source referenced by DataSourceId. Static factories build static point,
 * polygon or line-string regions from projected coordinates. CreateNext builds the next region of
 * a list, taking defaults from the chosen source and settings from the last existing region. A
 * copy constructor and a property-by-property Equals let callers clone regions and compare them by
 * value.
 */
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using NetTopologySuite.Geometries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.WatchRegions.Models
{
    internal class RegionConfig : IEquatable<RegionConfig>
    {
        public static string GeometryTag = "Geometry";
        public static string EpsgCrsIdTag = "EpsgCrsId";
        public static string IdTag = "Id";

        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }

        /// <summary>
        /// EPSG code of the CRS the Geometry text is in; CreateNext sets -1 for a new static region
        /// that has no geometry yet.
        /// </summary>
        public int EpsgCrsId { get; set; }

        /// <summary>
        /// Used by the non-static sources: the Id of the guidance body, line or network-shared
        /// guidance item that the region follows.
        /// </summary>
        public Guid DataSourceId { get; set; }
        public string Geometry { get; set; }
        public GeometrySource GeometrySource { get; set; }
        public Length BufferDistance { get; set; }

        /// <summary>
        /// Builds a static circular region as a single point whose buffer distance is the radius;
        /// the CRS code comes from the coordinate.
        /// </summary>
        public static RegionConfig CreateCircle(Projected2D coordinate, Length radius, string name)
        {
            var point = Extensions.CreatePoint(coordinate)
                .ToGeometryString();

            var retVal = new RegionConfig(Guid.NewGuid())
            {
                Name = name,
                EpsgCrsId = coordinate.CrsCode,
                Geometry = point,
                BufferDistance = radius,
                GeometrySource = GeometrySource.Static
            };

            return retVal;
        }

        public static RegionConfig CreatePolygon(IList<Projected2D> coordinates, Length bufferDistance, string name)
        {
            var geom = Extensions.CreatePolygon(coordinates)
                .ToGeometryString();

            var retVal = new RegionConfig(Guid.NewGuid())
            {
                Name = name,
                EpsgCrsId = coordinates.First().CrsCode, //must all be the same
                Geometry = geom,
                BufferDistance = bufferDistance,
                GeometrySource = GeometrySource.Static
            };

            return retVal;
        }

        public static RegionConfig CreateLineString(IList<Projected2D> coordinates, Length bufferDistance, string name)
        {
            var geom = Extensions.CreateLineString(coordinates)
                .ToGeometryString();

            var retVal = new RegionConfig(Guid.NewGuid())
            {
                Name = name,
                EpsgCrsId = coordinates.First().CrsCode, //must all be the same
                Geometry = geom,
                BufferDistance = bufferDistance,
                GeometrySource = GeometrySource.Static
            };

            return retVal;
        }

        /// <summary>
        /// Sets the source-specific defaults first. If existing has any entry, it then copies
        /// IsEnabled and BufferDistance from the last one and names the new region by incrementing
        /// that entry's name. With an empty list, the constructor defaults stay (name "Region",
        /// enabled) and the buffer stays at 50.
        /// </summary>
        public static RegionConfig CreateNext(
            IEnumerable<RegionConfig> existing, 
            GeometrySource source, 
            IGuidanceObjectService guidanceObjectService, 
            IGuidanceServiceEx guidanceService)
        {
            var retVal = new RegionConfig(Guid.NewGuid());
            retVal.GeometrySource = source;
            retVal.BufferDistance = Length.FromProjected2D(50); //default 50
            switch (source)
            {
                case GeometrySource.Static:
                    retVal.Geometry = Point.Empty.AsText();
                    retVal.EpsgCrsId = -1;
                    break;
                case GeometrySource.Body:
                    // First throws when no matching object exists, so the Body, Guidance and Line
                    // sources each need at least one matching guidance object or item.
                    var body = guidanceObjectService.AllGuidanceObjectsOfType<GuidanceBody>().First();
                retVal.DataSourceId = body.Id;
                break;
                case GeometrySource.Guidance:
                    var calc = guidanceService.Items.Where(s => s.IsNetworkShared).First();
                    retVal.DataSourceId = calc.Id;
                    break;
                case GeometrySource.Line:
                    var line = guidanceObjectService.AllGuidanceObjectsOfType<Guidance3DLine>().First();
                    retVal.DataSourceId = line.Id;
                    break;
                default:
                    throw new NotImplementedException();
            }

            var previous = existing.LastOrDefault();
            if (previous == null)
            {
                return retVal;
            }

            retVal.IsEnabled = previous.IsEnabled;
            retVal.BufferDistance = previous.BufferDistance;
            retVal.Name = previous.Name.IncrementAlphanumeric();
            retVal.GeometrySource = source;

            return retVal;
        }

        public RegionConfig()
        {
            Name = "Region";
            IsEnabled = true;
            BufferDistance = Length.Empty;
            Geometry = Point.Empty.ToString();
            GeometrySource = GeometrySource.Static;
        }

        public RegionConfig(Guid id) : this()
        {
            Id = id;
        }

        /// <summary>
        /// Copies all eight properties directly without running the default constructor; a null
        /// other throws on the first property access.
        /// </summary>
        public RegionConfig(RegionConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            IsEnabled = other.IsEnabled;
            EpsgCrsId = other.EpsgCrsId;
            DataSourceId = other.DataSourceId;

            Geometry = other.Geometry;
            BufferDistance = other.BufferDistance;
            GeometrySource = other.GeometrySource;
        }

        public bool Equals(RegionConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Compares every property; Geometry is compared character by character with
            // SequenceEqual, which throws if either Geometry is null.
            return Name == other.Name
                && Id == other.Id
                && IsEnabled == other.IsEnabled
                && DataSourceId == other.DataSourceId
                && GeometrySource == other.GeometrySource
                && EpsgCrsId == other.EpsgCrsId
                && Geometry.SequenceEqual(other.Geometry)
                && BufferDistance.Equals(other.BufferDistance);
        }
    }
}
