/*
 * Turns an ordered list of route nodes into projected geometry and reshapes that geometry for
 * drawing and towing. Each node has a geographic position and may carry a radius. CreateSegments
 * walks the nodes once and emits line, circular-curve and optional ray segments, carrying grid,
 * scaled and true stationing. The With* methods add run-in and run-out legs to a segment list.
 * ToNodes, ToPolyline, ToPoints and the offset routines turn segments back into nodes, polyline
 * vertices (a negative radius marks a clockwise arc), sample points or side lines. The layback
 * routines invert negative stationing so they can always walk stations upward, and the
 * true-station helpers step along geodesics or rhumb lines on the working ellipsoid from
 * Geodesy.Instance.
 */
namespace ElleVo.NavViewCore.Routes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using ElleVo.Common;
    using ElleVo.Common.Cad;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics;
    using ElleVo.Geodetics.Extensions;
    using GeographicLib;

    /// <summary>
    /// Holds only static members, and most of them are extension methods on node or segment lists,
    /// so calls can be chained such as
    /// segments.ToLaybackPolyline(...).WithRunIn(...).WithRunOut(...).
    /// </summary>
    public static class RouteHelpers
    {
        #region Private Members

        private static bool dumpLineDetails;

        /// <summary>
        /// Builds the grid line between two consecutive straight nodes and labels it with their
        /// names. True station data is the geodesic range and bearing between the geographic
        /// positions, and is added only when the caller asks for it. Scaled station data is added
        /// only when both nodes carry a scaled station, because its length is the difference of the
        /// two.
        /// </summary>
        private static LineSegment CreateLineSegment(
            NodeData sol,
            NodeData eol,
            bool includeTrueStationData)
        {
            var segment = new LineSegment(sol.Projected2D, eol.Projected2D).WithLabel(sol.Node.Name, eol.Node.Name);
            if (includeTrueStationData)
            {
                var rangeBearing = sol.Node.Geographic2D.TrueRangeBearing(eol.Node.Geographic2D);
                segment.TrueStationData = new StationData
                                              {
                                                  ForwardAzimuth = rangeBearing.Bearing,
                                                  SegmentLength = rangeBearing.Range,
                                              };
            }

            // Both ends need a scaled station, since one end alone gives no length. Without both,
            // the segment keeps only its grid stationing.
            if (sol.Node.HasScaledStation && eol.Node.HasScaledStation)
            {
                var scaledSegmentLength = eol.Node.ScaledStation - sol.Node.ScaledStation;
                // The scale factor is scaled length over grid length. Example: scaled stations
                // 1000 and 1100 give 100; over a grid length of 99.8 the factor is about 1.002. A
                // grid length of zero would divide by zero, which ValidateRoute or MakeValid rule
                // out by rejecting equal consecutive positions.
                var scaleFactor = scaledSegmentLength.Projected2DValue / segment.SegmentLength.Projected2DValue;
                // The scaled data takes the grid forward bearing, not the true bearing, so the two
                // station sets can differ in azimuth as well as length.
                segment.ScaledStationData = new StationData
                                                {
                                                    ForwardAzimuth = segment.ForwardBearing,
                                                    SegmentLength = scaledSegmentLength,
                                                    StationScaleFactor = scaleFactor,
                                                    StationAtStart = sol.Node.ScaledStation,
                                                    StationAtEnd = eol.Node.ScaledStation,
                                                };
            }

            return segment;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Walks the nodes with one shared enumerator. A node without a radius closes a line from
        /// the previous node. A node with a radius starts an inner loop that reads ahead for the
        /// exit direction and chains curves while the following nodes also have radii. Null entries
        /// are skipped in both loops. The result is empty when the list has fewer than two entries,
        /// nulls counted, and a list with only one usable node also yields no segments.
        /// </summary>
        public static IList<ISegment> CreateSegments(
            IList<Node> nodes,
            IProjectedCrs projectedCrs = null,
            bool includeRunIn = false,
            bool includeRunOut = false)
        {
            // Without a CRS argument the working projection of the shared Geodesy instance is
            // used, both for node conversion and for the run-in and run-out rays.
            if (projectedCrs == null)
            {
                projectedCrs = Geodesy.Instance.Working;
            }

            // A single radius node anywhere turns off true station data for every straight line in
            // this call, so true stationing is produced only for all-straight routes.
            var hasCC = nodes.Any(i => i != null && i.HasRadius);
            var segments = new List<ISegment>();
            if (nodes.Count < 2)
            {
                return segments;
            }

            // The run-in uses the first two list entries as they stand, so a null in either of
            // them reaches CreateRunIn unfiltered.
            if (includeRunIn)
            {
                segments.Add(CreateRunIn(nodes, projectedCrs.GeoToGrid));
            }

            NodeData prev = null;
            using (var enumerator = nodes.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current == null)
                    {
                        continue;
                    }

                    // Null entries are skipped before conversion.
                    var data = enumerator.Current.ToNodeData(projectedCrs);

                    // The first non-null node only seeds prev; a segment needs two ends.
                    if (prev == null)
                    {
                        // prime the pump
                        prev = data;
                        continue;
                    }

                    // Straight node: close the line from prev and make this node the new start.
                    if (!data.Node.HasRadius)
                    {
                        var segment = CreateLineSegment(prev, data, !hasCC);
                        segments.Add(segment);
                        prev = data;
                        continue;
                    }

                    // Here data is a curve's PI. The inner loop consumes nodes from the same
                    // enumerator, so the outer loop never sees them again. If the enumeration ends
                    // here, a radius on the final node produces neither a curve nor a closing
                    // line.
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current == null)
                        {
                            continue;
                        }

                        var next = enumerator.Current.ToNodeData(projectedCrs);
                        // The curve sits at the PI with its back tangent pointing to prev and its
                        // forward tangent pointing to next, and uses the PI node's radius. Its PC
                        // therefore lies on the prev side and its PT on the next side.
                        var curve = new CircularCurve(data.Projected2D, prev.Point - data.Point, next.Point - data.Point, data.Node.Radius);

                        var name = data.Node.Name ?? string.Empty;
                        string pcName, ptName;
                        // Derives tangent-point labels from the PI name. Example: "PI5" gives
                        // "PC5" and "PT5", while "A" gives "PC-A" and "PT-A". A null name is
                        // treated as empty and gives "PC-" and "PT-".
                        if (name.ToUpper().Contains("PI"))
                        {
                            pcName = name.ReplaceInsensitive("PI", "PC");
                            ptName = name.ReplaceInsensitive("PI", "PT");
                        }
                        else
                        {
                            pcName = $"PC-{name}";
                            ptName = $"PT-{name}";
                        }

                        // If prev is a plain point, the back tangent is a line from it to this
                        // curve's PC. If prev was itself a curve PI, the last segment added is
                        // that curve, and its PT should meet this PC.
                        if (!prev.Node.HasRadius)
                        {
                            var line = new LineSegment(prev.Projected2D, curve.PC).WithLabel(prev.Node.Name, pcName);
                            segments.Add(line);
                        }
                        else
                        {
                            var cs = segments.Last() as CircularCurveSegment;
                            // Consecutive curves whose PT and PC lie more than 5 mm apart get a
                            // bridging line between them. Within 5 mm they are left to touch, so
                            // no zero-length line is emitted.
                            if (cs != null && cs.CircularCurve.PT.DistanceTo(curve.PC) > Length.FromMetres(0.005))
                            {
                                var hackLine = new LineSegment(cs.CircularCurve.PT, curve.PC).WithLabel(cs.EndLabel, pcName);
                                segments.Add(hackLine);
                            }
                        }

                        // The curve is labelled with PC, PI and PT names, which ToNodes and
                        // ToLabelledPolyline later read back.
                        var curveSegment = new CircularCurveSegment(curve).WithLabel(pcName, data.Node.Name, ptName);
                        segments.Add(curveSegment);

                        // When next is a plain node, the forward tangent PT to next closes the
                        // curve run. After the break the outer loop sets prev to next, so the
                        // following segment starts there.
                        if (!next.Node.HasRadius)
                        {
                            var line = new LineSegment(curve.PT, next.Projected2D).WithLabel(ptName, next.Node.Name);
                            segments.Add(line);
                            prev = data;
                            data = next;
                            break;
                        }

                        // Next also has a radius, so it becomes the PI of the following curve, and
                        // this PI serves as its back-tangent point.
                        prev = data;
                        data = next;
                    }

                    // Reached after a straight-run break or when the nodes run out; the last node
                    // handled becomes the start for the next outer step.
                    prev = data;
                }
            }

            // The run-out uses the last two list entries, even if the route's geometry ends on a
            // curve.
            if (includeRunOut)
            {
                segments.Add(CreateRunOut(nodes, projectedCrs.GeoToGrid));
            }

            return segments;
        }

        /// <summary>
        /// Create Run-In segment from the first two entries in a list of nodes
        /// </summary>
        public static RaySegment CreateRunIn(
            IList<Node> nodes,
            Func<Geographic2D, Projected2D> conversion)
        {
            if (nodes.Count < 2)
            {
                throw new ArgumentException("Must have at least two nodes");
            }

            // The first two entries are taken raw; nulls and invalid positions are not skipped as
            // in CreateSegments.
            var item = nodes.Take(2).ToArray();
            var ref0 = item[0].ToNodeData(conversion);
            var ref1 = item[1].ToNodeData(conversion);

            // The ray is anchored at the first node and points along the first leg. With false as
            // the third argument its reference is not at its start, so the ray runs up to the
            // first node from behind, which ToLineSegment and ExtractSections rely on.
            var raySegment = new RaySegment(ref0.Projected2D, (ref1.Point - ref0.Point), false);
            raySegment.WithLabel("Run-in", ref0.Node.Name);
            // The true forward azimuth is the geodesic azimuth from the first node to the second,
            // set on the ray's true station data.
            var bearing = ref0.Node.Geographic2D.AzimuthTo(ref1.Node.Geographic2D);
            raySegment.TrueStationData.ForwardAzimuth = bearing;

            return raySegment;
        }

        /// <summary>
        /// Create Run-Out segment from the last two entries in a list of nodes
        /// </summary>
        public static RaySegment CreateRunOut(
            IList<Node> nodes,
            Func<Geographic2D, Projected2D> conversion)
        {
            if (nodes.Count < 2)
            {
                throw new ArgumentException("Must have at least two nodes");
            }

            // Skip(Count - 2) leaves exactly the last two entries, since Count is at least two
            // here.
            var items = nodes.Skip(nodes.Count - 2).Take(2).ToArray();
            var ref0 = items[0].ToNodeData(conversion);
            var ref1 = items[1].ToNodeData(conversion);

            // The ray starts at the last node with its reference at the start and points along the
            // last leg, so it extends beyond the route end.
            var raySegment = new RaySegment(ref1.Projected2D, (ref1.Point - ref0.Point), true)
                                 .WithLabel(ref1.Node.Name, "Run-out");
            var bearing = ref0.Node.Geographic2D.AzimuthTo(ref1.Node.Geographic2D);
            raySegment.TrueStationData.ForwardAzimuth = bearing;
            return raySegment;
        }

        /// <summary>
        /// Cuts a ray down to a finite line of the given grid length measured from its reference.
        /// An empty distance returns null. A ray with its reference at the start gives reference to
        /// point; otherwise the line runs from the point up to the reference, so its direction
        /// always follows the ray's.
        /// </summary>
        public static LineSegment ToLineSegment(this RaySegment raySegment, Length distance)
        {
            if (distance == Length.Empty)
            {
                return null;
            }

            var refPoint = raySegment.CreatePointOnLine(distance, Length.Empty);
            var segment = raySegment.IsReferenceAtStart
                              ? new LineSegment(raySegment.ReferencePosition, refPoint)
                              : new LineSegment(refPoint, raySegment.ReferencePosition);
            // The new line's start station is the ray's start station when the reference leads.
            // Otherwise it is the ray's station at the given distance, that is, the station of the
            // new start point.
            var station =
                raySegment.IsReferenceAtStart
                    ? raySegment.StationAtStart
                    : raySegment.GetStation(distance);
            segment.SetStationData(station, raySegment.StationScaleFactor);
            return segment;
        }

        /// <summary>
        /// Prepends a straight run-in by extending the first segment backwards, and mutates and
        /// returns the same list. The first segment must be a LineSegment; anything else casts to
        /// null.
        /// </summary>
        public static IList<ISegment> WithRunInLineSegment(
            this IList<ISegment> segments,
            Length distance)
        {
            if (segments == null || !segments.Any())
            {
                throw new ArgumentException("Invalid segments");
            }

            if (!distance.IsValid)
            {
                throw new ArgumentException("Invalid distance");
            }

            var inSegment = segments.First() as LineSegment;
            // The inverted distance asks for a point behind the first line's start, on the same
            // bearing.
            var inPoint = inSegment.CreatePointOnLine(distance.Inverse(), Length.Empty);
            var lineSegment = new LineSegment(inPoint, inSegment.Start).WithLabel("RI", inSegment.StartLabel);
            // Stationing continues backwards at the first line's scale factor. Example: a start
            // station of 500, distance 50 and factor 1.002 give 449.9 at the run-in start.
            lineSegment.SetStationData(inSegment.StationAtStart - (distance * inSegment.StationScaleFactor), inSegment.StationScaleFactor);
            segments.Insert(0, lineSegment);

            return segments;
        }

        /// <summary>
        /// Appends a straight run-out continuing the last segment, and mutates and returns the same
        /// list. The last segment must be a LineSegment.
        /// </summary>
        public static IList<ISegment> WithRunOutLineSegment(
            this IList<ISegment> segments,
            Length distance)
        {
            if (segments == null || !segments.Any())
            {
                throw new ArgumentException("Invalid segments");
            }

            if (!distance.IsValid)
            {
                throw new ArgumentException("Invalid distance");
            }

            var outSegment = segments.Last() as LineSegment;
            // The point is measured from the last line's start, so its length plus the distance
            // lands that far beyond its end.
            var outPoint = outSegment.CreatePointOnLine(outSegment.SegmentLength + distance, Length.Empty);
            var lineSegment = new LineSegment(outSegment.End, outPoint).WithLabel(outSegment.EndLabel, "RO");
            // The run-out starts at the last line's end station and keeps its scale factor, so
            // stationing stays continuous.
            lineSegment.SetStationData(outSegment.StationAtEnd, outSegment.StationScaleFactor);
            segments.Add(lineSegment);

            return segments;
        }

        /// <summary>
        /// Same run-in as the overload above, plus true station data when a CRS is given and the
        /// first segment already has true stationing.
        /// </summary>
        public static IList<ISegment> WithRunInLineSegment(
            this IList<ISegment> segments,
            Length distance,
            IProjectedCrs projectedCrs)
        {
            if (segments == null || !segments.Any())
            {
                throw new ArgumentException("Invalid segments");
            }

            if (!distance.IsValid)
            {
                throw new ArgumentException("Invalid distance");
            }

            var inSegment = segments.First() as LineSegment;
            var inPoint = inSegment.CreatePointOnLine(distance.Inverse(), Length.Empty);
            var lineSegment = new LineSegment(inPoint, inSegment.Start).WithLabel("RI", inSegment.StartLabel);
            lineSegment.SetStationData(inSegment.StationAtStart - (distance * inSegment.StationScaleFactor), inSegment.StationScaleFactor);
            if (projectedCrs != null && inSegment.TrueStationData != null)
            {
                // The new line's grid ends are converted back to geographic positions so that its
                // true length and bearing are geodesic rather than grid values.
                var start = projectedCrs.GridToGeo(lineSegment.Start);
                var end = projectedCrs.GridToGeo(lineSegment.End);
                var rangeBearing = start.TrueRangeBearing(end);
                lineSegment.TrueStationData = new StationData
                                                  {
                                                      ForwardAzimuth = rangeBearing.Bearing,
                                                      SegmentLength = rangeBearing.Range,
                                                  };
                // The true station counts back from the first segment's true start by the geodesic
                // length, with a factor of 1 because true stationing is not scaled.
                lineSegment.TrueStationData.SetStationData(
                    inSegment.TrueStationData.StationAtStart - rangeBearing.Range,
                    1);
            }

            segments.Insert(0, lineSegment);

            return segments;
        }

        /// <summary>
        /// Same run-out as the overload above, plus true station data when a CRS is given and the
        /// last segment has true stationing.
        /// </summary>
        public static IList<ISegment> WithRunOutLineSegment(
            this IList<ISegment> segments,
            Length distance,
            IProjectedCrs projectedCrs)
        {
            if (segments == null || !segments.Any())
            {
                throw new ArgumentException("Invalid segments");
            }

            if (!distance.IsValid)
            {
                throw new ArgumentException("Invalid distance");
            }

            var outSegment = segments.Last() as LineSegment;
            var outPoint = outSegment.CreatePointOnLine(outSegment.SegmentLength + distance, Length.Empty);
            var lineSegment = new LineSegment(outSegment.End, outPoint).WithLabel(outSegment.EndLabel, "RO");
            lineSegment.SetStationData(outSegment.StationAtEnd, outSegment.StationScaleFactor);
            if (projectedCrs != null && outSegment.TrueStationData != null)
            {
                var start = projectedCrs.GridToGeo(lineSegment.Start);
                var end = projectedCrs.GridToGeo(lineSegment.End);
                var rangeBearing = start.TrueRangeBearing(end);
                lineSegment.TrueStationData = new StationData
                                                  {
                                                      ForwardAzimuth = rangeBearing.Bearing,
                                                      SegmentLength = rangeBearing.Range,
                                                  };
                // True stationing starts at the last segment's true end station, so it stays
                // continuous into the run-out.
                lineSegment.TrueStationData.SetStationData(
                    outSegment.TrueStationData.StationAtEnd,
                    1);
            }

            segments.Add(lineSegment);

            return segments;
        }

        /// <summary>
        /// Gives the arc length whose chord has the given middle ordinate m on radius R. The
        /// half-angle θ satisfies cos θ = 1 - m/R, and the arc length is 2Rθ. Example: R = 1000 m
        /// and m = 0.5 m give θ ≈ 0.03162 rad and an arc of about 63.25 m.
        /// </summary>
        private static Length CurveLengthFromMiddleOrdinate(
            Length radius,
            Length midOrdinate)
        {
            var value = Math.Acos(1 - (midOrdinate.Metres / radius.Metres)) * 2d * radius.Metres;
            return Length.FromMetres(value);
        }

        /// <summary>
        /// Replaces the route with chord lines laid back by the given distance. Curves are split
        /// into chords no longer than the arc that keeps their middle ordinate within
        /// maxMidOrdinate. Vertices come from GetLaybackTargetPosition, and the output lines carry
        /// no labels or station data.
        /// </summary>
        public static IList<ISegment> FlattenCurves(
            this IList<ISegment> segments,
            Length maxMidOrdinate,
            Length layback)
        {
            if (segments == null && !segments.Any())
            {
                throw new ArgumentException(nameof(segments));
            }

            if (!maxMidOrdinate.IsValid)
            {
                throw new ArgumentException("midOrdinate");
            }

            if (!layback.IsValid)
            {
                throw new ArgumentException(nameof(layback));
            }

            // With no chord limit and no layback there is nothing to change, so the original list
            // is returned as it is, not a copy.
            if (maxMidOrdinate == Length.Empty && layback == Length.Empty)
            {
                return segments;
            }

            var points = new List<Projected2D>();
            for (int i = 0; i < segments.Count; i++)
            {
                // The very first vertex is taken at the route start with zero layback.
                if (i == 0)
                {
                    var point = segments[i].GetLaybackTargetPosition(Length.Empty, Length.Empty);
                    points.Add(point);
                }

                // A curve adds its start, laid back, as the corner where the previous leg ends.
                if (segments[i] is CircularCurveSegment)
                {
                    // straightness correction
                    var pointCorrection = segments[i].GetLaybackTargetPosition(Length.Empty, layback);
                    points.Add(pointCorrection);

                    if (maxMidOrdinate != Length.Empty)
                    {
                        var cs = segments[i] as CircularCurveSegment;
                        var arcLength = CurveLengthFromMiddleOrdinate(cs.CircularCurve.Radius, maxMidOrdinate);
                        // Chord count is the whole number of limit arcs in the curve plus one, so
                        // every chord is shorter than the limit. Example: a 200 m curve and a
                        // 63.25 m limit give floor(3.16) + 1 = 4 chords of 50 m, with interior
                        // vertices at 50, 100 and 150.
                        var nCurves = Math.Floor(cs.SegmentLength.Metres / arcLength.Metres);
                        nCurves++;
                        var delta = Length.FromMetres(cs.SegmentLength.Metres / nCurves);
                        for (int j = 1; j < nCurves; j++)
                        {
                            var value = delta * j;
                            var point = segments[i].GetLaybackTargetPosition(value, layback);
                            points.Add(point);
                        }
                    }
                }
                else
                {
                    // A line adds the laid-back end of the segment before it, so each corner
                    // between segments is taken from the earlier segment.
                    if (i == 0)
                    {
                        continue;
                    }

                    var pointFlat = segments[i - 1].GetLaybackTargetPosition(segments[i - 1].SegmentLength, layback);
                    points.Add(pointFlat);
                }

                // The last segment also adds its own laid-back end, which closes the chain.
                if (i == segments.Count - 1)
                {
                    var point = segments[i].GetLaybackTargetPosition(segments[i].SegmentLength, layback);
                    points.Add(point);
                }
            }

            // Consecutive vertices become lines, so n vertices give n - 1 segments.
            var adjustedSegments = new List<ISegment>();
            for (int i = 1; i < points.Count; i++)
            {
                adjustedSegments.Add(new LineSegment(points[i - 1], points[i]));
            }

            return adjustedSegments;
        }

        /// <summary>
        /// Finds radius nodes whose two neighbours both lie one radius away from them, within 0.25
        /// m. Such a node is taken as a curve centre between its PC and PT. It is moved to the PI
        /// from CircularCurve.PIFromCC and renamed from CC to PI, and its neighbours are deleted.
        /// The Node objects are changed in place. A radius node in first or last position has no
        /// neighbour on one side and causes an index error.
        /// </summary>
        public static IEnumerable<Node> ConvertCCToPI(
            IEnumerable<Node> items)
        {
            // Without any radius node the input enumerable is returned as it is, not copied into a
            // list.
            if (!items.Any(i => i.HasRadius))
            {
                return items;
            }

            var nodes = items.ToList();
            var idxList = new List<int>();
            for (int idx = 0; idx < nodes.Count; idx++)
            {
                if (nodes[idx].HasRadius)
                {
                    idxList.Add(idx);
                }
            }

            var deleteIdxList = new List<int>();
            for (var i = 0; i < idxList.Count; i++)
            {
                var idx = idxList[i];
                var previous = nodes[idx - 1];
                var middle = nodes[idx];
                var next = nodes[idx + 1];

                var radius = middle.Radius;

                var middleProjected = middle.Geographic2D.ToProjected2D();
                var previousProjected = previous.Geographic2D.ToProjected2D();
                // The neighbour distance must match the radius within 0.25 m. Example: radius 500
                // and distance 500.2 pass, but 500.3 skips the node, which keeps its radius and
                // position.
                if (Math.Abs((middleProjected.DistanceTo(previousProjected) - radius).Metres) >= 0.25) continue;

                var nextProjected = next.Geographic2D.ToProjected2D();
                if (Math.Abs((middleProjected.DistanceTo(nextProjected) - radius).Metres) >= 0.25) continue;

                var pi = CircularCurve.PIFromCC(previousProjected, middleProjected, nextProjected, radius);

                middle.Geographic2D = pi.ToGeographic2D();
                // The PI is a new horizontal position, so the old elevation no longer applies and
                // is marked invalid.
                middle.Elevation = Length.Invalid;
                middle.Name = middle.Name.ReplaceInsensitive("CC", "PI");
                Trace.WriteLine(string.Format("Converted node {0} from a CC to a PI", middle.Name ?? idx.ToString()));

                deleteIdxList.Add(idx - 1);
                deleteIdxList.Add(idx + 1);
            }

            // Indices are added in ascending order. Distinct keeps that order and drops a
            // neighbour shared by two centres, and Reverse removes from the highest index down so
            // the lower ones stay valid. Example: [1,3,3,5] becomes [5,3,1].
            if (deleteIdxList.Any())
            {
                foreach (var item in deleteIdxList.Distinct().Reverse())
                {
                    nodes.RemoveAt(item);
                }
            }

            return nodes;
        }

        /// <summary>
        /// Throws on the first problem found: fewer than two nodes, an invalid position, or two
        /// consecutive nodes at the same position. Messages name a node by its Name or else by its
        /// 1-based position; a blank or whitespace name counts as missing. The conversion argument
        /// is not read.
        /// </summary>
        public static void ValidateRoute(
            IList<Node> nodes,
            Func<Geographic2D, Projected2D> conversion)
        {
            if (nodes.Count < 2)
            {
                throw new ArgumentException("Route must contain at least two nodes.");
            }

            Node previous = null;
            for (int i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                if (!node.Geographic2D.IsValid)
                {
                    throw new ArgumentException($"Node ({(!string.IsNullOrWhiteSpace(node.Name) ? node.Name : (i + 1).ToString())}) has an invalid position");
                }

                // Only adjacent nodes are compared, so a route may revisit an earlier position
                // later on.
                if (previous != null && previous.Geographic2D == node.Geographic2D)
                {
                    throw new ArgumentException($"Node ({(!string.IsNullOrWhiteSpace(previous.Name) ? previous.Name : i.ToString())}) and ({(!string.IsNullOrWhiteSpace(node.Name) ? node.Name : (i + 1).ToString())}) cannot have the same position");
                }

                previous = node;
            }
        }

        public static bool HasInvalidNodes(
            this IEnumerable<Node> nodes)
        {
            return nodes.Any(i => !i.Geographic2D.IsValid);
        }

        /// <summary>
        /// Returns the same instance when nothing is invalid and a new list otherwise, so callers
        /// must use the return value.
        /// </summary>
        public static List<Node> RemoveInvalidNodes(
            this List<Node> nodes)
        {
            if (!nodes.HasInvalidNodes())
            {
                return nodes;
            }

            var newnodes = new List<Node>();
            foreach (var node in nodes.Select(i => i))
            {
                if (node.Geographic2D.IsValid)
                {
                    newnodes.Add(node);
                }
            }

            return newnodes;
        }

        /// <summary>
        /// Checks only adjacent pairs for equal positions, matching what ValidateRoute rejects. An
        /// empty or single-node list has no pair and gives false.
        /// </summary>
        public static bool HasDuplicates(
            this IList<Node> nodes)
        {
            if (nodes.Count == 0) return false;
            for (var i = 1; i < nodes.Count; i++)
            {
                var n0 = nodes[i - 1];
                var n1 = nodes[i];

                if (n0.Geographic2D == n1.Geographic2D)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps the first node and each later node that differs from its own predecessor in the
        /// input, so a run of equal positions collapses to its first. Example: A, A, A, B gives A,
        /// B. Like RemoveInvalidNodes, it may return the input list itself.
        /// </summary>
        public static List<Node> RemoveDuplicates(
            this List<Node> nodes)
        {
            if (!nodes.HasDuplicates())
            {
                return nodes;
            }

            var newnodes = new List<Node> { nodes[0] };
            for (var i = 1; i < nodes.Count; i++)
            {
                var n0 = nodes[i - 1];
                var n1 = nodes[i];
                if (n0.Geographic2D == n1.Geographic2D)
                    continue;

                newnodes.Add(n1);

            }

            return newnodes;
        }

        /// <summary>
        /// Removes invalid positions and adjacent repeats in a single pass, always into a new list.
        /// Repeats are compared with the last node kept, so A, invalid, A gives just A.
        /// </summary>
        public static IList<Node> MakeValid(
            IList<Node> nodes,
            Func<Geographic2D, Projected2D> conversion)
        {
            var nc = new List<Node>(nodes.Count);
            Node prev = null;
            for (var idx = 0; idx < nodes.Count; idx++)
            {
                var next = nodes[idx];
                if (!next.Geographic2D.IsValid)
                {
                    continue;
                }

                if ((prev != null) && (prev.Geographic2D == next.Geographic2D))
                {
                    continue;
                }

                nc.Add(next);
                prev = next;
            }

            return nc;
        }

        /// <summary>
        /// Builds a corridor outline: the vertices offset by distance1 in route order, followed by
        /// those offset by distance2 in reverse. With the two distances on opposite sides of the
        /// route, the ring runs up one side and back down the other. The first point is not
        /// repeated at the end.
        /// </summary>
        public static IList<Projected2D> Buffer(
            IList<ISegment> segments,
            Length distance1,
            Length distance2)
        {
            var points = Offset(segments, distance1);
            foreach (var point in Offset(segments, distance2).Reverse())
            {
                points.Add(point);
            }

            return points;
        }

        /// <summary>
        /// Rebuilds nodes from segments, the reverse of CreateSegments. A line adds its start node
        /// only when it is first or follows another line, because a tangent after a curve starts at
        /// the PT. A curve adds its PI, with its radius when withRadius is set. Example: line A to
        /// PC1, curve at PI1, line PT1 to B gives A, PI1, B.
        /// </summary>
        public static IList<Node> ToNodes(
            this IList<ISegment> segments,
            Func<Projected2D, Geographic2D> conversion,
            bool withRadius = false)
        {
            if (!(segments.First() is LineSegment))
            {
                throw new ArgumentException("segments must start with LineSegment");
            }

            if (!(segments.Last() is LineSegment))
            {
                throw new ArgumentException("segments must end with LineSegment");
            }

            var nodes = new List<Node>();
            ISegment prev = null;

            foreach (var segment in segments)
            {
                if (segment is LineSegment)
                {
                    if (prev == null || prev is LineSegment)
                    {
                        var line = segment as LineSegment;
                        nodes.Add(new Node { Geographic2D = conversion(line.Start), Name = line.StartLabel });
                    }
                }
                else if (segment is CircularCurveSegment)
                {
                    var curve = segment as CircularCurveSegment;
                    nodes.Add(
                        new Node
                            {
                                Geographic2D = conversion(curve.CircularCurve.PI),
                                Name = curve.PILabel,
                                Radius = withRadius ? curve.CircularCurve.Radius : Length.Invalid
                            });
                }

                prev = segment;
            }

            // The route end comes from the last line's end, which the check above requires.
            var end = (segments.Last() as LineSegment);
            nodes.Add(new Node { Geographic2D = conversion(end.End), Name = end.EndLabel });
            return nodes;
        }

        /// <summary>
        /// Offsets a chain of straight lines and returns its corner points. A single line gives
        /// both ends of its offset. Otherwise each pair of neighbouring offsets adds their
        /// intersection. The first pair also adds the first start and the last pair the final end,
        /// but only when that pair intersects; a non-intersecting pair adds no point at all.
        /// </summary>
        public static IList<Projected2D> Offset(
            IList<ISegment> segments,
            Length distance)
        {
            if (segments.Any(i => i is RaySegment || i is CircularCurveSegment))
            {
                throw new ArgumentException("Only line segments are supported");
            }

            var points = new List<Projected2D>();
            if (segments.Count == 1)
            {
                var offset = segments.First().CreateOffset(distance) as LineSegment;
                points.Add(offset.Start);
                points.Add(offset.End);
            }
            else
            {
                for (int i = 1; i < segments.Count; i++)
                {
                    var segment0 = segments[i - 1];
                    var segment1 = segments[i];
                    var offset0 = segment0.CreateOffset(distance) as LineSegment;
                    var offset1 = segment1.CreateOffset(distance) as LineSegment;

                    var interSect = offset0.Intersect(offset1);
                    if (interSect.IntersectionType != IntersectionType.None)
                    {
                        if (i == 1)
                        {
                            points.Add(offset0.Start);
                        }

                        points.Add(interSect.Projected2D);

                        if (i == (segments.Count - 1))
                        {
                            points.Add(offset1.End);
                        }
                    }
                }
            }

            return points;
        }

        /// <summary>
        /// Offsets every segment and rejoins the offsets into a continuous chain. Neighbouring
        /// offset lines are trimmed or extended to their intersection. With insertCurves, a PFIP or
        /// NFIP intersection instead keeps both lines and puts a curve of radius distance at the
        /// corner. Segments between two non-adjacent lines that cross are then removed, and the
        /// remainder is rejoined by a recursive call with zero offset.
        /// </summary>
        public static IList<ISegment> CreateOffsetSegments(
            this IList<ISegment> segments,
            Length distance,
            bool insertCurves = false)
        {
            var os = new List<ISegment>();
            foreach (var segment in segments)
            {
                os.Add(segment.CreateOffset(distance));
            }

            // A single offset needs no joining.
            if (os.Count == 1)
            {
                return os;
            }

            var newSegments = new List<ISegment>();
            for (var i = 1; i < os.Count; i++)
            {
                var os0 = os[i - 1];
                var os1 = os[i];
                var lineSegment0 = os0 as LineSegment;
                var lineSegment1 = os1 as LineSegment;

                if (lineSegment0 != null && lineSegment1 != null)
                {
                    var intersect = lineSegment0.Intersect(lineSegment1);

                    if (insertCurves && (intersect.IntersectionType == IntersectionType.PFIP ||
                                         intersect.IntersectionType == IntersectionType.NFIP))
                    {
                        newSegments.Add(lineSegment0);

                        var cc = new CircularCurveSegment(
                            new CircularCurve(intersect.Projected2D, -lineSegment0.B, lineSegment1.B, distance));
                        newSegments.Add(cc);

                        if (i == os.Count - 1)
                        {
                            newSegments.Add(lineSegment1);
                        }

                        continue;
                    }

                    if (intersect.IntersectionType != IntersectionType.None)
                    {
                        // The first line is cut at the intersection. Writing the trimmed second
                        // line back into os means the next pair starts from the corner just made.
                        newSegments.Add(new LineSegment(lineSegment0.Start, intersect.Projected2D));
                        // If the intersection is the very object that ends the next line, that
                        // line is left as it is rather than rebuilt from one point to itself.
                        if (!ReferenceEquals(intersect.Projected2D, lineSegment1.End))
                        {
                            os[i] = new LineSegment(intersect.Projected2D, lineSegment1.End);
                            if (i == os.Count - 1)
                            {
                                newSegments.Add(os[i]);
                            }
                        }

                        continue;
                    }

                    // Without an intersection, for example with parallel offsets, the first line
                    // is kept and the next is replaced by one from its end, so the chain has no
                    // gap.
                    newSegments.Add(lineSegment0);
                    os[i] = new LineSegment(lineSegment0.End, lineSegment1.End);
                    continue;
                }

                // A pair involving a curve or ray is not joined; the earlier segment is added
                // unchanged, and the last one is added at the end.
                newSegments.Add(os0);

                if (i == os.Count - 1)
                {
                    newSegments.Add(os1);
                }
            }

            // Remove overlapping segments
            var remSegments = new List<int>();
            // Pairs start two apart because neighbours were just joined and always touch.
            for (var j = 0; j < newSegments.Count; j++)
            {
                for (var k = j + 2; k < newSegments.Count; k++)
                {
                    var segment0 = newSegments[j];
                    var segment1 = newSegments[k];
                    var lineSegment0 = segment0 as LineSegment;
                    var lineSegment1 = segment1 as LineSegment;

                    if (lineSegment0 == null || lineSegment1 == null ||
                        lineSegment0.Intersect(lineSegment1).IntersectionType != IntersectionType.TIP ||
                        lineSegment1.Intersect(lineSegment0).IntersectionType != IntersectionType.TIP)
                        continue;

                    // Every segment strictly between two crossing lines is marked; this cuts out
                    // small loops that offsets form on the inside of sharp turns.
                    for (var l = j + 1; l < k; l++)
                    {
                        remSegments.Add(l);
                    }
                }
            }

            if (remSegments.Any())
            {
                foreach (var item in remSegments.Distinct().Reverse())
                {
                    newSegments.RemoveAt(item);
                }

                // After removal, the remaining neighbours no longer meet, so one more pass with
                // zero offset joins them without moving them.
                return CreateOffsetSegments(newSegments, Length.Empty);
            }

            return newSegments;
        }

        /// <summary>
        /// Produces polyline vertices, in the given unit, for the route offset by distance.
        /// Line-to-line corners use the intersection of the offsets. A curve adds its offset PC
        /// with a signed radius, negative when clockwise, and a line following a curve adds its
        /// start and, when last, its end.
        /// </summary>
        public static IList<PolylineNodeR> CreateOffsetPolyline(
            this IList<ISegment> segments,
            Length distance,
            LengthUnit uom)
        {
            var nodes = new List<PolylineNodeR>();
            for (var i = 1; i < segments.Count; i++)
            {
                var segment0 = segments[i - 1];
                var segment1 = segments[i];
                var offset0 = segment0.CreateOffset(distance);
                var offset1 = segment1.CreateOffset(distance);
                var lineSegment0 = offset0 as LineSegment;
                var lineSegment1 = offset1 as LineSegment;
                var curveSegment0 = offset0 as CircularCurveSegment;
                var curveSegment1 = offset1 as CircularCurveSegment;

                if (lineSegment0 != null && lineSegment1 != null)
                {
                    var interSect = lineSegment0.Intersect(lineSegment1);
                    if (interSect.IntersectionType != IntersectionType.None)
                    {
                        if (i == 1)
                        {
                            // The route's first offset point is added only on the first pair, and
                            // only when that pair has an intersection.
                            nodes.Add(lineSegment0.Start.ToPoint(uom));
                        }

                        nodes.Add(interSect.Projected2D.ToPoint(uom));

                        if (i == segments.Count - 1)
                        {
                            nodes.Add(lineSegment1.End.ToPoint(uom));
                        }
                    }
                }
                else if (lineSegment0 != null && curveSegment1 != null)
                {
                    if (i == 1)
                    {
                        nodes.Add(lineSegment0.Start.ToPoint(uom));
                    }

                    PolylineNodeR node = curveSegment1.CircularCurve.PC.ToPoint(uom);
                    node.Radius = curveSegment1.CircularCurve.Radius.ToUnitType(uom).Value;
                    if (curveSegment1.CircularCurve.IsClockwise)
                    {
                        node.Radius = -node.Radius;
                    }

                    nodes.Add(node);
                }
                else if (curveSegment0 != null && curveSegment1 != null)
                {
                    PolylineNodeR node = curveSegment1.CircularCurve.PC.ToPoint(uom);
                    node.Radius = curveSegment1.CircularCurve.Radius.ToUnitType(uom).Value;
                    if (curveSegment1.CircularCurve.IsClockwise)
                    {
                        node.Radius = -node.Radius;
                    }

                    nodes.Add(node);
                }
                else if (curveSegment0 != null && lineSegment1 != null)
                {
                    nodes.Add(lineSegment1.Start.ToPoint(uom));
                    if (i == segments.Count - 1)
                    {
                        nodes.Add(lineSegment1.End.ToPoint(uom));
                    }
                }
            }

            return nodes;
        }

        /// <summary>
        /// Resolves the unit code to a Unit and uses the overload below.
        /// </summary>
        public static IList<PolylineNodeR> ToPolyline(
            this IList<ISegment> segments,
            LengthUnit unit)
        {
            return segments.ToPolyline(LengthUnits.GetUnit(unit));
        }

        /// <summary>
        /// Turns segments into polyline vertices. Each line gives its start. Each curve gives its
        /// PC, with its radius (negative when clockwise) and bulge describing the arc to the next
        /// vertex. The final vertex comes from the last segment's end. A ray gives no vertex except
        /// its reference point when it comes last. An empty or null list throws.
        /// </summary>
        public static IList<PolylineNodeR> ToPolyline(
            this IList<ISegment> segments,
            Unit unit)
        {
            if (segments == null || !segments.Any())
            {
                throw new ArgumentException();
            }

            var nodes = new List<PolylineNodeR>();
            foreach (var segment in segments)
            {
                if (segment is LineSegment line)
                {
                    nodes.Add(line.Start.ToPoint(unit));
                }
                else if (segment is CircularCurveSegment curve)
                {
                    PolylineNodeR node = curve.CircularCurve.PC.ToPoint(unit);
                    node.Radius = curve.CircularCurve.Radius.ToUnitType(unit).Value;
                    if (curve.CircularCurve.IsClockwise)
                    {
                        node.Radius = -node.Radius;
                    }

                    node.Bulge = curve.CircularCurve.Bulge;
                    nodes.Add(node);
                }
            }

            // Only the final vertex depends on the last segment's type; a curve ending the list
            // closes with its PT, which also carries the radius and bulge.
            var last = segments.Last();

            if (last is LineSegment end)
            {
                nodes.Add(end.End.ToPoint(unit));
            }
            else if (last is CircularCurveSegment curveSegment)
            {
                PolylineNodeR node = curveSegment.CircularCurve.PT.ToPoint(unit);
                node.Radius = curveSegment.CircularCurve.Radius.ToUnitType(unit).Value;
                if (curveSegment.CircularCurve.IsClockwise)
                {
                    node.Radius = -node.Radius;
                }

                node.Bulge = curveSegment.CircularCurve.Bulge;
                nodes.Add(node);
            }
            else if (last is RaySegment raySegment)
            {
                nodes.Add(raySegment.ReferencePosition.ToPoint(unit));
            }

            return nodes;
        }

        /// <summary>
        /// Gives the vertices of a single segment in either direction. Backwards, a curve starts at
        /// its PT but keeps the same radius sign and bulge. A ray yields nothing. The method is an
        /// iterator, so the null check throws only when enumeration begins, not at the call.
        /// </summary>
        public static IEnumerable<PolylineNodeR> ToPolyline(
            this ISegment segment,
            Unit unit,
            bool forward)
        {
            if (segment == null)
            {
                throw new ArgumentException();
            }

            if (segment is LineSegment line)
            {
                if (forward)
                {
                    yield return line.Start.ToPoint(unit);
                    yield return line.End.ToPoint(unit);
                }
                else
                {
                    yield return line.End.ToPoint(unit);
                    yield return line.Start.ToPoint(unit);
                }
            }
            else if (segment is CircularCurveSegment curve)
            {
                if (forward)
                {
                    PolylineNodeR node = curve.CircularCurve.PC.ToPoint(unit);
                    node.Radius = curve.CircularCurve.Radius.ToUnitType(unit).Value;
                    if (curve.CircularCurve.IsClockwise)
                    {
                        node.Radius = -node.Radius;
                    }

                    node.Bulge = curve.CircularCurve.Bulge;
                    yield return node;
                    yield return curve.CircularCurve.PT.ToPoint(unit);
                }
                else
                {
                    PolylineNodeR node = curve.CircularCurve.PT.ToPoint(unit);
                    node.Radius = curve.CircularCurve.Radius.ToUnitType(unit).Value;
                    if (curve.CircularCurve.IsClockwise)
                    {
                        node.Radius = -node.Radius;
                    }

                    node.Bulge = curve.CircularCurve.Bulge;
                    yield return node;
                    yield return curve.CircularCurve.PC.ToPoint(unit);
                }
            }
        }

        /// <summary>
        /// Samples the route as plain points in the projected unit. Each segment is sampled from
        /// its own start every interval, and then its end or PT is added. Example: a 25 m segment
        /// with a 10 m interval gives points at 10, 20 and 25. The interval must be positive or the
        /// sampling loop never ends.
        /// </summary>
        public static IList<Point> ToPoints(
            this IList<ISegment> segments,
            Length interval)
        {
            var points = new List<Point>();
            var first = segments.FirstOrDefault();

            // The opening point is the first segment's start or PC; a ray in first place adds
            // none.
            if (first != null)
            {
                if (first is LineSegment)
                {
                    points.Add((first as LineSegment).Start.ToPoint(Length.Projected2DUnit));
                }
                else if (first is CircularCurveSegment)
                {
                    points.Add((first as CircularCurveSegment).CircularCurve.PC.ToPoint(Length.Projected2DUnit));
                }
            }

            foreach (var segment in segments)
            {
                for (var sta = interval; sta < segment.SegmentLength; sta += interval)
                {
                    points.Add(segment.CreatePointOnLine(sta, Length.FromMetres(0)).ToPoint(Length.Projected2DUnit));
                }

                if (segment is LineSegment)
                {
                    points.Add((segment as LineSegment).End.ToPoint(Length.Projected2DUnit));
                }
                else if (segment is CircularCurveSegment)
                {
                    points.Add((segment as CircularCurveSegment).CircularCurve.PT.ToPoint(Length.Projected2DUnit));
                }
            }

            return points;
        }

        /// <summary>
        /// Like ToPolyline, but each vertex also carries the label of the route point it came from.
        /// The list must start and end with a LineSegment. A curve adds its PC, with radius, bulge
        /// and StartLabel, and its PT with EndLabel. A line following a curve is skipped because
        /// its start is that PT.
        /// </summary>
        public static IList<PolylineNodeRLabel> ToLabelledPolyline(
            this IList<ISegment> segments,
            LengthUnit uom)
        {
            if (segments == null || !segments.Any())
            {
                throw new ArgumentException();
            }

            var nodes = new List<PolylineNodeRLabel>();

            var start = segments.First() as LineSegment;
            if (start == null)
            {
                throw new ArgumentException("Segment does not start with LineSegment");
            }

            var end = segments.Last() as LineSegment;
            if (end == null)
            {
                throw new ArgumentException("Segment does not end with LineSegment");
            }

            // The first line's start is added here; the loop begins at index 1, so it is not added
            // twice.
            PolylineNodeRLabel startNode = start.Start.ToPoint(uom);
            startNode.Label = start.StartLabel;
            nodes.Add(startNode);

            var prevSegment = (ISegment)start;
            for (var i = 1; i < segments.Count; i++)
            {
                var next = segments[i];
                var nextAsLine = next as LineSegment;
                if (nextAsLine != null)
                {
                    if (prevSegment is LineSegment)
                    {
                        PolylineNodeRLabel node = nextAsLine.Start.ToPoint(uom);
                        node.Label = nextAsLine.StartLabel;
                        nodes.Add(node);
                    }
                }
                else
                {
                    var nextAsCurve = next as CircularCurveSegment;
                    if (nextAsCurve != null)
                    {
                        PolylineNodeRLabel node = nextAsCurve.CircularCurve.PC.ToPoint(uom);
                        node.Radius = nextAsCurve.CircularCurve.Radius.ToUnitType(uom).Value;
                        if (nextAsCurve.CircularCurve.IsClockwise)
                        {
                            node.Radius = -node.Radius;
                        }

                        node.Bulge = nextAsCurve.CircularCurve.Bulge;
                        node.Label = nextAsCurve.StartLabel;
                        nodes.Add(node);

                        PolylineNodeRLabel endNode = nextAsCurve.CircularCurve.PT.ToPoint(uom);
                        endNode.Label = nextAsCurve.EndLabel;
                        nodes.Add(endNode);
                    }
                }

                prevSegment = next;
            }

            // The route end closes the list with the last line's end label.
            PolylineNodeRLabel endNode2 = end.End.ToPoint(uom);
            endNode2.Label = end.EndLabel;
            nodes.Add(endNode2);

            return nodes;
        }

        /// <summary>
        /// Gives each layback algorithm with a short display name and a description, in the order
        /// they are yielded, for selection lists.
        /// </summary>
        public static IEnumerable<Tuple<LaybackRouteAlgorithm, string, string>> LaybackRouteAlgorithmOptions
        {
            get
            {
                yield return Tuple.Create(
                    LaybackRouteAlgorithm.True,
                    "True",
                    "The mathematically correct layback route");
                yield return Tuple.Create(
                    LaybackRouteAlgorithm.StartOfSegment,
                    "Start of Segment",
                                    "Special option that only projects forward on the start of segments at an alter course.\r\n. " +
                                    "Note: This is NOT the true layback route.");
                yield return Tuple.Create(
                    LaybackRouteAlgorithm.EndOfSegment,
                    "End of Segment",
                                    "Special option that only projects forward on the end of segments at an alter course.\r\n. " +
                                    "Note: This is NOT the true layback route.");
                yield return Tuple.Create(
                    LaybackRouteAlgorithm.Average,
                    "Average of Start/End",
                                    "Special option that uses the average of the start and end of segment projections at an alter course.\r\n. " + 
                                    "Note: This is NOT the true layback route.");
            }
        }

        /// <summary>
        /// Chooses which vertices ToLaybackPolyline emits at each change of course.
        /// </summary>
        public enum LaybackRouteAlgorithm
        {
            True,
            StartOfSegment,
            Average,
            EndOfSegment,

            // Named by the layback connection (078) for its default and for barge track export;
            // ToLaybackPolyline has no case of its own for these, so they build the true layback
            // route, as its default branch does.
            BestFit,
            LaybackApex,
            OrdinateToRoute,
            Survey,
            Zero,
        }

        /// <summary>
        /// Copies each segment with its station and scale factor negated, so a route whose
        /// stationing falls along its direction reads as rising. Example: a line starting at
        /// station 1200 with factor -1 becomes one starting at -1200 with factor +1. A ray is set
        /// from its reference station. Other segment types are dropped. Enumeration is lazy, so
        /// nothing is copied until the result is read.
        /// </summary>
        public static IEnumerable<ISegment> InverseStationing(
            this IEnumerable<ISegment> segments)
        {
            foreach (var segment in segments)
            {
                if (segment is RaySegment ray)
                {
                    var newSegment = new RaySegment(ray);
                    newSegment.SetStationData(ray.StationAtReference.Inverse(), -ray.StationScaleFactor);
                    yield return newSegment;
                }
                else if (segment is LineSegment line)
                {
                    var newSegment = new LineSegment(line);
                    newSegment.SetStationData(line.StationAtStart.Inverse(), -line.StationScaleFactor);
                    yield return newSegment;
                }
                else if (segment is CircularCurveSegment curve)
                {
                    var newSegment = new CircularCurveSegment(curve);
                    newSegment.SetStationData(curve.StationAtStart.Inverse(), -curve.StationScaleFactor);
                    yield return newSegment;
                }
            }
        }

        /// <summary>
        /// Negates each breakpoint's station and leaves the layback as it is, matching
        /// InverseStationing.
        /// </summary>
        public static IEnumerable<StationLayback> InverseStations(
            this IEnumerable<StationLayback> items)
        {
            return items.Select(i => new StationLayback { Station = i.Station.Inverse(), Layback = i.Layback });
        }

        /// <summary>
        /// Negates both station ends of each layback range and leaves the laybacks unchanged.
        /// </summary>
        public static IEnumerable<LaybackSegment> InverseStations(
            this IEnumerable<LaybackSegment> items)
        {
            return items.Select(
                i => new LaybackSegment
                         {
                             StartStation = i.StartStation.Inverse(),
                             StartLayback = i.StartLayback,
                             EndStation = i.EndStation.Inverse(),
                             EndLayback = i.EndLayback
                         });
        }

        /// <summary>
        /// Builds the towed track from breakpoints, each setting the layback from its station
        /// onwards; the first breakpoint must be at station zero. Breakpoints are put in the
        /// route's stationing order and closed with an infinite sentinel. For negative stationing,
        /// route and breakpoints are both negated, so one forward walk handles either direction.
        /// Each segment then yields its laid-back start, steps at the breakpoints it crosses, and
        /// corner vertices chosen by the algorithm.
        /// </summary>
        public static IList<PolylineNodeR> ToLaybackPolyline(
            this IList<ISegment> segments,
            IList<StationLayback> laybacks,
            LengthUnit uom,
            LaybackRouteAlgorithm laybackRouteAlgorithm = LaybackRouteAlgorithm.True)
        {
            if (segments == null || !segments.Any())
            {
                throw new ArgumentException();
            }

            if (laybacks == null || !laybacks.Any() || laybacks.First().Station != Length.Empty)
            {
                throw new ArgumentException("laybacks must start at 0");
            }

            var negativeStationing = segments.First().StationScaleFactor < 0;
            var greatLayback = laybacks.Count > 1
                            && laybacks[0].Station > laybacks[1].Station;

            // Laybacks are reversed only when their order disagrees with the route. Rising
            // stations are kept for a positive route and reversed if falling, and the other way
            // round for a negative route.
            var allLaybacks =
                    negativeStationing == greatLayback
                        ? new List<StationLayback>(laybacks)
                        : new List<StationLayback>(laybacks.Reverse());

            // The infinite sentinel keeps the last layback up to any station, so the walk always
            // has a next breakpoint.
            allLaybacks.Add(new StationLayback
            {
                Station = negativeStationing ? Length.NegativeInfinity : Length.PositiveInfinity,
                Layback = allLaybacks.Last().Layback
            });

            IList<ISegment> invertedSegments = segments;
            IList<StationLayback> invertedLaybacks = allLaybacks;

            if (negativeStationing)
            {
                invertedLaybacks = InverseStations(allLaybacks).ToList();
                invertedSegments = InverseStationing(segments).ToList();
            }

            using (var currentStation = invertedLaybacks.GetEnumerator())
            {
                // With at least two entries, including the sentinel, both MoveNext calls succeed:
                // prev is the first breakpoint and next the one after it.
                currentStation.MoveNext();
                var prevStation = currentStation.Current;
                currentStation.MoveNext();
                var nextStation = currentStation.Current;

                var wcorrected = new List<PolylineNodeR>();
                for (var actualLineIndex = 0; actualLineIndex < invertedSegments.Count; actualLineIndex++)
                {
                    var segment = invertedSegments[actualLineIndex];
                    var nextSegment =
                        actualLineIndex < invertedSegments.Count - 1
                            ? invertedSegments[actualLineIndex + 1]
                            : null;

                    // The laid-back start is emitted for the first segment, and for every segment
                    // under True and StartOfSegment. EndOfSegment and Average handle corners after
                    // the segment instead.
                    if (segment.StationAtStart <= nextStation.Station
                        && prevStation != null
                        && (segment == invertedSegments.First()
                            || laybackRouteAlgorithm == LaybackRouteAlgorithm.True
                            || laybackRouteAlgorithm == LaybackRouteAlgorithm.StartOfSegment))
                    {
                        wcorrected.Add(
                            CreatePolylineLaybackNode(
                                segment,
                                Length.Empty,
                                prevStation.Layback,
                                uom));
                    }

                    // Each breakpoint inside this segment adds a vertex at the old layback and one
                    // at the new, so the track steps across at that station. The sentinel never
                    // matches, because MoveNext fails once it is current.
                    while (segment.StationAtEnd >= nextStation.Station
                           && currentStation.MoveNext())
                    {
                        if (prevStation != null)
                        {
                            wcorrected.Add(
                                CreatePolylineLaybackNode(
                                    segment,
                                    nextStation.Station - segment.StationAtStart,
                                    prevStation.Layback,
                                    uom));
                        }
                        var pcorrected = CreatePolylineLaybackNode(
                            segment,
                            nextStation.Station - segment.StationAtStart,
                            nextStation.Layback,
                            uom);
                        // The step vertex has zero radius, so the jump between laybacks is drawn
                        // straight even on a curve.
                        pcorrected.Radius = 0.0;
                        wcorrected.Add(pcorrected);
                        prevStation = nextStation;
                        nextStation = currentStation.Current;
                    }

                    if (segment == invertedSegments.Last())
                    {
                        wcorrected.Add(
                            CreatePolylineLaybackNode(
                                segment,
                                segment.SegmentLength,
                                prevStation.Layback,
                                uom));
                    }
                    else
                    {
                        // Corners between two lines depend on the algorithm. True and EndOfSegment
                        // add this line's laid-back end. Average adds the midpoint of that end and
                        // the next line's laid-back start. StartOfSegment adds nothing here,
                        // because the next start is emitted on the next pass.
                        if (segment is LineSegment && nextSegment is LineSegment)
                        {
                            if (laybackRouteAlgorithm == LaybackRouteAlgorithm.True
                                || laybackRouteAlgorithm == LaybackRouteAlgorithm.EndOfSegment)
                            {
                                wcorrected.Add(
                                    CreatePolylineLaybackNode(
                                        segment,
                                        segment.SegmentLength,
                                        prevStation.Layback,
                                        uom));
                            }
                            else if (laybackRouteAlgorithm == LaybackRouteAlgorithm.Average)
                            {
                                var endNode = CreatePolylineLaybackNode(
                                    segment,
                                    segment.SegmentLength,
                                    prevStation.Layback,
                                    uom);
                                var startNode = CreatePolylineLaybackNode(
                                    nextSegment,
                                    Length.Empty,
                                    prevStation.Layback,
                                    uom);
                                var avgPoint = new Point(
                                    (endNode.X + startNode.X) / 2.0,
                                    (endNode.Y + startNode.Y) / 2.0);
                                wcorrected.Add(avgPoint);
                            }
                        }
                    }
                }

                return wcorrected;
            }
        }

        /// <summary>
        /// Layback track in projected units, extended by the run-in and run-out lengths. Rays are
        /// dropped first so that only the finite route is laid back. Empty segments or laybacks
        /// give an empty list. The run extensions throw if fewer than two vertices come back.
        /// </summary>
        public static IList<PolylineNodeR> GetLaybackNodes(
            this IList<ISegment> segments,
            IList<StationLayback> stationLaybacks,
            Length runInLength,
            Length runOutLength,
            LaybackRouteAlgorithm laybackRouteAlgorithm = LaybackRouteAlgorithm.True)
        {
            if (segments == null || !segments.Any() || stationLaybacks == null || !stationLaybacks.Any())
            {
                return new List<PolylineNodeR>();
            }

            return segments
                .Where(i => !(i is RaySegment))
                .ToList()
                .ToLaybackPolyline(
                    stationLaybacks,
                    Length.Projected2DUnitOfMeasureCode,
                    laybackRouteAlgorithm)
                .WithRunIn(runInLength, Length.Projected2DUnitOfMeasureCode)
                .WithRunOut(runOutLength, Length.Projected2DUnitOfMeasureCode);
        }

        /// <summary>
        /// Builds the towed track from layback ranges, each holding a start and end station with a
        /// layback at each. Vertices from the ranges and from the segment ends go into a list
        /// sorted by station, which merges them in route order. The algorithm decides which segment
        /// ends are added. Repeated vertices are removed at the end.
        /// </summary>
        public static IList<PolylineNodeR> ToLaybackPolyline(
            this IList<ISegment> segments,
            IList<LaybackSegment> laybackSegments,
            LengthUnit uom,
            LaybackRouteAlgorithm laybackRouteAlgorithm = LaybackRouteAlgorithm.True)
        {
            if (segments == null || !segments.Any())
            {
                throw new ArgumentException("Invalid route segments.");
            }

            if (laybackSegments == null || !laybackSegments.Any())
            {
                throw new ArgumentException("Invalid layback segments");
            }

            var negativeStationing = segments.First().StationScaleFactor < 0;
            // A negatively stationed route is copied with negated stations so it reads as rising.
            IList<ISegment> routeSegments = negativeStationing
                                                ? InverseStationing(segments).ToList()
                                                : segments;

            IList<LaybackSegment> laybacks = laybackSegments;
            // When the direction of the ranges' stations differs from that of the route, the
            // ranges are reversed and their stations negated.
            if ((laybackSegments.First().StartStation > laybackSegments.First().EndStation) != negativeStationing)
            {
                laybacks = laybackSegments.Reverse().InverseStations().ToList();
            }

            var stationList = new PolylineNodeRStationList();
            foreach (var layback in laybacks)
            {
                // A range start equal, in station and layback, to the last entry added is skipped,
                // so touching ranges do not add the same vertex twice. Stations outside the route
                // give an invalid vertex, which is left out.
                if (!stationList.Any()
                    || layback.StartStation != stationList.Last().Station
                    || layback.StartLayback != stationList.Last().Layback)
                {
                    var startNode = routeSegments.CreatePolylineLaybackNode(layback.StartStation, layback.StartLayback, uom);
                    if (startNode.IsValid)
                    {
                        stationList.Add(
                            new PolylineNodeRStation
                                {
                                    Station = layback.StartStation,
                                    Layback = layback.StartLayback,
                                    Node = startNode
                                });
                    }
                }

                if (!stationList.Any()
                    || layback.EndStation != stationList.Last().Station
                    || layback.EndLayback != stationList.Last().Layback)
                {
                    var endNode = routeSegments.CreatePolylineLaybackNode(layback.EndStation, layback.EndLayback, uom);
                    if (endNode.IsValid)
                    {
                        stationList.Add(
                            new PolylineNodeRStation
                                {
                                    Station = layback.EndStation,
                                    Layback = layback.EndLayback,
                                    Node = endNode
                                });
                    }
                }
            }

            PolylineNodeRStation previous = null;
            for (var i = 0; i < routeSegments.Count; i++)
            {
                var segment = routeSegments[i];

                // Segment ends take the layback that GetLayback returns for their station from the
                // ranges.
                var startLayback = laybacks.GetLayback(segment.StationAtStart);
                var start = new PolylineNodeRStation
                                {
                                    Station = segment.StationAtStart,
                                    Layback = startLayback,
                                    Node = CreatePolylineLaybackNode(segment, Length.Empty, startLayback, uom)
                                };

                var endLayback = laybacks.GetLayback(segment.StationAtEnd);
                var end = new PolylineNodeRStation
                              {
                                  Station = segment.StationAtEnd,
                                  Layback = endLayback,
                                  Node = CreatePolylineLaybackNode(segment, segment.SegmentLength, endLayback, uom)
                              };
                // Passing through Point keeps only X and Y, so the end vertex of a curve carries
                // no radius or bulge.
                end.Node = (Point)end.Node;

                switch (laybackRouteAlgorithm)
                {
                    case LaybackRouteAlgorithm.StartOfSegment:
                        stationList.Add(start);
                        // StartOfSegment keeps only segment starts, plus the route end on the last
                        // segment.
                        if (i == segments.Count - 1)
                        {
                            stationList.Add(end);
                        }

                        break;
                    // Average keeps the first start and the last end. Each segment between them
                    // adds the midpoint of the previous segment's end and its own start, at its
                    // start station.
                    case LaybackRouteAlgorithm.Average:
                        if (i == 0)
                        {
                            stationList.Add(start);
                        }
                        else if (i == segments.Count - 1)
                        {
                            stationList.Add(end);
                        }
                        else if (previous != null)
                        {
                            PolylineNodeR avgNode = new Point(
                                (previous.Node.X + start.Node.X) / 2.0,
                                (previous.Node.Y + start.Node.Y) / 2.0);
                            stationList.Add(
                                new PolylineNodeRStation
                                    {
                                        Station = start.Station,
                                        Layback = start.Layback,
                                        Node = avgNode
                                    });
                        }

                        break;
                    // EndOfSegment keeps the route start and every segment end.
                    case LaybackRouteAlgorithm.EndOfSegment:
                        if (i == 0)
                        {
                            stationList.Add(start);
                        }

                        stationList.Add(end);
                        break;
                    case LaybackRouteAlgorithm.True:
                    default:
                        stationList.Add(start);
                        stationList.Add(end);
                        break;
                }

                // The Average case reads this end on the next pass.
                previous = end;
            }

            return stationList.GetNodes();
        }

        /// <summary>
        /// Same as the overload above but with layback ranges: rays dropped, projected units,
        /// run-in and run-out added, and empty input gives an empty list.
        /// </summary>
        public static IList<PolylineNodeR> GetLaybackNodes(
            this IList<ISegment> segments,
            IList<LaybackSegment> laybackSegments,
            Length runInLength,
            Length runOutLength,
            LaybackRouteAlgorithm laybackRouteAlgorithm = LaybackRouteAlgorithm.True)
        {
            if (segments == null || !segments.Any() || laybackSegments == null || !laybackSegments.Any())
            {
                return new List<PolylineNodeR>();
            }

            return segments
                .Where(i => !(i is RaySegment))
                .ToList()
                .ToLaybackPolyline(
                    laybackSegments,
                    Length.Projected2DUnitOfMeasureCode,
                    laybackRouteAlgorithm)
                .WithRunIn(runInLength, Length.Projected2DUnitOfMeasureCode)
                .WithRunOut(runOutLength, Length.Projected2DUnitOfMeasureCode);
        }

        /// <summary>
        /// Adds a run-in vertex before the first, continuing the first leg backwards by the
        /// distance in the given unit, and mutates and returns the list. Example: vertices (0,0)
        /// and (10,0) with a 5 m run-in add (-5,0). The new vertex carries no radius.
        /// </summary>
        public static IList<PolylineNodeR> WithRunIn(
            this IList<PolylineNodeR> nodes,
            Length runInDistance,
            LengthUnit uom)
        {
            if (nodes == null || nodes.Count < 2)
            {
                throw new ArgumentException("invalid nodes");
            }

            if (runInDistance.IsInvalid)
            {
                throw new ArgumentException("runInDistance is invalid");
            }

            // The direction points from the second vertex back to the first, so it is the reverse
            // of travel.
            var direction = (Point)nodes[0] - (Point)nodes[1];
            direction.Normalize();
            var runInPoint = (Point)nodes[0] + (direction * runInDistance.ToUnitType(uom).Value);
            nodes.Insert(0, runInPoint);
            return nodes;
        }

        /// <summary>
        /// Adds a run-out vertex continuing the last leg by the distance, and mutates and returns
        /// the list. Example: last vertices (0,0) and (10,0) with 5 m add (15,0).
        /// </summary>
        public static IList<PolylineNodeR> WithRunOut(
            this IList<PolylineNodeR> nodes,
            Length runOutDistance,
            LengthUnit uom)
        {
            if (nodes == null || nodes.Count < 2)
            {
                throw new ArgumentException("invalid nodes");
            }

            if (runOutDistance.IsInvalid)
            {
                throw new ArgumentException("runOutDistance is invalid");
            }

            var direction = (Point)nodes.Last() - (Point)nodes[nodes.Count - 2];
            direction.Normalize();
            var runOutPoint = (Point)nodes.Last() + (direction * runOutDistance.ToUnitType(uom).Value);
            nodes.Add(runOutPoint);
            return nodes;
        }

        /// <summary>
        /// A layback vertex paired with the station and layback it was built for, so vertices from
        /// different sources can be merged in station order.
        /// </summary>
        [DebuggerDisplay("{Layback} @ {Station}")]
        private class PolylineNodeRStation
        {
            #region Properties

            public Length Station { get; set; }

            public Length Layback { get; set; }

            public PolylineNodeR Node { get; set; }

            #endregion
        }

        /// <summary>
        /// Keeps its entries sorted by station as they are added, for ToLaybackPolyline.
        /// </summary>
        private class PolylineNodeRStationList
        {
            #region Fields

            private readonly List<PolylineNodeRStation> items = new List<PolylineNodeRStation>();

            #endregion

            #region Methods

            /// <summary>
            /// Inserts before the first entry whose station is not less than or equal to the new
            /// one within 0.01, so equal stations keep their arrival order. Example: with entries
            /// 0, 100, 200, adding 99.995 counts as equal to 100 and lands after it, before 200.
            /// </summary>
            public void Add(PolylineNodeRStation item)
            {
                if (!this.items.Any())
                {
                    this.items.Add(item);
                    return;
                }

                for (var i = 0; i < this.items.Count; i++)
                {
                    if (!this.items[i].Station.LE(item.Station, 0.01))
                    {
                        this.items.Insert(i, item);
                        return;
                    }
                }

                this.items.Add(item);
            }

            public bool Any()
            {
                return this.items.Any();
            }

            public PolylineNodeRStation First()
            {
                return this.items.First();
            }

            public PolylineNodeRStation Last()
            {
                return this.items.Last();
            }

            /// <summary>
            /// Gives the vertices in station order without adjacent repeats. Two vertices within
            /// 0.1 in X, Y and radius count as the same. At the same position with different radii,
            /// a zero-radius earlier vertex is replaced, a zero-radius later one is dropped, and
            /// otherwise both are kept.
            /// </summary>
            public IList<PolylineNodeR> GetNodes()
            {
                // remove consecutive dupes
                var newNodes = new List<PolylineNodeR>();
                if (this.items.Any())
                {
                    newNodes.Add(this.items.First().Node);

                    foreach (var d100PolylineNodeRStation in this.items.Skip(1))
                    {
                        if ((d100PolylineNodeRStation.Node.X.EQ(newNodes.Last().X, 0.1))
                            && (d100PolylineNodeRStation.Node.Y.EQ(newNodes.Last().Y, 0.1))
                             && (d100PolylineNodeRStation.Node.Radius.EQ(newNodes.Last().Radius, 0.1)))
                        {
                            continue;
                        }

                        if ((d100PolylineNodeRStation.Node.X.EQ(newNodes.Last().X, 0.1))
                            && (d100PolylineNodeRStation.Node.Y.EQ(newNodes.Last().Y, 0.1)))
                        {
                            if (newNodes.Last().Radius.EQ(0.0, 0.1))
                            {
                                // remove last
                                newNodes.RemoveAt(newNodes.Count - 1);
                            }
                            else if (d100PolylineNodeRStation.Node.Radius.EQ(0.0, 0.1))
                            {
                                continue;
                            }
                        }

                        newNodes.Add(d100PolylineNodeRStation.Node);
                    }
                }

                return newNodes;
            }

            #endregion
        }

        /// <summary>
        /// Reports where a station lies against a range that may run either way: 0 inside,
        /// inclusive, -1 before the start, and +1 past the end, both in the direction from start to
        /// end. Example: start 100, end 0, station 150 gives -1, and station -10 gives +1. With
        /// equal ends, only that station gives 0.
        /// </summary>
        public static int IsStationBetween(
            this Length station,
            Length startStation,
            Length endStation)
        {
            if (startStation < endStation)
            {
                if ((station >= startStation) && (station <= endStation))
                {
                    return 0;
                }

                if (station < startStation)
                {
                    return -1;
                }

                return +1;
            }

            if ((station <= startStation) && (station >= endStation))
            {
                return 0;
            }

            if (station > startStation)
            {
                return -1;
            }

            return +1;
        }

        /// <summary>
        /// Cuts the route down to the segments between two stations, in the route's own stationing
        /// direction. Segments fully outside the range are dropped, allowing 0.0001 tolerance. Rays
        /// and lines that overlap it are cut to new lines. Curves are kept whole only if their end
        /// station falls inside the range.
        /// </summary>
        public static IList<ISegment> ExtractSections(
            this IList<ISegment> segments,
            Length startingStation,
            Length endingStation)
        {
            if (segments == null || !segments.Any())
            {
                throw new ArgumentException();
            }

            var newSegments = new List<ISegment>();
            foreach (var segment in segments)
            {
                // With rising stations, a segment ending at or before the start, or starting at or
                // after the end, lies outside the range.
                if (segment.StationScaleFactor > 0.0 && (
                    startingStation.GE(segment.StationAtEnd, 0.0001)
                    || endingStation.LE(segment.StationAtStart, 0.0001)))
                {
                    continue;
                }

                // With falling stations the same test uses the reversed comparisons.
                if (segment.StationScaleFactor < 0.0 && (
                    startingStation.LE(segment.StationAtEnd, 0.0001)
                    || endingStation.GE(segment.StationAtStart, 0.0001)))
                {
                    continue;
                }

                if (segment is RaySegment rayRef)
                {
                    Projected2D start;
                    Projected2D end;
                    // A rising ray that ends at its reference covers every station below the
                    // reference station. A range wholly below it becomes one line, and a range
                    // straddling it runs from the start station up to the reference.
                    if (rayRef.StationScaleFactor > 0.0 && !rayRef.IsReferenceAtStart)
                    {
                        if (startingStation >= rayRef.StationAtEnd)
                        {
                            continue;
                        }

                        if (endingStation < rayRef.StationAtEnd)
                        {
                            // Ray stations are converted to grid distance from the reference by
                            // dividing the station difference by the scale factor.
                            start = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(startingStation),
                                Length.Empty);
                            end = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(endingStation),
                                Length.Empty);
                            newSegments.Add(new LineSegment(start, end));
                            continue;
                        }

                        if (startingStation < rayRef.StationAtEnd)
                        {
                            end = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(startingStation),
                                Length.Empty);
                            newSegments.Add(new LineSegment(end, rayRef.ReferencePosition));
                            continue;
                        }
                    }

                    // A rising ray that starts at its reference covers stations above it: a range
                    // wholly above becomes one line, and one straddling it starts at the
                    // reference.
                    if (rayRef.StationScaleFactor > 0.0 && rayRef.IsReferenceAtStart)
                    {
                        if (endingStation <= rayRef.StationAtStart)
                        {
                            continue;
                        }

                        if (startingStation > rayRef.StationAtStart)
                        {
                            start = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(startingStation),
                                Length.Empty);
                            end = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(endingStation),
                                Length.Empty);
                            newSegments.Add(new LineSegment(start, end));
                            continue;
                        }

                        if (endingStation > rayRef.StationAtStart)
                        {
                            end = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(endingStation),
                                Length.Empty);
                            newSegments.Add(new LineSegment(rayRef.ReferencePosition, end));
                            continue;
                        }
                    }

                    // The falling-station ray cases mirror the two above, with the comparisons
                    // reversed.
                    if (rayRef.StationScaleFactor < 0.0 && !rayRef.IsReferenceAtStart)
                    {
                        if (startingStation <= rayRef.StationAtEnd)
                        {
                            continue;
                        }

                        if (endingStation > rayRef.StationAtEnd)
                        {
                            start = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(startingStation),
                                Length.Empty);
                            end = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(endingStation),
                                Length.Empty);
                            newSegments.Add(new LineSegment(start, end));
                            continue;
                        }

                        if (startingStation > rayRef.StationAtEnd)
                        {
                            end = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(startingStation),
                                Length.Empty);
                            newSegments.Add(new LineSegment(end, rayRef.ReferencePosition));
                            continue;
                        }
                    }

                    if (rayRef.StationScaleFactor < 0.0 && rayRef.IsReferenceAtStart)
                    {
                        if (endingStation >= rayRef.StationAtStart)
                        {
                            continue;
                        }

                        if (startingStation < rayRef.StationAtStart)
                        {
                            start = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(startingStation),
                                Length.Empty);
                            end = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(endingStation),
                                Length.Empty);
                            newSegments.Add(new LineSegment(start, end));
                            continue;
                        }

                        if (endingStation < rayRef.StationAtStart)
                        {
                            end = rayRef.CreatePointOnLine(
                                rayRef.GetDistanceFromStart(endingStation),
                                Length.Empty);
                            newSegments.Add(new LineSegment(rayRef.ReferencePosition, end));
                        }
                    }
                }
                else if (segment is LineSegment lineRef)
                {
                    // A line wholly inside the range is kept as the same object, with its stations
                    // unchanged.
                    if (((lineRef.StationScaleFactor > 0 && lineRef.StationAtStart >= startingStation
                        && lineRef.StationAtEnd <= endingStation))
                        || (lineRef.StationScaleFactor < 0 && lineRef.StationAtStart <= startingStation
                            && lineRef.StationAtEnd >= endingStation))
                    {
                        newSegments.Add(lineRef);
                        continue;
                    }

                    // A line overlapping one end of the range is cut there. The new line comes
                    // without station data and is stationed below only if it ends up first or
                    // last.
                    if (lineRef.StationScaleFactor > 0)
                    {
                        Projected2D start = lineRef.Start;
                        if (startingStation > lineRef.StationAtStart)
                        {
                            start = lineRef.CreatePointOnLine(lineRef.GetDistanceFromStart(startingStation), Length.Empty);
                        }

                        Projected2D end = lineRef.End;
                        if (endingStation < lineRef.StationAtEnd)
                        {
                            end = lineRef.CreatePointOnLine(lineRef.GetDistanceFromStart(endingStation), Length.Empty);
                        }

                        newSegments.Add(new LineSegment(start, end));
                        continue;
                    }

                    if (lineRef.StationScaleFactor < 0)
                    {
                        Projected2D start = lineRef.Start;
                        if (startingStation < lineRef.StationAtStart)
                        {
                            start = lineRef.CreatePointOnLine(lineRef.GetDistanceFromStart(startingStation), Length.Empty);
                        }

                        Projected2D end = lineRef.End;
                        if (endingStation > lineRef.StationAtEnd)
                        {
                            end = lineRef.CreatePointOnLine(lineRef.GetDistanceFromStart(endingStation), Length.Empty);
                        }

                        newSegments.Add(new LineSegment(start, end));
                    }
                }
                else if (segment is CircularCurveSegment curveSegment)
                {
                    // A curve is not cut; it is kept whole when its end station lies within the
                    // range.
                    if (((curveSegment.CircularCurve.StationScaleFactor > 0
                        && curveSegment.StationAtEnd >= startingStation && curveSegment.StationAtEnd <= endingStation))
                        || (curveSegment.CircularCurve.StationScaleFactor < 0 && curveSegment.StationAtEnd <= startingStation
                            && curveSegment.StationAtEnd >= endingStation))
                    {
                        newSegments.Add(curveSegment);
                    }
                }
            }

            // Only the first and last output segments get stations here, and only if their scale
            // factor still reads zero. The route's first scale factor is used.
            if (newSegments.Count > 0)
            {
                var first = newSegments.First();
                if (first.StationScaleFactor == 0.0)
                {
                    first.SetStationData(startingStation, segments.First().StationScaleFactor);
                }

                var last = newSegments.Last();
                if (last.StationScaleFactor == 0.0)
                {
                    var scaleFactor = segments.First().StationScaleFactor;
                    // The last segment is stationed back from the end station. Example: 40 m long
                    // with factor 1 and endingStation 540 gives a start station of 500.
                    last.SetStationData(endingStation - (last.SegmentLength * scaleFactor), scaleFactor);
                }
            }

            return newSegments;
        }

        /// <summary>
        /// Gives the grid point at a station, optionally offset from the line. It searches for the
        /// first segment whose end station is reached in the route's stationing direction. A
        /// station past the route end gives Projected2D.Invalid. A station before the route start
        /// is handed to the first segment. Example: segments 0 to 100 and 100 to 250 put station
        /// 180 on the second, 80 along at factor 1.
        /// </summary>
        public static Projected2D StationToPointOnRoute(
            this IList<ISegment> segments,
            Length station,
            Length? offLineDistance = null)
        {
            if (segments != null && segments.Any())
            {
                var first = segments.First();
                if (first.StationAtEnd > first.StationAtStart)
                {
                    foreach (var segment in segments)
                    {
                        if (station <= segment.StationAtEnd)
                        {
                            return segment.CreatePointOnLine(
                                segment.GetDistanceFromStart(station),
                                offLineDistance ?? Length.Empty);
                        }
                    }
                }
                else
                {
                    foreach (var segment in segments)
                    {
                        if (station >= segment.StationAtEnd)
                        {
                            return segment.CreatePointOnLine(
                                segment.GetDistanceFromStart(station),
                                offLineDistance ?? Length.Empty);
                        }
                    }
                }
            }

            return Projected2D.Invalid;
        }

        /// <summary>
        /// Gives the geographic point at a true station by stepping along a geodesic or rhumb line
        /// from the matching segment's start or reference, at its true azimuth. Lines and rays
        /// produce a result. Any segment without true station data before the match, or a station
        /// beyond the route, gives Geographic2D.Invalid.
        /// </summary>
        public static Geographic2D StationToPointOnRouteTrue(
            this IList<ISegment> segments,
            Length trueStation,
            Length offLineDistance,
            LinePath linePath)
        {
            if (segments == null || !segments.Any())
            {
                return Geographic2D.Invalid;
            }

            var first = segments.First();
            if (first.TrueStationData == null)
            {
                return Geographic2D.Invalid;
            }

            if (first.TrueStationData.StationAtEnd > first.TrueStationData.StationAtStart)
            {
                foreach (var segment in segments)
                {
                    if (segment.TrueStationData == null)
                    {
                        return Geographic2D.Invalid;
                    }

                    // The comparison is strict, so a station exactly at a segment's end is located
                    // on the next segment.
                    if (trueStation < segment.TrueStationData.StationAtEnd)
                    {
                        if (segment is LineSegment line)
                        {
                            // The true-station difference is multiplied by the scale factor.
                            // Example: station 150 on a line whose true start is 100, at factor 1,
                            // is 50 m along it.
                            var distance = (trueStation - line.TrueStationData.StationAtStart) * line.StationScaleFactor;
                            return GetPointOnLineTrue(
                                line.Start.ToGeographic2D(),
                                line.TrueStationData.ForwardAzimuth,
                                distance,
                                offLineDistance,
                                linePath);
                        }
                        else if(segment is RaySegment ray)
                        {
                            // Rays measure from their reference, which is either their start or
                            // their end.
                            var rayStation = (ray.IsReferenceAtStart ? ray.TrueStationData.StationAtStart : ray.TrueStationData.StationAtEnd);
                            var distance = (trueStation - rayStation) * ray.StationScaleFactor;
                            return GetPointOnLineTrue(
                                ray.ReferencePosition.ToGeographic2D(),
                                ray.TrueStationData.ForwardAzimuth,
                                distance,
                                offLineDistance,
                                linePath);
                        }
                    }
                }
            }
            else
            {
                foreach (var segment in segments)
                {
                    if (segment.TrueStationData == null)
                    {
                        return Geographic2D.Invalid;
                    }

                    if (trueStation > segment.TrueStationData.StationAtEnd)
                    {
                        if (segment is LineSegment line)
                        {
                            var distance = (trueStation - line.TrueStationData.StationAtStart) * line.StationScaleFactor;
                            return GetPointOnLineTrue(
                                line.Start.ToGeographic2D(),
                                line.TrueStationData.ForwardAzimuth,
                                distance,
                                offLineDistance,
                                linePath);
                        }
                        else if (segment is RaySegment ray)
                        {
                            var rayStation = (ray.IsReferenceAtStart ? ray.TrueStationData.StationAtStart : ray.TrueStationData.StationAtEnd);
                            var distance = (trueStation - rayStation) * ray.StationScaleFactor;
                            return GetPointOnLineTrue(
                                ray.ReferencePosition.ToGeographic2D(),
                                ray.TrueStationData.ForwardAzimuth,
                                distance,
                                offLineDistance,
                                linePath);
                        }
                    }
                }
            }

            return Geographic2D.Invalid;
        }

        /// <summary>
        /// Chooses between geodesic and rhumb-line stepping; any other path value throws.
        /// </summary>
        private static Geographic2D GetPointOnLineTrue(
            Geographic2D origin,
            Angle azimuth,
            Length alongLineDistance,
            Length offLineDistance,
            LinePath linePath)
        {
            switch (linePath)
            {
                case LinePath.Geodesic:
                    return GetPointOnGeodesicLine(origin, azimuth, alongLineDistance, offLineDistance);
                case LinePath.RhumbLine:
                    return GetPointOnRumbLine(origin, azimuth, alongLineDistance, offLineDistance);
                default:
                    throw new ArgumentOutOfRangeException(nameof(linePath), linePath, null);
            }
        }

        /// <summary>
        /// Steps along the geodesic from origin at the given azimuth on the working ellipsoid, with
        /// flattening taken as 1 over the inverse flattening. A non-empty offset adds a second step
        /// from that point at 90 degrees clockwise of the arrival azimuth, that is, to the right of
        /// travel; a negative offset goes left. The result is tagged with the working geographic
        /// CRS code.
        /// </summary>
        private static Geographic2D GetPointOnGeodesicLine(
            Geographic2D origin,
            Angle azimuth,
            Length alongLineDistance,
            Length offLineDistance)
        {
            var geod = new Geodesic(
                Geodesy.Instance.Working.Ellipsoid.SemiMajorAxis.Metres,
                1 / Geodesy.Instance.Working.Ellipsoid.InverseFlattening);

            const GeodesicFlags flags = GeodesicFlags.All;
            var line = geod.Line(origin.Lat.DecimalDegrees, origin.Lon.DecimalDegrees, azimuth.DecimalDegrees, flags);
            var directResult = line.Position(alongLineDistance.Metres, flags);

            if (offLineDistance == Length.Empty)
            {
                var result = new Geographic2D(Latitude.FromDegrees(directResult.Latitude), Longitude.FromDegrees(directResult.Longitude));
                result.CrsCode = Geodesy.Instance.Working.SourceGeographic2DCrs.CrsCode;
                return result;
            }

            // Azimuth2 is the geodesic's azimuth at the reached point, which differs from the
            // starting azimuth along a geodesic, so the perpendicular is taken there.
            var line2 = geod.Line(directResult.Latitude, directResult.Longitude, directResult.Azimuth2 + 90.0, flags);
            var directResult2 = line2.Position(offLineDistance.Metres, flags);
            var offsetResult = new Geographic2D(
                Latitude.FromDegrees(directResult2.Latitude),
                Longitude.FromDegrees(directResult2.Longitude));
            offsetResult.CrsCode = Geodesy.Instance.Working.SourceGeographic2DCrs.CrsCode;
            return offsetResult;
        }

        /// <summary>
        /// Steps along a rhumb line, a constant azimuth, on the working ellipsoid. The offset leg
        /// uses that same azimuth plus 90 degrees, because a rhumb line's direction does not
        /// change.
        /// </summary>
        private static Geographic2D GetPointOnRumbLine(
            Geographic2D origin,
            Angle azimuth,
            Length alongLineDistance,
            Length offLineDistance)
        {
            var geod = new Rhumb(
                Geodesy.Instance.Working.Ellipsoid.SemiMajorAxis.Metres,
                1 / Geodesy.Instance.Working.Ellipsoid.InverseFlattening,
                true);

            const GeodesicFlags flags = GeodesicFlags.All;
            var line = geod.Line(origin.Lat.DecimalDegrees, origin.Lon.DecimalDegrees, azimuth.DecimalDegrees);
            var directResult = line.Position(alongLineDistance.Metres, flags);

            if (offLineDistance == Length.Empty)
            {
                var result = new Geographic2D(Latitude.FromDegrees(directResult.Latitude), Longitude.FromDegrees(directResult.Longitude));
                result.CrsCode = Geodesy.Instance.Working.SourceGeographic2DCrs.CrsCode;
                return result;
            }

            var line2 = geod.Line(directResult.Latitude, directResult.Longitude, line.Azimuth + 90.0);
            var directResult2 = line2.Position(offLineDistance.Metres, flags);
            var offsetResult = new Geographic2D(
                Latitude.FromDegrees(directResult2.Latitude),
                Longitude.FromDegrees(directResult2.Longitude));
            offsetResult.CrsCode = Geodesy.Instance.Working.SourceGeographic2DCrs.CrsCode;
            return offsetResult;
        }

        /// <summary>
        /// Finds the segment that holds a station, using the same search as StationToPointOnRoute,
        /// and builds the laid-back vertex there. An empty list, an invalid station or layback, or
        /// a station beyond the route gives PolylineNodeR.Invalid.
        /// </summary>
        private static PolylineNodeR CreatePolylineLaybackNode(
            this IList<ISegment> segments,
            Length station,
            Length layback,
            LengthUnit uom)
        {
            if (segments == null || !segments.Any() || !station.IsValid || !layback.IsValid)
            {
                return PolylineNodeR.Invalid;
            }

            var first = segments.First();
            if (first.StationAtEnd > first.StationAtStart)
            {
                foreach (var segment in segments)
                {
                    if (station <= segment.StationAtEnd)
                    {
                        return CreatePolylineLaybackNode(
                            segment,
                            segment.GetDistanceFromStart(station),
                            layback,
                            uom);
                    }
                }
            }
            else
            {
                foreach (var segment in segments)
                {
                    if (station >= segment.StationAtEnd)
                    {
                        return CreatePolylineLaybackNode(
                            segment,
                            segment.GetDistanceFromStart(station),
                            layback,
                            uom);
                    }
                }
            }

            return PolylineNodeR.Invalid;
        }

        /// <summary>
        /// Builds the laid-back vertex at a distance along one segment. On a curve its radius is
        /// the hypotenuse of the curve radius and the layback. Example: radius 300 and layback 40
        /// give sqrt(90000 + 1600) ≈ 302.65. The radius is negated when the curve is clockwise, and
        /// the bulge comes from the segment.
        /// </summary>
        private static PolylineNodeR CreatePolylineLaybackNode(
            this ISegment segment,
            Length segmentAlongLine,
            Length layback,
            LengthUnit uom)
        {
            PolylineNodeR node = segment.GetLaybackTargetPosition(segmentAlongLine, layback).ToPoint(uom);
            if (segment is CircularCurveSegment curveSegment)
            {
                var radiusOfLaybackPoint = curveSegment.CircularCurve.Radius.ToUnitType(uom).Value;
                var hypotenuseOfLaybackPoint = layback.ToUnitType(uom).Value;
                node.Radius = Math.Sqrt(Math.Pow(radiusOfLaybackPoint, 2.0) + Math.Pow(hypotenuseOfLaybackPoint, 2.0));
                node.Bulge = curveSegment.Bulge;
                if (curveSegment.CircularCurve.IsClockwise)
                {
                    node.Radius = -node.Radius;
                }
            }

            return node;
        }

        /// <summary>
        /// Returns e·cos(i/2)/(cos(i/2) - 1); its magnitude is the radius whose external distance
        /// is e for deflection i, in radians. For 0 &lt; i &lt; π the result is negative, so
        /// callers take the absolute value. Example: e = 10 and i = π/2 give about -24.14.
        /// </summary>
        public static double RadiusFromExternalDistance(double e, double i)
        {
            double cos = System.Math.Cos(i / 2.0);
            return e * cos / (cos - 1.0);
        }

        /// <summary>
        /// Radius whose tangent length is t for deflection i, in radians. Example: t = 50 and i =
        /// π/2 give 50.
        /// </summary>
        public static double RadiusFromTagent(double t, double i)
        {
            return t / Math.Tan(i / 2.0);
        }

        /// <summary>
        /// Gives each interior node a radius so the route can be drawn as an alignment, while first
        /// and last nodes pass through unchanged. Each radius is the smallest of three: the radius
        /// with the given external distance, and the radii whose tangent is half of either adjacent
        /// leg. Curves on a shared leg can then never overlap. Interior nodes are yielded as
        /// radius-bearing copies.
        /// </summary>
        public static IEnumerable<Node> ToAlignment(
            this IList<Node> nodes,
            Length maxExternalDistance,
            Func<Geographic2D, Projected2D> conversion)
        {
            // With fewer than three nodes there is no interior node to curve, so all are passed
            // through.
            if (nodes.Count < 3)
            {
                foreach (var node in nodes)
                {
                    yield return node;
                }

                yield break;
            }

            //First calculate the radius for each curve in the alignment.
            var node0 = nodes[0];
            var node1Proj2D = conversion(node0.Geographic2D);

            var node2 = nodes[1];
            var node2Proj2D = conversion(node2.Geographic2D);

            yield return node0;
            var idx = 2;
            while (idx < nodes.Count)
            {
                var node3 = nodes[idx];
                var node3Proj2D = conversion(node3.Geographic2D);

                var v1 = node2Proj2D.ToPoint() - node1Proj2D.ToPoint();
                var v2 = node3Proj2D.ToPoint() - node2Proj2D.ToPoint();
                var l1 = v1.Length;
                var l2 = v2.Length;
                // Vector.AngleBetween gives a signed angle in degrees between the incoming and
                // outgoing grid legs; it is converted to radians for the radius formulas.
                var angleBetween = Vector.AngleBetween(v1, v2) / 180.0 * Math.PI;
                var externalRadius = RadiusFromExternalDistance(maxExternalDistance.Metres, angleBetween);
                var ip0Radius = RadiusFromTagent(l1 / 2.0, angleBetween);
                var ip1Radius = RadiusFromTagent(l2 / 2.0, angleBetween);

                // Magnitudes are compared because the formulas return signed values. Example: legs
                // of 200 m and 100 m, a 90° deflection and a 10 m external limit give 24.14, 100
                // and 50, so the radius is 24.14 m.
                var r = Math.Min(
                    Math.Abs(externalRadius),
                    Math.Min(Math.Abs(ip0Radius), Math.Abs(ip1Radius)));
                yield return new Node(node2) { Radius = Length.FromMetres(Math.Abs(r)) };

                // next
                node0 = node2;
                node1Proj2D = node2Proj2D;
                node2 = node3;
                node2Proj2D = node3Proj2D;
                idx++;
            }

            yield return nodes.Last();
        }

        #endregion
    }
}
