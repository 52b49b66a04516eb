/*
 * Tracks a source point against a route and publishes the result as named observation channels for
 * distances, speeds, angles and positions. Setting the route builds a RouteTracker from its
 * segments. Each calculation passes that tracker, the point and an optional forced segment to
 * Algorithms.Calculate, and PublishObservations spreads the result over the channels. Point and
 * route events trigger recalculation, veto removal and reset a lazily built corridor. The point
 * and route are saved to XML by id, and the forced segment by index. LoadSources resolves them
 * again through the guidance object service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.ViewModels;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.Guidance.Calculations
{
    public class PointToRouteGuidance: GuidanceCalculation
    {
        /// <summary>
        /// Shared sentinel built from Guid.Empty with the None point and route, so its constructor
        /// runs once, when the type is first used.
        /// </summary>
        public static PointToRouteGuidance None = PointToRouteGuidance.Create (Guid.Empty, GuidancePoint.None, GuidanceRoute.None, "None");

        /// <summary>
        /// Backs ToItem. The setter also keeps routeTracker in step with it.
        /// </summary>
        private IGuidanceRoute route;
        private IGuidancePoint fromPoint;
        /// <summary>
        /// Rebuilt whenever a route is assigned or raises Updated. When it is null, DoCalculation
        /// returns without calculating.
        /// </summary>
        private RouteTracker routeTracker;
        /// <summary>
        /// Top-level channels, filled from the tracking data for the tracked segment on each
        /// calculation.
        /// </summary>
        private readonly DataSource<DistanceObservation> stationDataSource;
        private readonly DataSource<DistanceObservation> offlineDataSource;
        private readonly DataSource<DistanceObservation> distanceToLineDataSource;
        private readonly DataSource<DistanceObservation> solDataSource;
        private readonly DataSource<DistanceObservation> eolDataSource;
        private readonly DataSource<SpeedObservation> speedAlongLineDataSource;
        private readonly DataSource<SpeedObservation> speedPerpendicularDataSource;
        private readonly DataSource<AngleObservation> forwardBearingDataSource;
        private readonly Geographic2DDataSource closestPointDataSource;
        private readonly Geographic2DDataSource sourceDataSource;

        /// <summary>
        /// Cacheable name channels. They are published when sources are loaded or set, and the
        /// destination name again when the route updates.
        /// </summary>
        private readonly CachedDataSource<StringObservation> destinationNameDataSource;
        private readonly CachedDataSource<StringObservation> sourceNameDataSource;

        /// <summary>
        /// Children of the "Geodesic" group. They are published only when the tracking result
        /// carries TrueTrackingData.
        /// </summary>
        private readonly DataSource<DistanceObservation> trueStationDataSource;
        private readonly DataSource<DistanceObservation> trueOfflineDataSource;
        private readonly DataSource<DistanceObservation> trueSosDistanceDataSource;
        private readonly DataSource<DistanceObservation> trueEosDistanceDataSource;
        private readonly DataSource<AngleObservation> forwardAzimuthDataSource;
        private readonly DataSource<AngleObservation> nextForwardAzimuthDataSource;
        private readonly DataSource<DistanceObservation> trueSolDistanceDataSource;
        private readonly DataSource<DistanceObservation> trueEolDistanceDataSource;
        private readonly DataSource<DistanceObservation> scaledStationDataSource;

        /// <summary>
        /// Replaced on every reset, so the corridor is built on the first read of CorridorNodes
        /// after a reset and not before.
        /// </summary>
        private Lazy<IList<PolylineNodeR>> lazyCorridorNodes;

        /// <summary>
        /// Assigns both items through their property setters, so event subscriptions and the
        /// RouteTracker are set up before GetDefaultName runs. A null name falls back to that
        /// default.
        /// </summary>
        public static PointToRouteGuidance Create(Guid id, IGuidancePoint referencePoint, IGuidanceRoute route, string name = null)
        {
            var pointToRouteCalculation = new PointToRouteGuidance (id) { FromItem = referencePoint, ToItem = route };
            pointToRouteCalculation.Name = name ?? pointToRouteCalculation.GetDefaultName ();
            return pointToRouteCalculation;
        }

        /// <summary>
        /// Registers every output channel under this calculation's data source. The corridor is
        /// reset last; its lambda reads Graphics only when it is first evaluated.
        /// </summary>
        public PointToRouteGuidance(Guid id): base(id)
        {
            this.Graphics = new PointToRouteGuidanceGraphics ();
            this.UpdateWhenFromItemChanges = true;
            this.UpdateWhenToItemChanges = true;

            this.sourceNameDataSource = this.DataSource.AddCacheableChild<StringObservation> ("SourceName", "Source Name", null);
            this.destinationNameDataSource = this.DataSource.AddCacheableChild<StringObservation> ("DestinationName", "Destination Name", null);
            this.stationDataSource = this.DataSource.AddChild<DistanceObservation> ("Station", "Station", null);
            this.offlineDataSource = this.DataSource.AddChild<DistanceObservation> ("Offline", "Offline", null);
            this.distanceToLineDataSource = this.DataSource.AddChild<DistanceObservation> ("DistanceToLine", "Distance to Line", null);
            this.solDataSource = this.DataSource.AddChild<DistanceObservation> ("SOL", "From SOL", null);
            this.eolDataSource = this.DataSource.AddChild<DistanceObservation> ("EOL", "To EOL", null);
            this.speedAlongLineDataSource = this.DataSource.AddChild<SpeedObservation> ("SpeedAlongLine", "Speed Along Line", null);
            this.speedPerpendicularDataSource = this.DataSource.AddChild<SpeedObservation> ("SpeedPerpendicular", "Speed Perpendicular", null);
            this.forwardBearingDataSource = this.DataSource.AddChild<AngleObservation> ("ForwardBearing", "Forward Bearing", null);
            // The CRS is supplied as a lambda, so the current working source CRS is read at
            // publish time rather than fixed here.
            this.closestPointDataSource = Geographic2DDataSource.Create (id, "CPA", () => Geodesy.Instance.Working.SourceGeographic2DCrs, "(CPA)");
            this.DataSource.AddChild (this.closestPointDataSource);
            this.sourceDataSource = Geographic2DDataSource.Create (id, "Source", () => Geodesy.Instance.Working.SourceGeographic2DCrs, "(Source)");
            this.DataSource.AddChild (this.sourceDataSource);

            // Group node whose children reuse names such as "Station" without clashing with the
            // top-level channels.
            var trueTrackingDS = this.DataSource.AddChild ("Geodesic", "Geodesic");
            this.trueStationDataSource = trueTrackingDS.AddChild<DistanceObservation> ("Station", "Station");
            this.trueOfflineDataSource = trueTrackingDS.AddChild<DistanceObservation> ("DistanceToLine", "Distance to Line");
            this.forwardAzimuthDataSource = trueTrackingDS.AddChild<AngleObservation> ("ForwardAzimuth", "Forward azimuth");
            this.nextForwardAzimuthDataSource = trueTrackingDS.AddChild<AngleObservation> ("NextForwardAzimuth", "Next forward azimuth");
            this.trueSosDistanceDataSource = trueTrackingDS.AddChild<DistanceObservation> ("FromStartOfSegment", "From start of segment");
            this.trueEosDistanceDataSource = trueTrackingDS.AddChild<DistanceObservation> ("ToEndOfSegment", "To end of segment");
            this.trueSolDistanceDataSource = trueTrackingDS.AddChild<DistanceObservation> ("FromSOL", "From SOL");
            this.trueEolDistanceDataSource = trueTrackingDS.AddChild<DistanceObservation> ("ToEOL", "To EOL");
            var scaledTrackingDS = this.DataSource.AddChild ("Scaled", "Scaled");
            this.scaledStationDataSource = scaledTrackingDS.AddChild<DistanceObservation> ("Station", "Station");
            this.Graphics = new PointToRouteGuidanceGraphics ();
            this.Graphics3D = new Graphics3D ();

            this.ResetCorridor ();
        }

        /// <summary>
        /// The duplicate shares the same point, route and forced segment objects and subscribes to
        /// their events itself. Graphics are copied through their copy constructors. Name is
        /// overwritten after Create has set the default.
        /// </summary>
        public override GuidanceCalculation CreateDuplicate(Guid id)
        {
            var duplicate = Create (id, this.fromPoint, this.route);
            duplicate.Name = this.Name;
            duplicate.Graphics = new PointToRouteGuidanceGraphics (this.Graphics);
            duplicate.Graphics3D = new Graphics3D (this.Graphics3D);
            duplicate.ForcedTrackedSegment = this.ForcedTrackedSegment;
            return duplicate;
        }

        /// <summary>
        /// Saves From and To as Id and Name pairs. The forced segment is saved as its index in the
        /// route's segment list; IList.IndexOf gives -1 when the segment is no longer in it.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement (name);
            element.Add (this.Graphics.ToXElement ("Graphics"));
            element.Add (this.Graphics3D.ToXElement ("Graphics3D"));
            if (this.FromItem != null)
            {
                element.Add (new XElement (
                    "From",
                    new XAttribute ("Id", this.FromItem.Id),
                    new XAttribute ("Name", this.FromItem.Name)));
            }
            if (this.ToItem != null)
            {
                var toElement = new XElement ("To",
                    new XAttribute ("Id", this.ToItem.Id),
                    new XAttribute ("Name", this.ToItem.Name));
                if (this.ForcedTrackedSegment != null && this.route != null)
                {
                    var idx = this.route.Segments.IndexOf (ForcedTrackedSegment);
                    toElement.Add (new XAttribute ("ForcedTrackedSegmentIdx", idx));
                }
                element.Add (toElement);
            }
            return element;
        }

        /// <summary>
        /// Restores only the graphics and base settings. The point and route are resolved
        /// separately by LoadSources. A null element changes nothing.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;
            this.Graphics.FromXElement (element.Element ("Graphics"));
            this.Graphics3D.FromXElement (element.Element ("Graphics3D"));
            base.FromXElement (element);
        }

        /// <summary>
        /// Restores settings first and then resolves the saved point and route.
        /// </summary>
        public override void ApplyConfiguration(XElement element)
        {
            this.FromXElement (element);
            this.LoadSources (element);
        }

        /// <summary>
        /// Resolves the saved ids against all items of the guidance object service. An id with no
        /// match sets the item to null and publishes no name. The explicit Guid cast throws if an
        /// Id attribute is absent.
        /// </summary>
        private void LoadSources(XElement element)
        {
            if (element == null)
            {
                return;
            }

            var fromElement = element.Element ("From");
            if (fromElement != null)
            {
                var fromId = (Guid)fromElement.Attribute ("Id");
                var pt = IoC.Get<IGuidanceObjectService> ()
                    .AllItems
                    .OfType<IGuidancePoint> ()
                    .FirstOrDefault (i => i.Id == fromId);
                this.FromItem = pt;
                if (this.FromItem != null)
                {
                    this.sourceNameDataSource.Publish (new StringObservation (TimeController.SystemNow, this.FromItem.Path));
                }
            }

            var toElement = element.Element ("To");
            if (toElement != null)
            {
                var toId = (Guid)toElement.Attribute ("Id");
                var toItem = IoC.Get<IGuidanceObjectService> ()
                    .AllItems
                    .OfType<IGuidanceRoute> ()
                    .FirstOrDefault (i => i.Id == toId);
                // ToItem must be set before the forced index is read, because the setter assigns
                // the route that the index is looked up in.
                this.ToItem = toItem;
                if (this.ToItem != null)
                {
                    this.destinationNameDataSource.Publish (new StringObservation (TimeController.SystemNow, this.ToItem.Path));
                }

                // The nullable cast yields null when the attribute is absent, and then no forced
                // segment is set.
                var forcedTrackedSegIdx = (int?)toElement.Attribute ("ForcedTrackedSegmentIdx");
                if (forcedTrackedSegIdx.HasValue)
                {
                    if (route?.Segments != null)
                    {
                        // The bound check also rejects negative indexes, such as the -1 that
                        // can be saved.
                        if (forcedTrackedSegIdx.Value >= 0 && route.Segments.Count > forcedTrackedSegIdx)
                        {
                            this.ForcedTrackedSegment = route.Segments[forcedTrackedSegIdx.Value];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches handlers from the old point before attaching to the new one, so a point never
        /// gets duplicate handlers. A value that is not an IGuidancePoint is stored as null.
        /// </summary>
        public override IGuidanceObject FromItem
        {
            get { return this.fromPoint; }
            protected set
            {
                if (this.fromPoint != null)
                {
                    this.fromPoint.Updated -= this.OnFromPointUpdated;
                    this.fromPoint.ConfigChanged -= this.OnItemConfigChanged;
                    this.fromPoint.Removing -= this.OnFromItemRemoving;
                }
                this.fromPoint = value as IGuidancePoint;
                if (this.fromPoint != null)
                {
                    this.fromPoint.Updated += this.OnFromPointUpdated;
                    this.fromPoint.ConfigChanged += this.OnItemConfigChanged;
                    this.fromPoint.Removing += this.OnFromItemRemoving;
                }
                this.NotifyOfPropertyChange (() => this.FromItem);
                this.NotifyOfPropertyChange (() => this.FromPath);
            }
        }

        /// <summary>
        /// Shared by point and route. It routes through NotifyConfigChanged, which also resets the
        /// corridor.
        /// </summary>
        private void OnItemConfigChanged(object sender, EventArgs e)
        {
            this.NotifyConfigChanged();
        }

        /// <summary>
        /// Builds a new RouteTracker from the route's segments. Assigning null clears the tracker,
        /// which stops calculation. The corridor is reset only when a non-null route is assigned.
        /// </summary>
        public override IGuidanceObject ToItem
        {
            get { return this.route; }
            protected set
            {
                if (this.route != null)
                {
                    this.route.Updated -= this.OnRouteUpdated;
                    this.route.ConfigChanged -= this.OnItemConfigChanged;
                    this.route.Removing -= this.OnToItemRemoving;
                    this.routeTracker = null;
                }
                this.route = value as IGuidanceRoute;
                if (this.route != null)
                {
                    this.routeTracker = new RouteTracker (this.route.Segments);
                    this.route.Updated += this.OnRouteUpdated;
                    this.route.ConfigChanged += this.OnItemConfigChanged;
                    this.route.Removing += this.OnToItemRemoving;
                    this.ResetCorridor ();
                }
                this.NotifyOfPropertyChange (() => this.ToItem);
                this.NotifyOfPropertyChange (() => this.ToPath);
            }
        }

        /// <summary>
        /// Get-only and set to true in the constructor, so point and route updates always trigger
        /// recalculation.
        /// </summary>
        private bool UpdateWhenFromItemChanges { get; }
        private bool UpdateWhenToItemChanges { get; }

        public PointToRouteGuidanceGraphics Graphics { get; private set; }
        public Graphics3D Graphics3D { get; private set; }
        /// <summary>
        /// Result of the last completed calculation. It is set to null whenever the source or
        /// destination changes.
        /// </summary>
        public PointToRouteTracking PointToRouteTracking { get; private set; }

        /// <summary>
        /// Passed to Algorithms.Calculate on each run and saved by its index in the route.
        /// </summary>
        public ISegment ForcedTrackedSegment { get; set; }

        /// <summary>
        /// Gives Length.Invalid while no route is assigned.
        /// </summary>
        public Length StationAtStartOfRoute
        {
            get { return this.routeTracker?.StationAtStartOfRoute ?? Length.Invalid; }
        }

        public Length StationAtEndOfRoute
        {
            get { return this.routeTracker?.StationAtEndOfRoute ?? Length.Invalid; }
        }

        /// <summary>
        /// Reading this builds the corridor if the current lazy value has not been evaluated yet.
        /// </summary>
        public IList<PolylineNodeR> CorridorNodes
        {
            get { return this.lazyCorridorNodes?.Value ?? new List<PolylineNodeR> (); }
        }

        private void ResetCorridor()
        {
            // The lambda captures this, so the corridor width and the working CRS are read at
            // first evaluation, not at reset time.
            this.lazyCorridorNodes = new Lazy<IList<PolylineNodeR>> (() => CreateRouteCorridor (this.Graphics.CorridorWidth, Geodesy.Instance.Working));
        }

        /// <summary>
        /// An invalid width gives an empty corridor. A line segment builds its own corridor. A
        /// GuidanceRoute uses its parent's corridor when that parent is a GuidanceRouteObject, and
        /// otherwise builds its own. Any other route type gives an empty list.
        /// </summary>
        private IList<PolylineNodeR> CreateRouteCorridor(Length corridorWidth, IProjectedCrs projectedCrs)
        {
            if (corridorWidth == Length.Invalid)
                return new List<PolylineNodeR> ();
            if (this.route is GuidanceLineSegment lineSegment)
                return lineSegment.GetCorridorNodes (corridorWidth, projectedCrs);
            if (this.route is GuidanceRoute guidanceRoute)
                return guidanceRoute.Parent is GuidanceRouteObject routeParent
                    ? routeParent.GetCorridorNodes (corridorWidth, projectedCrs)
                    : guidanceRoute.GetCorridorNodes (corridorWidth, projectedCrs);
            return new List<PolylineNodeR> ();
        }

        private void OnFromPointUpdated(object sender, EventArgs e)
        {
            if (this.UpdateWhenFromItemChanges)
            {
                this.TriggerUpdate ();
            }
        }

        /// <summary>
        /// Uses the sender, not the stored route, to rebuild the tracker and republish the
        /// destination name. It then triggers recalculation and resets the corridor.
        /// </summary>
        private void OnRouteUpdated(object sender, EventArgs e)
        {
            var route = sender as IGuidanceRoute;
            if (route != null)
            {
                this.routeTracker = new RouteTracker (route.Segments);
                if (this.ToItem != null)
                {
                    this.destinationNameDataSource.Publish (new StringObservation (TimeController.SystemNow, this.ToItem.Path));
                }
            }
            if (this.UpdateWhenToItemChanges)
            {
                this.TriggerUpdate ();
            }
            this.ResetCorridor ();
        }

        /// <summary>
        /// The exception propagates out of the Removing event call, which blocks removal of a point
        /// this calculation still uses.
        /// </summary>
        private void OnFromItemRemoving(object sender, EventArgs e)
        {
            // Can't remove this fromPoint if it's being used by this calculation, user will have to remove the calculation first.
            throw new InvalidOperationException (this.fromPoint.Name + " is being used by guidance calculation " + this.Name);
        }

        private void OnToItemRemoving(object sender, EventArgs e)
        {
            // Can't remove this route if it's being used by this calculation, user will have to remove the calculation first.
            throw new InvalidOperationException (this.route.Name + " is being used by guidance calculation " + this.Name);
        }

        /// <summary>
        /// The reset runs before the base notification, so any corridor read that follows is
        /// rebuilt rather than served from the old lazy value.
        /// </summary>
        public override void NotifyConfigChanged()
        {
            this.ResetCorridor ();
            base.NotifyConfigChanged ();
        }

        /// <summary>
        /// Resolves sources from the stored element and then clears it, so the element is applied
        /// only once.
        /// </summary>
        public override void Load()
        {
            this.LoadSources (this.element);
            this.element = null;
            base.Load ();
        }

        /// <summary>
        /// Detaches the Updated and Removing handlers from the current point and route after the
        /// base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup ();

            if (this.FromItem != null)
            {
                this.FromItem.Updated -= this.OnFromPointUpdated;
                this.FromItem.Removing -= this.OnFromItemRemoving;
            }
            if (this.ToItem != null)
            {
                this.ToItem.Updated -= this.OnRouteUpdated;
                this.ToItem.Removing -= this.OnToItemRemoving;
            }
        }

        protected override GuidanceCalculationText CreateTextItem()
        {
            return new PointToRouteGuidanceText (this);
        }

        /// <summary>
        /// Runs only when the item really changes. Setting FromItem turns a non-point item into
        /// null. The published name is the item's path, or "None" for null. The old tracking result
        /// is dropped before the update is notified and recalculation triggered.
        /// </summary>
        public void SetTrackFromItem(IGuidanceObject item)
        {
            if (this.FromItem != item)
            {
                this.FromItem = item as IGuidancePoint;
                this.sourceNameDataSource.Publish (new StringObservation (TimeController.SystemNow, item?.Path ?? "None"));
                this.PointToRouteTracking = null;
                this.NotifyUpdated ();
                this.TriggerUpdate ();
            }
        }

        /// <summary>
        /// Mirrors SetTrackFromItem for the route. Assigning the route also rebuilds the tracker
        /// and resets the corridor.
        /// </summary>
        public void SetTrackToItem(IGuidanceObject item)
        {
            if (this.ToItem != item)
            {
                this.ToItem = item as IGuidanceRoute;
                this.destinationNameDataSource.Publish (new StringObservation (TimeController.SystemNow, item?.Path ?? "None"));
                this.PointToRouteTracking = null;
                this.NotifyUpdated ();
                this.TriggerUpdate ();
            }
        }

        /// <summary>
        /// Null until a calculation has completed, and again after the source or destination
        /// changes.
        /// </summary>
        public ISegment GetCurrentTrackedSegment()
        {
            return this.PointToRouteTracking?.Segment;
        }

        /// <summary>
        /// Builds a line from the source point's projected position to the closest point on the
        /// tracked segment. It returns null when there is no tracking result, segment data, source
        /// point or source position.
        /// </summary>
        public ISegment GetReferenceToCPASegment()
        {
            if (this.PointToRouteTracking != null)
            {
                if (this.PointToRouteTracking.SegmentTrackingData != null)
                {
                    if (this.fromPoint != null)
                    {
                        if (this.fromPoint.Geographic2D != null)
                        {
                            return new LineSegment (this.fromPoint.Geographic2D.Projected2D, this.PointToRouteTracking.SegmentTrackingData.ClosestPointOnSegment);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns without calculating while no route tracker exists. If Calculate throws, the
        /// previous tracking result stays. If publishing throws, the new result is kept but some
        /// channels may not have been updated.
        /// </summary>
        protected override void DoCalculation(TimeSpan systemTime)
        {
            try
            {
                if (this.routeTracker == null)
                    return;
                this.PointToRouteTracking = Algorithms.Calculate (systemTime, this.fromPoint, this.routeTracker, this.ForcedTrackedSegment);
                this.PublishObservations (this.PointToRouteTracking);
                this.NotifyUpdated ();
            }
            catch (Exception)
            {
                // This often happens when the source or target are invalid, so just ignore it.
            }
        }

        /// <summary>
        /// Stamps every observation with the tracking result's system time. Nothing is published
        /// when there is no segment tracking data.
        /// </summary>
        public void PublishObservations(PointToRouteTracking ptr)
        {
            var stationData = ptr?.SegmentTrackingData;
            if (stationData == null) return;

            this.stationDataSource.Publish (new DistanceObservation (ptr.SystemTime, stationData.Station));
            this.offlineDataSource.Publish (new DistanceObservation (ptr.SystemTime, stationData.OffSegmentDistance));
            // Published as the Inverse of the off-segment distance, which is the value given to
            // the Offline channel.
            this.distanceToLineDataSource.Publish (new DistanceObservation (ptr.SystemTime, stationData.OffSegmentDistance.Inverse()));
            this.solDataSource.Publish (new DistanceObservation (ptr.SystemTime, stationData.RouteDistanceFromStartOfRoute));
            this.eolDataSource.Publish (new DistanceObservation (ptr.SystemTime, stationData.RouteDistanceToEndOfRoute));
            this.speedAlongLineDataSource.Publish (new SpeedObservation (ptr.SystemTime, ptr.AlongLineVelocity));
            this.speedPerpendicularDataSource.Publish (new SpeedObservation (ptr.SystemTime, ptr.CrossTrackVelocity));
            this.forwardBearingDataSource.Publish (new AngleObservation (ptr.SystemTime, stationData.ForwardBearing));
            // The closest point is published only when it exists and converts to a valid
            // geographic position.
            var cpa = stationData.ClosestPointOnSegment?.ToGeographic2D();
            if (cpa != null && cpa.IsValid)
            {
                this.closestPointDataSource.Publish(new Geographic2DObservation(ptr.SystemTime, cpa));
            }
            var g2d = this.fromPoint?.Geographic2D;
            // The source position is published only when it is valid and already in the CRS the
            // source channel publishes in. No conversion is done.
            if (g2d != null && g2d.Geographic2D != null && g2d.IsValid && g2d.Geographic2D.CrsCode == this.sourceDataSource.PublishGeog2DCrsCode)
            {
                this.sourceDataSource.Publish(new Geographic2DObservation(ptr.SystemTime, this.fromPoint.Geographic2D.Geographic2D));
            }

            var true2D = stationData.TrueTrackingData;
            if (true2D != null)
            {
                this.trueStationDataSource.Publish (new DistanceObservation (ptr.SystemTime, true2D.Station));
                this.trueOfflineDataSource.Publish (new DistanceObservation (ptr.SystemTime, true2D.OffSegmentDistance));
                this.forwardAzimuthDataSource.Publish (new AngleObservation (ptr.SystemTime, true2D.ForwardAzimuth));
                // The next azimuth is published only when valid. The other geodesic values are
                // published unconditionally.
                if (true2D.NextForwardAzimuth.IsValid)
                {
                    this.nextForwardAzimuthDataSource.Publish (new AngleObservation (ptr.SystemTime, true2D.NextForwardAzimuth));
                }
                this.trueSosDistanceDataSource.Publish (new DistanceObservation (ptr.SystemTime, true2D.AlongSegmentDistance));
                this.trueEosDistanceDataSource.Publish (new DistanceObservation (ptr.SystemTime, true2D.DistanceToEndOfSegment));
                this.trueSolDistanceDataSource.Publish (new DistanceObservation (ptr.SystemTime, true2D.RouteDistanceFromStartOfRoute));
                this.trueEolDistanceDataSource.Publish (new DistanceObservation (ptr.SystemTime, true2D.RouteDistanceToEndOfRoute));
            }

            var scaled2D = stationData.ScaledTrackingData;
            if (scaled2D != null)
            {
                // The scaled station is published only when it is valid.
                if (scaled2D.Station.IsValid)
                {
                    this.scaledStationDataSource.Publish (new DistanceObservation (ptr.SystemTime, scaled2D.Station));
                }
             }
        }

        /// <summary>
        /// Yields a single result that shows the configuration dialog for this calculation with OK
        /// and Cancel buttons.
        /// </summary>
        public override IEnumerable<IResult> EditDialog()
        {
            var vm = new ConfigurePointToRouteGuidanceViewModel (this, DialogButtons.OkCancel);
            yield return Show.ScreenDialog (vm);
        }
    }
}
