/*
 * Drives a route calculation window in which the user picks a guidance route, places a current
 * point by station and offline or by grid position, and measures the distance from that point to a
 * target station on the route. Selecting a route rebuilds the segment list and RouteTracker, moves
 * the target to the route's end, and resets the current point to station zero, which also queries
 * its depth. Depths come from the DTM service as inverted elevations. The target command fills
 * grid and ellipsoid distances and, for routes with a profile, slope and terrain distances found
 * by walking the profile. The same state feeds a modal report window and any position handlers the
 * user copies the point to.
 */
using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Reports;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.RouteCalcReport.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;

using WinWindow = System.Windows.Window;
using WinResizeMode = System.Windows.ResizeMode;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
    public class CutToLengthToolViewModel : WindowBase
    {
        /// <summary>
        /// The DTM service is resolved from IoC the first time Value is read. The depth command
        /// guards read Value, so evaluating them is enough to trigger that lookup.
        /// </summary>
        private readonly Lazy<IDtmService> dtmProvider = new Lazy<IDtmService>(() => IoC.Get<IDtmService>());

        /// <summary>
        /// Built from routeSegments whenever the route changes, and null when no route is selected.
        /// CalcStation uses it to project Position onto the route, and TotalGridRouteLength reads
        /// its length.
        /// </summary>
        private RouteTracker routeTracker;

        /// <summary>
        /// The selected route's segments with every RaySegment removed. All station-to-point
        /// conversions and the profile target use this list rather than the route's own segment
        /// list.
        /// </summary>
        private IList<ISegment> routeSegments;

        private IGuidanceRoute selectedRoute;

        private Projected2D position;

        private Length station;

        private Length offline;

        private Length depth;

        /// <summary>
        /// Geoid separation at the current point. UpdateTargetResultsAsync interpolates linearly
        /// between this value and TargetGeoidSeparation over the station span.
        /// </summary>
        private Length referenceGeoidSeparation;

        private Length targetStation;

        private Length targetDepth;

        private Length horizontalGridDistanceToTarget;

        private Length slopeGridDistanceToTarget;

        private Length profileGridDistanceToTarget;

        private Length horizontalTrueDistanceToTarget;

        private Length slopeTerrainDistanceToTarget;

        private Length profileTerrainDistanceToTarget;

        private double lineScaleFactor;

        /// <summary>
        /// When true, each profile step's spatial distance uses the end depths and geoid
        /// separations of the whole span instead of values interpolated at the step. True is also
        /// passed as the last TerrainDistance argument in that case.
        /// </summary>
        private bool useAverageDepth;

        private Length targetGeoidSeparation;

        private Length alongProfileDistance;

        private RelayCommand queryTargetDepthCommand;

        private RelayCommand queryPositionDepthCommand;

        private RelayCommand calcStationCommand;

        private RelayCommand calcPositionCommand;

        private AsyncDelegateCommand calcTargetCommand;

        private RouteCalcReportViewModel ReportVM;

        private RelayCommand reportCommand;

        private RelayCommand closeCommand;

        private AsyncDelegateCommand<IAcceptPosition> copyPositionToCommand;

        /// <summary>
        /// Target station and both depths start Invalid, so CanCalcTarget stays false until a route
        /// sets TargetStation. Both geoid separations start at zero.
        /// </summary>
        public CutToLengthToolViewModel()
        {
            DisplayName = LocalizedResources.Strings.RouteCalcs;
            Position = new Projected2D();
            TargetStation = Length.Invalid;
            Depth = Length.Invalid;
            TargetDepth = Length.Invalid;
            TargetGeoidSeparation = Length.FromDisplayDepth(0.0);
            ReferenceGeoidSeparation = Length.FromDisplayDepth(0.0);
        }

        /// <summary>
        /// Re-queried from the guidance object service on every read and filtered to
        /// IGuidanceRoute, so the list reflects whatever routes currently exist.
        /// </summary>
        public IEnumerable<IGuidanceObject> Routes => from i in IoC.Get<IGuidanceObjectService>().AllItems
                                                      where i is IGuidanceRoute
                                                      select i;

        public IGuidanceRoute SelectedRoute
        {
            get
            {
                return selectedRoute;
            }
            set
            {
                // Assigning the same route does nothing. Any other value, including null, rebuilds
                // the tracker first, because InitAtStartOfRoute calls CalcPosition, which needs
                // the new routeSegments.
                if (selectedRoute != value)
                {
                    selectedRoute = value;
                    SetupRouteTracker();
                    InitAtStartOfRoute();
                    NotifyOfPropertyChange("SelectedRoute");
                    // HasProfile is derived from SelectedRoute and has no setter, so it must be
                    // notified here.
                    NotifyOfPropertyChange("HasProfile");
                }
            }
        }

        /// <summary>
        /// False for no route, or for a route that does not implement IGuidance3DRoute.
        /// </summary>
        public bool HasProfile => (SelectedRoute as IGuidance3DRoute)?.HasProfile ?? false;

        public string RouteName
        {
            get
            {
                if (selectedRoute == null)
                {
                    // This text also becomes the label prefix in CopyPositionTo when no route is
                    // selected.
                    return "No Route Selected";
                }
                return selectedRoute.Path;
            }
        }

        public Projected2D Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                NotifyOfPropertyChange("Position");
            }
        }

        public Length Station
        {
            get
            {
                return station;
            }
            set
            {
                station = value;
                NotifyOfPropertyChange("Station");
            }
        }

        /// <summary>
        /// The unit symbol is read on each get, so the tooltip follows the current distance unit.
        /// </summary>
        public string StationToolTip => "Enter station as distance along the route, current default units are " + Length.DistanceUnit.Symbol;

        public Length Offline
        {
            get
            {
                return offline;
            }
            set
            {
                offline = value;
                NotifyOfPropertyChange("Offline");
            }
        }

        public string OfflineToolTip => "Enter offline (DCC), current default units are " + Length.DistanceUnit.Symbol;

        public Length Depth
        {
            get
            {
                return depth;
            }
            set
            {
                depth = value;
                NotifyOfPropertyChange("Depth");
            }
        }

        public Length ReferenceGeoidSeparation
        {
            get
            {
                return referenceGeoidSeparation;
            }
            set
            {
                referenceGeoidSeparation = value;
                NotifyOfPropertyChange("ReferenceGeoidSeparation");
            }
        }

        public Length TargetStation
        {
            get
            {
                return targetStation;
            }
            set
            {
                targetStation = value;
                NotifyOfPropertyChange("TargetStation");
            }
        }

        public Length TargetDepth
        {
            get
            {
                return targetDepth;
            }
            set
            {
                targetDepth = value;
                NotifyOfPropertyChange("TargetDepth");
            }
        }

        /// <summary>
        /// Invalid when no route is selected. Otherwise this is the tracker's length of the
        /// filtered segments.
        /// </summary>
        public Length TotalGridRouteLength
        {
            get
            {
                if (routeTracker != null)
                {
                    return routeTracker.RouteLength;
                }
                return Length.Invalid;
            }
        }

        /// <summary>
        /// Recomputed on every read as the centreline point, with zero offline, at TargetStation.
        /// </summary>
        public Projected2D TargetPosition
        {
            get
            {
                if (routeSegments == null)
                {
                    return Projected2D.Invalid;
                }
                return RouteHelpers.StationToPointOnRoute(routeSegments, TargetStation, Length.FromDistance(0.0));
            }
        }

        /// <summary>
        /// Holds the absolute difference of the two stations, not a straight-line grid distance.
        /// For example, station 100 m and target 350 m give 250 m.
        /// </summary>
        public Length HorizontalGridDistanceToTarget
        {
            get
            {
                return horizontalGridDistanceToTarget;
            }
            private set
            {
                horizontalGridDistanceToTarget = value;
                NotifyOfPropertyChange("HorizontalGridDistanceToTarget");
            }
        }

        public Length SlopeGridDistanceToTarget
        {
            get
            {
                return slopeGridDistanceToTarget;
            }
            private set
            {
                slopeGridDistanceToTarget = value;
                NotifyOfPropertyChange("SlopeGridDistanceToTarget");
            }
        }

        public Length ProfileGridDistanceToTarget
        {
            get
            {
                return profileGridDistanceToTarget;
            }
            private set
            {
                profileGridDistanceToTarget = value;
                NotifyOfPropertyChange("ProfileGridDistanceToTarget");
            }
        }

        /// <summary>
        /// Backed by horizontalTrueDistanceToTarget. It holds the station difference divided by
        /// LineScaleFactor.
        /// </summary>
        public Length HorizontalEllipsoidDistanceToTarget
        {
            get
            {
                return horizontalTrueDistanceToTarget;
            }
            private set
            {
                horizontalTrueDistanceToTarget = value;
                NotifyOfPropertyChange("HorizontalEllipsoidDistanceToTarget");
            }
        }

        /// <summary>
        /// Backed by slopeTerrainDistanceToTarget. Apart from the zero-distance case, only the
        /// profile walk sets it. That walk sums steps along the interpolated depth line between the
        /// two points.
        /// </summary>
        public Length SpatialDistanceToTarget
        {
            get
            {
                return slopeTerrainDistanceToTarget;
            }
            private set
            {
                slopeTerrainDistanceToTarget = value;
                NotifyOfPropertyChange("SpatialDistanceToTarget");
            }
        }

        /// <summary>
        /// Backed by profileTerrainDistanceToTarget. It is the sum of terrain distances between
        /// consecutive profile points, using the profile's own elevations.
        /// </summary>
        public Length ProfileSpatialDistanceToTarget
        {
            get
            {
                return profileTerrainDistanceToTarget;
            }
            private set
            {
                profileTerrainDistanceToTarget = value;
                NotifyOfPropertyChange("ProfileSpatialDistanceToTarget");
            }
        }

        /// <summary>
        /// NaN after InvalidateTargetData, exactly 1.0 when the current and target stations
        /// coincide, and otherwise the working geodesy's factor between the two points.
        /// </summary>
        public double LineScaleFactor
        {
            get
            {
                return lineScaleFactor;
            }
            private set
            {
                lineScaleFactor = value;
                NotifyOfPropertyChange("LineScaleFactor");
            }
        }

        public bool UseAverageDepth
        {
            get
            {
                return useAverageDepth;
            }
            set
            {
                useAverageDepth = value;
                NotifyOfPropertyChange("UseAverageDepth");
            }
        }

        public Length TargetGeoidSeparation
        {
            get
            {
                return targetGeoidSeparation;
            }
            set
            {
                targetGeoidSeparation = value;
                NotifyOfPropertyChange("TargetGeoidSeparation");
            }
        }

        public Length AlongProfileDistance
        {
            get
            {
                return alongProfileDistance;
            }
            set
            {
                alongProfileDistance = value;
                NotifyOfPropertyChange("AlongProfileDistance");
            }
        }

        /// <summary>
        /// Invalid unless the selected route is an IGuidance3DRoute.
        /// </summary>
        public Length ProfileInterval => (SelectedRoute as IGuidance3DRoute)?.ProfileInterval ?? Length.Invalid;

        /// <summary>
        /// If no item has this id, or the item is not a route, SelectedRoute becomes null. Position
        /// is assigned after the route because the route change moves Position to the route start.
        /// Station and Offline keep the zeros set by that reset, so CalcStation must run to match
        /// them to the coordinate.
        /// </summary>
        public void SetRouteAndCoordinate(Guid routeId, Projected2D coordinate)
        {
            SelectedRoute = IoC.Get<IGuidanceObjectService>().AllItems.FirstOrDefault((IGuidanceObject s) => s.Id == routeId) as IGuidanceRoute;
            Position = coordinate;
        }

        /// <summary>
        /// Distances become Invalid and the scale factor becomes NaN, so a run that fails part-way
        /// does not leave results from an earlier run beside new ones.
        /// </summary>
        private void InvalidateTargetData()
        {
            HorizontalGridDistanceToTarget = Length.Invalid;
            SlopeGridDistanceToTarget = Length.Invalid;
            ProfileGridDistanceToTarget = Length.Invalid;
            HorizontalEllipsoidDistanceToTarget = Length.Invalid;
            SpatialDistanceToTarget = Length.Invalid;
            ProfileSpatialDistanceToTarget = Length.Invalid;
            LineScaleFactor = double.NaN;
        }

        /// <summary>
        /// Last() needs at least one segment left after RaySegment entries are removed.
        /// </summary>
        private void SetupRouteTracker()
        {
            if (selectedRoute != null)
            {
                routeSegments = (from s in selectedRoute.Segments
                                 where !(s is RaySegment)
                                 select s).ToList();
                if (routeSegments != null)
                {
                    routeTracker = new RouteTracker(routeSegments);
                    // The target defaults to the end station of the last remaining segment, that
                    // is, the route's end.
                    TargetStation = routeSegments.Last().StationAtEnd;
                }
            }
            else
            {
                routeSegments = null;
                routeTracker = null;
            }
        }

        /// <summary>
        /// Puts the current point on the centreline at station zero. CalcPosition then sets
        /// Position and queries Depth for it.
        /// </summary>
        private void InitAtStartOfRoute()
        {
            Station = Length.FromDistance(0.0);
            Offline = Length.FromDistance(0.0);
            CalcPosition();
        }

        /// <summary>
        /// Computes every result from Station, TargetStation, Position, both depths and both geoid
        /// separations. Results are assigned as they are found, and the profile results come last,
        /// after an awaited profile fetch.
        /// </summary>
        private async Task UpdateTargetResultsAsync()
        {
            InvalidateTargetData();
            HorizontalGridDistanceToTarget = (TargetStation - Station).Absolute();
            // Equal stations stop the run here. This avoids dividing by a zero span in the
            // per-metre rates below and reports every distance as empty with a scale factor of 1.
            if (HorizontalGridDistanceToTarget == Length.Empty)
            {
                SlopeGridDistanceToTarget = Length.Empty;
                ProfileGridDistanceToTarget = Length.Empty;
                HorizontalEllipsoidDistanceToTarget = Length.Empty;
                SpatialDistanceToTarget = Length.Empty;
                ProfileSpatialDistanceToTarget = Length.Empty;
                LineScaleFactor = 1.0;
                return;
            }
            Projected2D targetPosition = RouteHelpers.StationToPointOnRoute(routeSegments, TargetStation, Length.FromDistance(0.0));
            // The factor is taken between the current Position, which may be off the line, and the
            // target's centreline point.
            LineScaleFactor = ElleVo.Geodetics.Geodesy.Instance.Working.LineScaleFactor(Position, targetPosition);
            // For example, 250 m of grid distance with a factor of 0.9996 gives about 250.1 m on
            // the ellipsoid.
            HorizontalEllipsoidDistanceToTarget = HorizontalGridDistanceToTarget.Divide(LineScaleFactor);
            // The elevation difference is only used when both depths are valid. Otherwise it is
            // empty and the slope distance equals the horizontal distance.
            Length elevationDifference = ((!(TargetDepth.IsValid && Depth.IsValid)) ? Length.Empty : (TargetDepth.ToElevation() - Depth.ToElevation()));
            // For example, 250 m horizontal and a 20 m elevation difference give sqrt(62500 +
            // 400), about 250.8 m.
            SlopeGridDistanceToTarget = (HorizontalGridDistanceToTarget.Squared() + elevationDifference.Squared()).SquareRoot();
            // Rate of change of the inverted depth per metre of station. With inverted depths of
            // -100 m and -120 m over 250 m, the rate is -0.08 per metre.
            double elevationChangePerMetre = (TargetDepth.Inverse().Metres - Depth.Inverse().Metres) / HorizontalGridDistanceToTarget.Metres;
            // Geoid separation change per metre of station, used for linear interpolation in the
            // same way as the depth rate.
            double geoidChangePerMetre = (TargetGeoidSeparation.Metres - ReferenceGeoidSeparation.Metres) / HorizontalGridDistanceToTarget.Metres;
            if (selectedRoute is IGuidance3DRoute guidance3DRoute && guidance3DRoute.HasProfile)
            {
                // The profile is built from the route and the DTM service with no cancellation, so
                // a slow DTM holds up the command until it finishes.
                RouteProfile profile = await guidance3DRoute.GetProfileAsync(dtmProvider.Value, System.Threading.CancellationToken.None);
                Length profileGridDistance = Length.Empty;
                Length profileSpatialDistance = Length.Empty;
                Length spatialDistance = Length.Empty;
                // Only the part of the profile between the current station and the target station
                // is walked. The profile results stay invalid when the route has no profile.
                IEnumerable<SegmentProfile> subProfile = profile.GetSubProfile(Station, TargetStation);
                // State carried from step to step and across segment profiles. An invalid
                // prevGeographic marks that no step has run yet.
                ProfilePoint prevPoint = default(ProfilePoint);
                Length prevEndElevation = Length.Invalid;
                Geographic2D prevGeographic = Geographic2D.Invalid;
                foreach (SegmentProfile item in subProfile)
                {
                    List<ProfilePoint> profilePoints = item.ProfilePoints.ToList();
                    // Steps pair each point with its predecessor, so a segment profile with fewer
                    // than two points adds no step.
                    for (int i = 1; i < profilePoints.Count; i++)
                    {
                        // Once a point has been processed, the segment's previous point is
                        // replaced by the carried-over point. This way the first point of each
                        // later segment profile is joined to the last point of the segment before
                        // it, and the walk stays continuous across segment boundaries. On the very
                        // first step prevGeographic is still invalid, so the list's own predecessor
                        // is used.
                        ProfilePoint start = (prevGeographic.IsInvalid ? profilePoints[i - 1] : prevPoint);
                        ProfilePoint end = profilePoints[i];
                        prevPoint = end;
                        // The interpolated start elevation is reused from the previous step's end
                        // value, so each step starts exactly where the last one ended. It is only
                        // computed directly on the first step, while prevEndElevation is still invalid.
                        Length startElevation = ((!prevEndElevation.IsInvalid) ? prevEndElevation : (Depth.Inverse() + (start.Station - Station).Absolute() * elevationChangePerMetre));
                        // Station distances are taken as absolute values while the rates use the
                        // signed target-minus-current difference. The interpolation therefore
                        // heads toward the target depth whether the target lies ahead of or behind
                        // the current station. With rate -0.08, a point 50 m from Station sits 4 m
                        // below the current inverted depth.
                        Length endElevation = Depth.Inverse() + (end.Station - Station).Absolute() * elevationChangePerMetre;
                        prevEndElevation = endElevation;
                        // Geoid separations at both ends of the step are interpolated from the
                        // reference value in the same way.
                        Length startGeoidSeparation = ReferenceGeoidSeparation + (start.Station - Station).Absolute() * geoidChangePerMetre;
                        Length endGeoidSeparation = ReferenceGeoidSeparation + (end.Station - Station).Absolute() * geoidChangePerMetre;
                        Projected2D startGrid = start.Projected2D;
                        Projected2D endGrid = end.Projected2D;
                        Length eastingDifferenceSquared = (endGrid.Easting - startGrid.Easting).Squared();
                        Length northingDifferenceSquared = (endGrid.Northing - startGrid.Northing).Squared();
                        Length elevationDifferenceSquared = (end.Elevation - start.Elevation).Squared();
                        // Plane grid chord between the two profile points, ignoring elevation.
                        Length gridChord = (eastingDifferenceSquared + northingDifferenceSquared).SquareRoot().ToDistance();
                        Length stationStep = (end.Station - start.Station).Absolute();
                        // Ratio of station advance to grid chord for this step. Multiplying by it
                        // makes each step's contribution scale with the station distance actually
                        // covered. For example, a 10 m station step over a 9.98 m chord gives a
                        // ratio of about 1.002.
                        double stationToChordRatio = stationStep.Metres / gridChord.Metres;
                        Length slopeChord = (eastingDifferenceSquared + northingDifferenceSquared + elevationDifferenceSquared).SquareRoot().ToDistance();
                        // The slope chord adds the profile's terrain elevation change to the grid
                        // chord. A 10 m chord with 1 m of rise and a ratio of 1 adds sqrt(101),
                        // about 10.05 m.
                        profileGridDistance += slopeChord * stationToChordRatio;
                        // The start point reuses the previous end's geographic value, so each
                        // point is converted only once and consecutive steps share an endpoint.
                        Geographic2D startGeographic = (prevGeographic.IsInvalid ? startGrid.ToGeographic2D() : prevGeographic);
                        Geographic2D endGeographic = endGrid.ToGeographic2D();
                        prevGeographic = endGeographic;
                        Length dist;
                        ElleVo.Common.Units.Angle bearing;
                        // Geodesic inverse on the working ellipsoid. Its distance is passed to
                        // both TerrainDistance calls below.
                        Geodesy.Instance.Working.Inverse(startGeographic, endGeographic, out dist, out bearing);
                        // Terrain step between the profile points, using their terrain elevations
                        // and the interpolated geoid separations. An invalid result is skipped and
                        // not added to the total.
                        Length terrainStep = Geodesy.Instance.Working.TerrainDistance(startGeographic, start.Elevation, startGeoidSeparation, endGeographic, end.Elevation, endGeoidSeparation, dist, false);
                        if (terrainStep.IsValid)
                        {
                            profileSpatialDistance += terrainStep * stationToChordRatio;
                        }
                        // Unlike the terrain step, the spatial step follows the straight depth
                        // line from the current point to the target rather than the terrain. With
                        // UseAverageDepth set, every step uses the span's fixed end values.
                        Length fromElevation = (UseAverageDepth ? Depth.Inverse() : startElevation);
                        Length fromGeoidSeparation = (UseAverageDepth ? ReferenceGeoidSeparation : startGeoidSeparation);
                        Length toElevation = (UseAverageDepth ? TargetDepth.Inverse() : endElevation);
                        Length spatialStep = Geodesy.Instance.Working.TerrainDistance(startGeographic, fromElevation, fromGeoidSeparation, endGeographic, toElevation, UseAverageDepth ? TargetGeoidSeparation : endGeoidSeparation, dist, UseAverageDepth);
                        if (spatialStep.IsValid)
                        {
                            spatialDistance += spatialStep * stationToChordRatio;
                        }
                    }
                }
                // Totals are published only after the loop, so bound views never show partial
                // sums.
                ProfileGridDistanceToTarget = profileGridDistance;
                ProfileSpatialDistanceToTarget = profileSpatialDistance;
                SpatialDistanceToTarget = spatialDistance;
            }
        }

        /// <summary>
        /// Converts station and offline without touching any property, and returns Invalid when
        /// there are no segments.
        /// </summary>
        private Projected2D CalcPosition(Length station, Length offline)
        {
            if (routeSegments != null && routeSegments.FirstOrDefault() != null)
            {
                return RouteHelpers.StationToPointOnRoute(routeSegments, station, offline);
            }
            return Projected2D.Invalid;
        }

        /// <summary>
        /// Returns the DTM's best-source elevation, inverted into the depth form stored in Depth
        /// and TargetDepth. It gives Invalid for an invalid position or a missing DTM service. Any
        /// exception is traced by its base message and also yields Invalid.
        /// </summary>
        private Length QueryDepth(Projected2D position)
        {
            if (position.IsInvalid)
            {
                return Length.Invalid;
            }
            try
            {
                if (dtmProvider.Value != null)
                {
                    return new DtmQueryElevationBestSource(dtmProvider.Value).QueryElevation(position).Inverse();
                }
                return Length.Invalid;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.GetBaseException().Message);
                return Length.Invalid;
            }
        }

        /// <summary>
        /// Each command is created once on first read and cached. Its CanExecute delegate
        /// re-evaluates the guard every time it is asked.
        /// </summary>
        public System.Windows.Input.ICommand QueryTargetDepthCommand
        {
            get
            {
                if (queryTargetDepthCommand == null)
                {
                    queryTargetDepthCommand = new RelayCommand(delegate
                    {
                        QueryTargetDepth();
                    }, (object param) => CanQueryTargetDepth());
                }
                return queryTargetDepthCommand;
            }
        }

        /// <summary>
        /// Needs a DTM service and a valid target station.
        /// </summary>
        private bool CanQueryTargetDepth()
        {
            if (dtmProvider.Value != null)
            {
                return TargetStation.IsValid;
            }
            return false;
        }

        private void QueryTargetDepth()
        {
            // The target depth is sampled on the route centreline, with an empty offline, at
            // TargetStation.
            Projected2D targetPosition = CalcPosition(TargetStation, Length.Empty);
            if (targetPosition.IsValid)
            {
                TargetDepth = QueryDepth(targetPosition);
            }
            else
            {
                TargetDepth = Length.Invalid;
            }
        }

        public System.Windows.Input.ICommand QueryPositionDepthCommand
        {
            get
            {
                if (queryPositionDepthCommand == null)
                {
                    queryPositionDepthCommand = new RelayCommand(delegate
                    {
                        QueryPositionDepth();
                    }, (object param) => CanQueryPositionDepth());
                }
                return queryPositionDepthCommand;
            }
        }

        private bool CanQueryPositionDepth()
        {
            return dtmProvider.Value != null && Position.IsValid;
        }

        /// <summary>
        /// Overwrites Depth even when the query returns Invalid.
        /// </summary>
        private void QueryPositionDepth()
        {
            Depth = QueryDepth(Position);
        }

        public System.Windows.Input.ICommand CalcStationCommand
        {
            get
            {
                if (calcStationCommand == null)
                {
                    calcStationCommand = new RelayCommand(delegate
                    {
                        CalcStation();
                    }, (object param) => CanCalcStation());
                }
                return calcStationCommand;
            }
        }

        /// <summary>
        /// Projects Position onto the route and writes Station and Offline together. No tracker, no
        /// projection result, or any exception sets both to Invalid, which also disables
        /// CalcPositionCommand until they are re-entered.
        /// </summary>
        public void CalcStation()
        {
            try
            {
                if (routeTracker != null)
                {
                    SegmentTrackingData segmentTrackingData = routeTracker.ProjectToRoute(Position);
                    if (segmentTrackingData != null)
                    {
                        Station = segmentTrackingData.Station;
                        Offline = segmentTrackingData.OffSegmentDistance;
                    }
                    else
                    {
                        Station = Length.Invalid;
                        Offline = Length.Invalid;
                    }
                }
                else
                {
                    Station = Length.Invalid;
                    Offline = Length.Invalid;
                }
            }
            catch
            {
                Station = Length.Invalid;
                Offline = Length.Invalid;
            }
        }

        /// <summary>
        /// Requires a valid Position and a built tracker.
        /// </summary>
        public bool CanCalcStation()
        {
            if (Position != null && Position.IsValid)
            {
                return routeTracker != null;
            }
            return false;
        }

        public System.Windows.Input.ICommand CalcPositionCommand
        {
            get
            {
                if (calcPositionCommand == null)
                {
                    calcPositionCommand = new RelayCommand(delegate
                    {
                        CalcPosition();
                    }, (object param) => CanCalcPosition());
                }
                return calcPositionCommand;
            }
        }

        /// <summary>
        /// Converts Station and Offline into Position, then refreshes Depth from the DTM at that
        /// point. If the depth query throws, the message is traced and Depth keeps its previous
        /// value. With no segments, both Position and Depth become Invalid.
        /// </summary>
        private void CalcPosition()
        {
            if (routeSegments != null && routeSegments.Any())
            {
                Position = RouteHelpers.StationToPointOnRoute(routeSegments, Station, Offline);
                try
                {
                    if (dtmProvider.Value != null)
                    {
                        Depth = new DtmQueryElevationBestSource(dtmProvider.Value).QueryElevation(Position).Inverse();
                    }
                    else
                    {
                        Depth = Length.Invalid;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.GetBaseException().Message);
                }
            }
            else
            {
                Position = Projected2D.Invalid;
                Depth = Length.Invalid;
            }
        }

        /// <summary>
        /// Both inputs must be valid and a route must be selected.
        /// </summary>
        public bool CanCalcPosition()
        {
            if (Station.IsValid && Offline.IsValid)
            {
                return routeSegments != null;
            }
            return false;
        }

        public System.Windows.Input.ICommand CalcTargetCommand
        {
            get
            {
                if (calcTargetCommand == null)
                {
                    calcTargetCommand = new AsyncDelegateCommand(() => CalcTargetAsync(), () => CanCalcTarget());
                }
                return calcTargetCommand;
            }
        }

        /// <summary>
        /// Re-checks the tracker as well as the guard's conditions. With no route, the command runs
        /// and changes nothing. Exceptions are shown in a message box rather than escaping the
        /// async command. Results set before a failure stay, and the rest remain Invalid.
        /// </summary>
        private async Task CalcTargetAsync()
        {
            try
            {
                if (routeTracker != null && Position.IsValid && TargetStation.IsValid)
                {
                    await UpdateTargetResultsAsync();
                }
            }
            catch (Exception ex)
            {
                ElleVo.Framework.MessageBox.Show("Failed to calculate target: " + ex.Message);
            }
        }

        /// <summary>
        /// Does not look at the tracker, so the command stays enabled after the route is cleared
        /// while an old TargetStation is still valid.
        /// </summary>
        public bool CanCalcTarget()
        {
            return Position.IsValid && TargetStation.IsValid;
        }

        public System.Windows.Input.ICommand ReportCommand
        {
            get
            {
                if (reportCommand == null)
                {
                    reportCommand = new RelayCommand(delegate
                    {
                        Report();
                    }, (object param) => CanReport());
                }
                return reportCommand;
            }
        }

        /// <summary>
        /// A fresh report view model is built from this instance on each run. Its Data is passed to
        /// the embedded report definition under the RouteCalcReportData key. The window is shown
        /// modally, owned by the main window, and the Closing handler disposes the view model.
        /// </summary>
        private void Report()
        {
            ReportVM = new RouteCalcReportViewModel(this);
            ReportViewerWindow reportViewerWindow = new ReportViewerWindow(new Uri("pack://application:,,,/ElleVo.NavViewCore;component/Routes/RouteCalcReport/RouteCalcReport.igr"), new Dictionary<string, object> { { "RouteCalcReportData", ReportVM.Data } }, null)
            {
                Title = "Route Calc Report",
                DataContext = ReportVM,
                Owner = System.Windows.Application.Current.MainWindow,
                SizeToContent = System.Windows.SizeToContent.Width,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                ResizeMode = WinResizeMode.CanResizeWithGrip,
                WindowStyle = System.Windows.WindowStyle.ThreeDBorderWindow
            };
            reportViewerWindow.Closing += OnDialogViewClosing;
            reportViewerWindow.ShowDialog();
        }

        public bool CanReport()
        {
            return true;
        }

        /// <summary>
        /// Disposes the view model created by the latest Report call. The field keeps that
        /// reference until the next Report call replaces it.
        /// </summary>
        private void OnDialogViewClosing(object sender, CancelEventArgs e)
        {
            if (ReportVM != null)
            {
                ReportVM.Dispose();
            }
        }

        public System.Windows.Input.ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(delegate
                    {
                        Close();
                    }, (object param) => CanClose());
                }
                return closeCommand;
            }
        }

        /// <summary>
        /// Closing goes through Caliburn.Micro's TryClose, which lets the window's owner decide
        /// whether the close goes ahead.
        /// </summary>
        private void Close()
        {
            TryClose();
        }

        public bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Rebuilt on each read from every IAcceptPosition registered in IoC. Handlers that need
        /// several points are left out. Each item shares CopyPositionToCommand and passes its
        /// handler as the command parameter.
        /// </summary>
        public IEnumerable<WPFMenuItem> MenuOptions
        {
            get
            {
                List<WPFMenuItem> menuItems = new List<WPFMenuItem>();
                IEnumerable<IAcceptPosition> all = IoC.GetAll<IAcceptPosition>();
                if (all.Any())
                {
                    foreach (IAcceptPosition item in all)
                    {
                        if (!item.RequireMultiplePoints)
                        {
                            menuItems.Add(new WPFMenuItem(item.Name)
                            {
                                ToolTip = item.Description,
                                Command = CopyPositionToCommand,
                                CommandParameter = item
                            });
                        }
                    }
                }
                return menuItems;
            }
        }

        public System.Windows.Input.ICommand CopyPositionToCommand
        {
            get
            {
                // Created on first read and then cached. The handler comes from the menu item's
                // CommandParameter.
                return copyPositionToCommand ?? (copyPositionToCommand = new AsyncDelegateCommand<IAcceptPosition>((param) => CopyPositionTo(param), (param) => CanCopyPosition(param)));
            }
        }

        /// <summary>
        /// Applies the same single-point rule as MenuOptions, so a handler that needs several
        /// points never runs even if passed directly.
        /// </summary>
        private bool CanCopyPosition(IAcceptPosition handler)
        {
            if (handler == null)
            {
                return false;
            }
            if (handler.RequireMultiplePoints)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the current point to the handler as geographic coordinates, with Depth inverted
        /// back to elevation. The label joins the route name, a colon, the formatted station, "-ol"
        /// and the offline distance. Handler errors are shown in a message box titled Error.
        /// </summary>
        private async Task CopyPositionTo(IAcceptPosition handler)
        {
            if (handler != null)
            {
                try
                {
                    using (new System.Threading.CancellationTokenSource())
                    {
                        try
                        {
                            await handler.AcceptPosition(RouteName + ":" + ElleVo.Common.Units.Station.Format(Station, -1) + "-ol" + Offline.ToDistanceString(), string.Empty, string.Empty, Position.ToGeographic2D(), Depth.Inverse(), true);
                        }
                        catch (Exception ex)
                        {
                            ElleVo.Framework.MessageBox.Show(ex.Message, "Error");
                        }
                    }
                }
                catch (Exception ex)
                {
                    ElleVo.Framework.MessageBox.Show(ex.Message, "Error");
                }
            }
        }
    }
}
