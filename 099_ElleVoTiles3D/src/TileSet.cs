/*
 * Wraps one configured 3D-tile terrain source and answers elevation, profile, grid and bounds
 * queries against it. UpdateConfig builds a chain of Lazy values: Info is downloaded from Source,
 * the horizontal and vertical CRS are looked up from Info's ids, and the working-to-DTM
 * reprojector is built from the horizontal CRS. The root tile (level 0, 0, 0) is downloaded on
 * first use of Terrain. Each elevation query reprojects a working-CRS point into the DTM CRS,
 * samples Terrain, and converts the height back to the working vertical system. Profiles and grids
 * repeat that single-point query along lines.
 */
#nullable enable
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3DX.Data.Terrains;
using ElleVo.Maps3DX.Terrains;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.DTM.Tiles3D;
using ElleVo.NavViewCore.Visualizations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ElleVo.Tiles3D
{
    public class TileSet : IQueryableTileSet
    {
        /// <summary>
        /// Each of these Lazy fields is replaced by UpdateConfig, so nothing resolved or downloaded
        /// from an earlier config is reused afterwards.
        /// </summary>
        private Lazy<IHorizontalCrs?> _lazyHorizontalCrs;
        private Lazy<IReprojector?> _lazyWorkingToDtmHorizontalTransformation;
        private Lazy<IVerticalCrs?> _lazyVerticalCrs;
        private Lazy<TerrainTileData> terrain;
        private Lazy<TerrainInfo> info;

        public TileSet(TileSetConfig config)
        {
            // UpdateConfig has to run here because every lazy field and Config are first assigned
            // there.
            UpdateConfig(config);
        }

        public Guid Id => Config.Id;

        public string Name => Config.Name;

        public string Description => Config.Description;

        public double GridSpacing => 10;

        public bool IsUsed
        {
            get => Config.Enabled;
            set => Config.Enabled = value;
        }

        public TileSetConfig Config { get; private set; }

        public TerrainTileData Terrain => terrain.Value;
        public TerrainInfo Info => info.Value;
        public IReprojector? WorkingToDtmTransformation => _lazyWorkingToDtmHorizontalTransformation.Value;
        private IVerticalCrs? VerticalCrs => _lazyVerticalCrs.Value;

        /// <summary>
        /// Reading HorizontalCrs here forces Info and therefore the info download; a null CRS
        /// yields a null reprojector, which makes QueryElevation return Length.Invalid and
        /// IsInBounds return false.
        /// </summary>
        private IReprojector? CreateHorizontalTransformation()
        {
            return HorizontalCrs != null
                ? ReprojectorFactory.CreateFromCrs(Geodesy.Instance.Working, HorizontalCrs, Geodesy.Instance)
                : null;
        }

        /// <summary>
        /// An OutputCrsId of 0 falls back to the working CRS; a non-zero id with no matching
        /// projected system gives null.
        /// </summary>
        private IHorizontalCrs? FindHorizontalCrs()
        {
            return Info.OutputCrsId != 0
                ? Geodesy.Instance.ProjectedSystems.FirstOrDefault(s => s.CrsCode == Info.OutputCrsId)
                : Geodesy.Instance.Working;
        }

        /// <summary>
        /// As with the horizontal CRS, id 0 selects the default vertical CRS and an unmatched id
        /// gives null.
        /// </summary>
        private IVerticalCrs? FindVerticalCrs()
        {
            return Info.VerticalCrsId != 0
                ? Geodesy.Instance.AvailableVerticalCrs.FirstOrDefault(s => s.CrsCode == Info.VerticalCrsId)
                : Geodesy.Instance.VerticalCrs;
        }

        public IHorizontalCrs? HorizontalCrs => _lazyHorizontalCrs.Value;

        public string? Source
        {
            get
            {
                // Null when InfoPath cannot be turned into a full path; the Info and Terrain
                // downloads then receive a null Source.
                var fullPath = this.Config.InfoPath.ToFullpath();
                return fullPath != null ? TerrainUtilities.NormalizeTerrainSource(fullPath) : null;
            }
        }

        public int Priority => Config.Priority;
        public double Accuracy => 0;

        public bool Enabled => Config.Enabled;

        public void UpdateConfig(TileSetConfig config)
        {
            Config = config;
            // The lambdas read Source when they run, not now, so they see the Config assigned just
            // above.
            info = new Lazy<TerrainInfo>(() => TerrainInfo.DownloadTerrainInfo(Source));

            terrain = new Lazy<TerrainTileData>(() =>
                new TerrainTileData(TerrainTileDownloader.DownloadTile(TerrainUtilities.GetTileSource(Source, 0, 0, 0))));

            _lazyHorizontalCrs = new(FindHorizontalCrs);
            _lazyWorkingToDtmHorizontalTransformation = new(CreateHorizontalTransformation);
            _lazyVerticalCrs = new(FindVerticalCrs);
        }

        /// <summary>
        /// Dispatches on the runtime type; any coordinate other than Projected2D or Geographic2D
        /// gives Length.Invalid.
        /// </summary>
        public Length QueryElevation(Coordinate location) =>
            location switch
            {
                Projected2D projected2D => QueryElevation(projected2D),
                Geographic2D geographic2D => QueryElevation(geographic2D),
                _ => Length.Invalid
            };

        public Length QueryElevation(Projected2D projected)
        {
            if (WorkingToDtmTransformation is null)
            {
                return Length.Invalid;
            }
            var vCrs = VerticalCrs;
            if (vCrs == null)
            {
                return Length.Invalid;
            }

            // The reprojected point's Z goes into the sampling point along with X and Y.
            var dtmPoint = WorkingToDtmTransformation.Reproject(projected);
            var point = new Point3D(dtmPoint.GetXValue(), dtmPoint.GetYValue(), dtmPoint.GetZValue());
            var elevation = TerrainElevationCalculations.GetElevationProjected(Source, Terrain, point);
            // The sampled value is taken in the vertical CRS's unit, then ToWorking converts it to
            // the working vertical system.
            var vert1d = new Vertical1D(new Length(elevation, vCrs.UoM));
            return vCrs.ToWorking(vert1d).Height;
        }

        public Length QueryElevation(Geographic2D geo)
        {
            var projected = geo.ToProjected2D();
            return QueryElevation(projected);
        }

        /// <summary>
        /// The Select is deferred, so elevations are queried only when the sequence is enumerated,
        /// and again on every enumeration; Distance is measured from start, not from the previous
        /// point.
        /// </summary>
        public IEnumerable<ProfilePoint> QueryProfile(Projected2D start, Projected2D end, Length interval) =>
            Projected2D.GetPointsOnLine(start, end, interval).Select(pol => new ProfilePoint { Distance = start.DistanceTo(pol), Elevation = QueryElevation(pol) });

        public IEnumerable<ProfilePoint> QueryProfile(Geographic2D start, Geographic2D end, Length interval) =>
            start.GetPointsOnLine(end, interval).Select(pol =>
                new ProfilePoint { Distance = start.DistanceTo(pol), Elevation = QueryElevation(pol) });


        public IEnumerable<ProfilePointGeo> QueryGrid(Geographic2D start, Angle azimuth, Length distance,
            Length interval, int numLines = 1)
        {
            if (!start.IsValid)
            {
                return new List<ProfilePointGeo>();
            }
            if(!azimuth.IsValid)
            {
                return new List<ProfilePointGeo>();
            }
            // The first line is offset half the grid width at azimuth + 90°. For example, numLines
            // = 3 and interval = 10 m give an offset of 10 m, and the lines start 0, 10 and 20 m
            // from that point at azimuth − 90°.
            var startOfGrid = start.MoveBy(interval * (numLines - 1) / 2.0, azimuth + Angle.FromDegrees(90));
            var retVal = new List<ProfilePointGeo>();
            // With one line, divider is zero and the single line runs from start itself.
            var divider = interval * (numLines - 1) / 2.0;
            for (int i = 0; i < numLines; i++)
            {
                var lineStart = startOfGrid.MoveBy(interval * i, azimuth - Angle.FromDegrees(90));
                var lineEnd = lineStart.MoveBy(distance, azimuth);

                var xValueThisLine = divider.Inverse() + (interval * i);
                var newRetVal = lineStart.GetPointsOnLine(lineEnd, interval).Select(s => new ProfilePointGeo { Position = s, Elevation = this.QueryElevation(s), Y = lineStart.DistanceTo(s), X = xValueThisLine });
                // AddRange enumerates at once, so unlike QueryProfile every elevation in the grid
                // is queried before returning.
                retVal.AddRange(newRetVal);
            }
            return retVal;
        }

        public bool IsInBounds(Coordinate location)
        {
            var transformation = this.WorkingToDtmTransformation;
            if (transformation == null)
            {
                return false;
            }
            if (location is Projected2D projected2D)
            {
                var transformedPoint = transformation.Reproject(projected2D);
                var point = new Point3D(transformedPoint.GetXValue(), transformedPoint.GetYValue(),
                    transformedPoint.GetZValue());
                var inBounds = TerrainElevationCalculations.ContainsPoint(Terrain, point);
                return inBounds;
            }

            // Geographic points are converted and checked through the projected branch; any other
            // coordinate type is out of bounds.
            return (location is Geographic2D geographic2D && IsInBounds(geographic2D.ToProjected2D()));
        }
    }
}
