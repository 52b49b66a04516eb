/*
 * Base type for digital terrain models backed by a stored Dtm record. Most properties pass
 * straight through to that record. The CRS objects, the reprojection and the unpacked height grid
 * are derived from it on demand and cached. Elevation queries, in geographic or projected
 * coordinates, are brought into the DTM's horizontal CRS, checked against the extents rectangle
 * and interpolated from the packed grid, whose vertical offset links the DTM datum to the working
 * one. Profile and grid queries sample points along lines and query each point. Subclasses supply
 * UpdateDtm.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.NavViewCore.DTM;
using ElleVo.Surface.SqlSurface.CommandModel;
using ElleVo.Surface.SqlSurface.DomainModel;
using Microsoft.SqlServer.Types;

namespace ElleVo.Surface.SqlSurface.Models
{
    public abstract class DtmBase : IDtm, IQueryableDtm, IUniqueName
    {
        protected Dtm dtm;
        protected IHorizontalCrs horizontalCrs;
        protected IVerticalCrs verticalCrs;
        protected PackedGrid gridData;
        protected SqlGeometry extentsLocal;
        protected Rect extentsRect;
        /// <summary>
        /// Resolved through the IoC container on the first read of MapLayerRenderService, then
        /// reused.
        /// </summary>
        private Lazy<IMapLayerRenderService> _lazyMapRenderService;
        IReprojector workingToDtmTransformation;

        internal abstract void UpdateDtm(DtmUpdateSpec spec);

        protected DtmBase(Dtm dtm)
        {
            if (dtm == null) throw new ArgumentNullException();

            this.dtm = dtm;
            // Set once from the record's bounds; QueryElevation returns Length.Invalid for any
            // point outside this rectangle.
            extentsRect = new Rect(new Point(dtm.MinX, dtm.MinY), new Point(dtm.MaxX, dtm.MaxY));
            _lazyMapRenderService = new Lazy<IMapLayerRenderService>(CreateMapRenderService);
        }

        private IMapLayerRenderService CreateMapRenderService()
        {
            return IoC.Get<MapRenderService>();
        }

        #region IDtm implementation

        public Guid Id => dtm.UniqueId;

        public int DbId => dtm.Id;

        public string Name => dtm.Name;

        public string Description => dtm.Description;

        public double GridSpacing => dtm.GridSpacing;

        public int HorzSRID => dtm.HorzSRID;

        public int VertSRID => dtm.VertSRID;

        public bool IsUsed => dtm.IsUsed;

        public bool Display => dtm.Display;

        public int Priority => dtm.Priority;

        public double Accuracy => dtm.Accuracy;

        public IHorizontalCrs HorizontalCrs
        {
            get
            {
                // The cached CRS is reused only while its code still matches HorzSRID. Otherwise
                // it is looked up again, and it is null when no available CRS has that code.
                if (horizontalCrs != null && horizontalCrs.CrsCode == dtm.HorzSRID)
                    return horizontalCrs;
                horizontalCrs =
                    Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(i => i.CrsCode == dtm.HorzSRID);
                return horizontalCrs;
            }
        }

        public IVerticalCrs VerticalCrs
        {
            get
            {
                // Same caching rule as HorizontalCrs, checked against VertSRID and the available
                // vertical CRS list.
                if (verticalCrs != null && verticalCrs.CrsCode == dtm.VertSRID)
                    return verticalCrs;
                verticalCrs =
                    Geodesy.Instance.AvailableVerticalCrs.FirstOrDefault(i => i.CrsCode == dtm.VertSRID);
                return verticalCrs;
            }
        }

        public IReprojector WorkingToDtmTransformation
        {
            get
            {
                // Rebuilt whenever the working geographic CRS or HorzSRID no longer matches the
                // cached reprojector's source or target, so a change to either takes effect on the
                // next query.
                if (workingToDtmTransformation == null ||
                    workingToDtmTransformation.SourceCrsId !=
                    Geodesy.Instance.Working.Geog2DCrsCode ||
                    workingToDtmTransformation.TargetCrsId != HorzSRID)
                {
                    workingToDtmTransformation =
                        ReprojectorFactory.CreateFromCrs(
                            Geodesy.Instance.Working.SourceGeographic2DCrs,
                            HorizontalCrs,
                            Geodesy.Instance);
                }

                return workingToDtmTransformation;
            }
        }

        public IMapLayerRenderService MapLayerRenderService => _lazyMapRenderService.Value;

        public int NumPoints => dtm.NumPoints;

        public double MinX => dtm.MinX;

        public double MaxX => dtm.MaxX;

        public double MinY => dtm.MinY;

        public double MaxY => dtm.MaxY;

        public double MinZ => dtm.MinZ;

        public double MaxZ => dtm.MaxZ;

        public DateTime RevisionDate => dtm.RevisionDate;

        public PackedGrid GridData
        {
            get
            {
                // The packed bytes are decoded only on first use or after the vertical CRS code
                // changes, while the offset below is recomputed on every get.
                if (gridData == null || gridData.VerticalCrs.CrsCode != VertSRID)
                {
                    using (var s = new MemoryStream(dtm.GridData))
                    {
                        gridData = new PackedGrid(s, VerticalCrs, 0)
                        { Id = dtm.UniqueId };
                    }
                }

                // in a vertical transform, the height is reference against the ellipsoid,
                // so the vector [0 0 0] is transformed to the offset between the two
                // height datums.
                var offset = 0.0;
                // The offset stays 0 when the DTM's vertical CRS is the same object as the working
                // one. Otherwise a height of 0 in the DTM datum is taken to the working datum and
                // expressed back in the DTM unit. The result, for example 1.5, is handed to the
                // grid as VerticalOffset.
                if (!ReferenceEquals(Geodesy.Instance.VerticalCrs, VerticalCrs))
                {
                    var point = new Vertical1D(new Length(0, VerticalCrs.UoM));
                    var xformed = VerticalCrs.ToWorking(point).Height;
                    var xformedAsCrs = xformed.ToUnitType(VerticalCrs.UoM);
                    offset = xformedAsCrs.Value;
                }

                gridData.VerticalOffset = offset;

                return gridData;
            }
        }



        private static SqlGeometry ReadSqlGeometry(SqlDataReader reader, string columnName)
        {
            // Gets the named column as a byte stream and deserialises it with SqlGeometry.Read.
            var sqlBytes = reader.GetSqlBytes(reader.GetOrdinal(columnName));
            var sg = new SqlGeometry();
            using (var str = sqlBytes.Stream)
            {
                sg.Read(new BinaryReader(str));
            }

            return sg;
        }

        private Length QueryElevation(Coordinate sourceCoordinate)
        {
            return this.QueryElevation(new Point(sourceCoordinate.GetXValue(), sourceCoordinate.GetYValue()));
        }

        private Length QueryElevation(Point sourcePoint)
        {
            // Points outside the extents, and points where interpolation gives NaN, return
            // Length.Invalid instead of throwing. Valid heights are labelled with the working
            // vertical CRS unit.
            if (extentsRect.Contains(sourcePoint))
            {
                var zValue = GridData.Interpolate(sourcePoint.X, sourcePoint.Y);
                if (!double.IsNaN(zValue))
                {
                    return new Length(zValue, Geodesy.Instance.VerticalCrs.UoM);
                }
            }

            return Length.Invalid;
        }

        public Length QueryElevation(Projected2D location)
        {
            // A projected point in another CRS is first converted to geographic and then passes
            // through the working-to-DTM reprojection; only a point already in HorzSRID is used
            // directly.
            if (location.CrsCode != HorzSRID)
            {
                return this.QueryElevation(location.ToGeographic2D());
            }
            var point = location.ToPoint();
            return this.QueryElevation(point);
        }

        public Length QueryElevation(Geographic2D location)
        {
            try
            {
                // A CRS code of 0 is taken to mean the working geographic CRS.
                if (location.CrsCode == 0) location.CrsCode = Geodesy.Instance.Working.Geog2DCrsCode;

                var reprojector = WorkingToDtmTransformation;
                if (reprojector == null)
                {
                    System.Diagnostics.Trace.WriteLine("Invalid Geodesy - cannot query elevation");
                    return Length.Invalid;
                }

                var otherPoint = reprojector.Reproject(location);
                var point = new Point(otherPoint.GetXValue(), otherPoint.GetYValue());
                return this.QueryElevation(point);
            }
            catch (Exception)
            {
                // Any exception from reprojection or lookup becomes Length.Invalid, so this method
                // never throws to its caller.
                return Length.Invalid;
            }
        }

        public IEnumerable<ProfilePoint> QueryProfile(Projected2D start, Projected2D end, Length interval)
        {
            // The Select is lazy: elevations are queried only when the caller enumerates, and
            // again on each further enumeration.
            return Projected2D.GetPointsOnLine(start, end, interval)
                .Select(
                    pol =>
                        new ProfilePoint
                        { Distance = start.DistanceTo(pol), Elevation = this.QueryElevation(pol) });
        }

        public IEnumerable<ProfilePoint> QueryProfile(Geographic2D start, Geographic2D end, Length interval)
        {
            return start.GetPointsOnLine(end, interval)
                .Select(
                    pol =>
                        new ProfilePoint
                        { Distance = start.DistanceTo(pol), Elevation = this.QueryElevation(pol) });
        }

        public IEnumerable<ProfilePointGeo> QueryGrid(
            Geographic2D start,
            Angle azimuth,
            Length distance,
            Length interval,
            int numLines = 1)
        {
            // An invalid start or azimuth gives an empty list rather than an exception.
            if (!start.IsValid) return new List<ProfilePointGeo>();
            if (!azimuth.IsValid) return new List<ProfilePointGeo>();

            // The first line starts half the total width to the azimuth+90° side, and each later
            // line steps one interval toward azimuth−90°, so the lines are centred on start. With
            // numLines 3 and interval 10 m, the lines lie 10 m to each side and through start,
            // with X values of −10, 0 and 10.
            var alignment1 = start.MoveBy(interval * (numLines - 1) / 2.0, azimuth + Angle.FromDegrees(90));
            var result = new List<ProfilePointGeo>();

            var leftOffset = interval * (numLines - 1) / 2.0;

            for (var c = 0; c < numLines; c++)
            {
                var lineStart = alignment1.MoveBy(interval * c, azimuth - Angle.FromDegrees(90));
                var lineEnd = lineStart.MoveBy(distance, azimuth);

                var xValueThisLine = leftOffset.Inverse() + (interval * c);

                var line = lineStart.GetPointsOnLine(lineEnd, interval).Select(
                    s =>
                        new ProfilePointGeo
                        {
                            Position = s,
                            Elevation = this.QueryElevation(s),
                            Y = lineStart.DistanceTo(s),
                            X = xValueThisLine
                        });
                // AddRange enumerates each line at once, so, unlike QueryProfile, all elevations
                // are queried before the method returns.
                result.AddRange(line);
            }

            return result;
        }

        public event EventHandler Changed;

        public void NotifyChanged()
        {
            // Handlers run synchronously on the caller's thread.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        #endregion IDtm implementation
    }
}
