/*
 * Converts between a projected position and a station/offline pair along a selected guidance
 * route, measuring either in grid terms or along geodesic or rhumb lines. Selecting a route builds
 * a RouteTracker from its segments and resets the station, offline and position. CalcStation
 * projects Position onto the route, and CalcPosition does the inverse from Station and Offline.
 * Both depend on the shared tracker and on RouteCalculationType. The current position can be
 * handed to any injected IAcceptPosition handler that takes a single point, offered through
 * MenuOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using System.ComponentModel.Composition;

using ElleVo.Common;
using ElleVo.Common.Commands;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.NavViewCore.Routes.ViewModels
{
	public class RouteStationToolViewModel : WindowBase
    {
        #region Fields

        /// <summary>
        /// Rebuilt by SetupRouteTracker whenever SelectedRoute changes, and null when no route is
        /// selected; the calculations and both can-execute checks treat null as nothing to compute.
        /// </summary>
        private RouteTracker routeTracker;

        private readonly IGuidanceObjectService _guidanceObjectService;
        /// <summary>
        /// Injected handlers; MenuOptions and CanCopyPosition skip those that require multiple
        /// points.
        /// </summary>
        public IEnumerable<IAcceptPosition> _acceptPositionHandlers;

        private IGuidanceRoute selectedRoute;

        private ICommand calcStationCommand;
        private ICommand calcPositionCommand;
        private AsyncDelegateCommand<IAcceptPosition> copyPositionToCommand;


		#endregion

		#region Factory methods

		/// <summary>
		/// Resolves both dependencies from the Caliburn IoC container for callers that do not go
		/// through the importing constructor.
		/// </summary>
		public static RouteStationToolViewModel Create()
        {
            return new RouteStationToolViewModel(IoC.Get<IGuidanceObjectService>(),IoC.GetAll<IAcceptPosition>());
        }

        /// <summary>
        /// Until a route is chosen or a calculation runs, the position, station and offline hold
        /// Length.Empty values.
        /// </summary>
        private Projected2D position = new Projected2D(Length.Empty, Length.Empty);
        private Length station = Length.Empty;
        private Length offline = Length.Empty;

        #endregion

        #region Constructors

        [ImportingConstructor]
		public RouteStationToolViewModel(IGuidanceObjectService guidanceObjectService, IEnumerable<IAcceptPosition> acceptPositionHandlers)
        {
            _guidanceObjectService = guidanceObjectService;
            _acceptPositionHandlers = acceptPositionHandlers;
            DisplayName = "Route Station Calculator";
            // Filled once here from the service with route objects only, so items added to the
            // service later do not appear in this collection.
            Routes = new BindableCollection<IGuidanceObject>(_guidanceObjectService.AllItems.Where(i => i is IGuidanceRoute));

            RouteCalculationTypeOptions = new BindableCollection<Tuple<RouteCalculationType, string>>
            {
                Tuple.Create(RouteCalculationType.Grid, "Grid"),
                Tuple.Create(RouteCalculationType.Geodesic, "Geodesic"),
                Tuple.Create(RouteCalculationType.Rhumb, "Rhumb"),
            };
        }

        #endregion

        #region public Properties

        public BindableCollection<IGuidanceObject> Routes { get; }
        
        public BindableCollection<Tuple<RouteCalculationType, string>> RouteCalculationTypeOptions { get; }

        /// <summary>
        /// Plain auto-property with no change notification, so switching the type does not
        /// recalculate anything until one of the commands runs again.
        /// </summary>
        public RouteCalculationType RouteCalculationType { get; set; }


        public IGuidanceRoute SelectedRoute
        {
            get => selectedRoute;
            set
            {
                // Reassigning the same route is ignored, so the current station, offline and
                // position are not reset.
                if (ReferenceEquals(selectedRoute, value)) return;
                selectedRoute = value;
                // SetupRouteTracker sets the station to the route's start station and recalculates
                // the position; InitAtStartOfRoute then sets Station and Offline to Empty and
                // recalculates again, so those are the values left after a route change.
                SetupRouteTracker();
                InitAtStartOfRoute();
                NotifyOfPropertyChange(nameof(SelectedRoute));
            }
        }

        public Projected2D Position
        {
            get => position;
            set
            {
                position = value;
                NotifyOfPropertyChange(nameof(Position));
            }
        }

        public Length Station
        {
            get => station;
            set
            {
                station = value;
                NotifyOfPropertyChange(nameof(Station));
            }
        }

        public Length Offline
        {
            get => offline;
            set
            {
                offline = value;
                NotifyOfPropertyChange(nameof(Offline));
            }
        }

        #endregion

        #region Commands

        public ICommand CalcStationCommand => calcStationCommand ?? (calcStationCommand = new RelayCommand(param =>
        {
            CalcStation();
        }, 
        param => CanCalcStation()));

		public void CalcStation()
        {
            try
            {
                if (routeTracker != null)
                {
                    // A null projection result and a missing tracker both leave Station and
                    // Offline as Length.Invalid.
                    var sd = routeTracker.ProjectToRoute(Position);

                    if (sd != null)
                    {
                        switch (this.RouteCalculationType)
                        {
                            // Grid mode uses the projected station and off-segment distance
                            // exactly as the tracker computes them.
                            case RouteCalculationType.Grid:
                                Station = sd.Station;
                                Offline = sd.OffSegmentDistance;
                                break;
                            
                            case RouteCalculationType.Geodesic:
                            case RouteCalculationType.Rhumb:
                                // For ray segments, the along-segment grid distance is turned into
                                // a true distance by the ratio of grid to true distance between
                                // the position and the segment's reference point. For example, a
                                // grid distance of 1000.4 m against 1000 m true gives a scale of
                                // 1.0004, so 500.2 m along the segment becomes 500 m true.
                                if (sd.Segment is RaySegment rs)
                                {
                                    var posGeo = Position.ToGeographic2D();
                                    var posSegmentGeo = rs.ReferencePosition.ToGeographic2D();
                                    var posToSegmentPosDist = Position.DistanceTo(rs.ReferencePosition);
                                    var geoDist = posGeo.DistanceTo(posSegmentGeo);
                                    var scale = posToSegmentPosDist / geoDist;
                                    var trueAlongSegmentDist = sd.AlongSegmentDistance / scale;
                                    Length lat, lon;
                                    if (this.RouteCalculationType == RouteCalculationType.Geodesic)
                                    {
                                        // Starting from the segment's reference point along its
                                        // forward azimuth, the solver returns an along-track
                                        // distance in lat and a cross-track distance in lon.
                                        RhumbLine.SolveGeodesic(posSegmentGeo, rs.TrueStationData.ForwardAzimuth, posGeo,
                                            trueAlongSegmentDist, out lat, out lon);
                                    }
                                    else
                                    {
                                        RhumbLine.SolveRhumbLine(posSegmentGeo, rs.TrueStationData.ForwardAzimuth, posGeo,
                                            trueAlongSegmentDist, out lat, out lon);
                                    }
                                    // The reference point may be at either end of the segment, so
                                    // the station measured from it is taken from the matching end.
                                    var segmentStartStation = rs.IsReferenceAtStart ? rs.TrueStationData.StationAtStart : rs.TrueStationData.StationAtEnd;
                                    // The true along-track distance is multiplied by the segment's
                                    // station scale factor before it is added to the reference
                                    // station.
                                    Station = segmentStartStation + lat * rs.StationScaleFactor;
                                    Offline = lon;
                                    
                                }
                                else
                                {
                                    // Segments that are not rays use the tracker's own true
                                    // tracking data for both values.
                                    Station = sd.TrueTrackingData.Station;
                                    Offline = sd.TrueTrackingData.OffSegmentDistance;
                                }
                                break;
                            default:
                                // An unknown calculation type throws here, and the catch below
                                // turns that into invalid outputs.
                                throw new ArgumentOutOfRangeException();
                        }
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
				// Any exception in the projection or solving leaves both values Invalid instead of
				// reaching the command that called this method.
				Station = Length.Invalid;
				Offline = Length.Invalid;
            }
        }
        
        public bool CanCalcStation()
        {
            // The station can only be computed from a valid position and when a route is selected.
            return Position != null && Position.IsValid && routeTracker != null;
        }

        public ICommand CalcPositionCommand => calcPositionCommand ?? (calcPositionCommand = new RelayCommand(param =>
        {
            CalcPosition();
        },
        param => CanCalcPosition()));

        /// <summary>
        /// Unlike CalcStation, this method has no try/catch, so exceptions from RouteHelpers or
        /// from the default case reach the caller.
        /// </summary>
        private void CalcPosition()
        {
           
            if (routeTracker != null)
            {
                switch (this.RouteCalculationType)
                {
                    case RouteCalculationType.Grid:
                        Position = RouteHelpers.StationToPointOnRoute(routeTracker.Segments, Station, Offline);
                        break;
                    case RouteCalculationType.Geodesic:
                        // The geodesic and rhumb variants return a geographic point, which is
                        // converted back to projected coordinates.
                        var geoPosition = RouteHelpers.StationToPointOnRouteTrue(routeTracker.Segments, Station, Offline, LinePath.Geodesic);
                        Position = geoPosition.ToProjected2D();
                        break;
                    case RouteCalculationType.Rhumb:
                        var rhumbPosition = RouteHelpers.StationToPointOnRouteTrue(routeTracker.Segments, Station, Offline, LinePath.RhumbLine);
                        Position = rhumbPosition.ToProjected2D();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // Without a selected route there is nothing to place the point on, so the position
                // becomes Invalid.
                Position = Projected2D.Invalid;
            }
        }

        public bool CanCalcPosition()
        {
            // Both the station and the offline must be valid, and a route must be selected.
            return Station.IsValid & Offline.IsValid && routeTracker != null;
        }

        #endregion

        #region public Methods

        /// <summary>
        /// If the id matches nothing, or matches an item that is not a route, the cast yields null,
        /// the tracker is cleared and CalcStation yields Invalid values.
        /// </summary>
        public void SetRouteAndCoordinate(Guid routeId, Projected2D coordinate)
        {
            var selectedItem = _guidanceObjectService.AllItems.FirstOrDefault(s => s.Id == routeId) as IGuidanceRoute;
            // The route is set before the coordinate because changing the route recalculates
            // Position, which would otherwise overwrite the coordinate passed in.
            SelectedRoute = selectedItem;
            Position = coordinate;
            CalcStation();
        }

        #endregion

        #region private Methods

        private void SetupRouteTracker()
        {
            routeTracker = selectedRoute != null ? new RouteTracker(selectedRoute.Segments) : null;
            Station = routeTracker?.StationAtStartOfRoute ?? Length.Empty;
            Offline = Length.Empty;
            CalcPosition();
        }

        private void InitAtStartOfRoute()
        {
            Station = Length.Empty;
            Offline = Length.Empty;
            CalcPosition();
        }

        #endregion

        /// <summary>
        /// Built afresh on each read, with one item per single-point handler, all sharing the same
        /// command and passing their handler as the parameter.
        /// </summary>
        public IEnumerable<WPFMenuItem> MenuOptions
        {
            get
            {

                var items = new List<WPFMenuItem>();
                foreach (var handler in _acceptPositionHandlers)
                {
                    if (handler.RequireMultiplePoints)
                    {
                        continue;
                    }
                    items.Add(
                        new WPFMenuItem(handler.Name)
                        {
                            ToolTip = handler.Description,
                            Command = CopyPositionToCommand,
                            CommandParameter = handler,
                        });
                }

                return items;
            }
        }

        #region Commands
        /// <summary>
        /// Created on first access and cached, so every menu item binds to the same command
        /// instance.
        /// </summary>
        public ICommand CopyPositionToCommand => this.copyPositionToCommand =
            this.copyPositionToCommand
            ?? new AsyncDelegateCommand<IAcceptPosition>(CopyPositionTo, CanCopyPosition);

        /// <summary>
        /// Applies the same rule as the MenuOptions filter, so the command is disabled for a
        /// missing handler or one that needs multiple points.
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

        private async Task CopyPositionTo(IAcceptPosition handler)
        {
            if (handler != null)
            {
                try
                {
                    // The label is the route's name, or, with no route selected, text built from
                    // the formatted station and the offline distance; the position is sent in
                    // geographic form.
                    await handler.AcceptPosition(
                        selectedRoute?.Name ?? $"Route:{ElleVo.Common.Units.Station.Format(this.Station)}-ol{Offline.ToDistanceString()}",
                        string.Empty,
                        string.Empty,
                        this.Position.ToGeographic2D(), Length.Empty, true);
                }
                catch (Exception ex)
                {
                    // Failures from the handler are shown to the user in a message box rather than
                    // rethrown out of the async command.
                    MessageBox.Show(ex.Message, "Error");
                }
            }

        }

        #endregion

        /// <summary>
        /// Closes the window and completes synchronously, so no work is awaited.
        /// </summary>
        public Task OkAsync()
        {
            TryClose();
            return Task.CompletedTask;
        }

    }
}
