/*
 * Models one layback connection: it serializes its configuration to XML, exposes guidance objects,
 * and turns each position update into published observations. The constructor builds a touchdown
 * guidance body and several guidance objects, and both route guidances track from that body.
 * LoadDataSource builds three groups of child data sources under DataSource. UpdateData then
 * stores the incoming values, moves the touchdown body and publishes into those children, so the
 * data-source properties are null until LoadDataSource has run. Change events are marshalled onto
 * the WPF application dispatcher, and a static helper builds a closed corridor outline around a
 * route.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.Interfaces;
using ElleVo.Geodetics;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.LaybackConnection.LocalizedResources;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.LaybackConnection.Models
{
    /// <summary>
    /// Subclasses supply the view-model factory, the serialization type name and the network
    /// client, and assign isLocal, which IsLocal exposes read-only.
    /// </summary>
    internal abstract class Layback : IConnection
    {
        private static Color DefaultColor = Colors.OrangeRed;
        /// <summary>
        /// Used as the starting name in the constructor and as the fallback when FromXElement finds
        /// no Name element.
        /// </summary>
        private static string DefaultName = "Layback";

        /// <summary>
        /// Only read through IsLocal here; subclasses set it.
        /// </summary>
        protected bool isLocal;

        // Guidance
        private GuidanceBody touchdownGuidanceBody;

        #region Private Members
        /// <summary>
        /// Stays null until the TextItem getter first runs.
        /// </summary>
        private TextItem textItem;
        private string name;
        #endregion
        #region IConnection Members
        // IConnection.ConnectionViewModelFactory
        public abstract IConnectionViewModelFactory ConnectionViewModelFactory { get; }
        // IConnection (virtual) methods
        internal abstract string GetSerializationTypeName();
        public abstract IDataLink CreateNetworkServiceClient(IWebServiceController networkService);
        #endregion

        /// <summary>
        /// Order matters here: Id is assigned first because every GuidUtility.Create call below
        /// derives a child id from it. The touchdown body is made a child of GuidanceObject and is
        /// the track-from item of both VehicleRouteGuidance and LaybackGuidance, so moving it in
        /// UpdateData feeds both trackings.
        /// </summary>
        protected Layback(Guid id)
        {
            // Must precede the GuidUtility.Create calls, which combine Id with a fixed string.
            Id = id;
            Name = DefaultName;
            // The 2D graphics config is given this connection instance, while the 3D config is
            // created standalone.
            LaybackGraphics = new LaybackGraphicsConfig(this);
            LaybackGraphics3D = new LaybackGraphics3DConfig();
            // Positions start invalid and only change in UpdateData: ReferencePosition on every
            // call, and the other three only when their inputs or trackings are available.
            ReferencePosition = (LazyGeographic2D)Geographic2D.Invalid;
            TouchdownPosition = (LazyGeographic2D)Geographic2D.Invalid;
            ReferenceTargetPosition = (LazyProjected2D)Projected2D.Invalid;
            TouchdownTargetPosition = (LazyProjected2D)Projected2D.Invalid;

            // Root data source for this connection; LoadDataSource adds its children and
            // UnloadDataSources removes and disposes them.
            DataSource = DataSourceFactory.Create(this);

            GuidanceObject = new GuidancePoint(this);

            // Positioned and given velocity by UpdateData whenever a valid touchdown position
            // arrives.
            touchdownGuidanceBody = new GuidanceBody(new UniqueName("TD", GuidUtility.Create(Id, "TD")));
            GuidanceObject.AddChild(touchdownGuidanceBody);

            VehicleRouteGuidance = new PointToRouteGuidance(GuidUtility.Create(Id, "LaybackRouteGuidance"))
            {
                Name = "Layback Route Guidance"
            };
            // This route guidance measures from the touchdown body, and its tracking supplies
            // ReferenceTargetPosition and ForwardBearing in UpdateData.
            this.VehicleRouteGuidance.SetTrackFromItem(touchdownGuidanceBody);
            LaybackGuidance = new PointToRouteGuidance(GuidUtility.Create(Id, "LaybackGuidance"))
            {
                Name = Strings.LaybackGuidance
            };
            // Also measures from the touchdown body, and its tracking supplies touchdown station,
            // offline and TouchdownTargetPosition.
            this.LaybackGuidance.SetTrackFromItem(touchdownGuidanceBody);

            // No from-item is set in this constructor, and UpdateData skips the monitor
            // observations while FromItem is not an IGuidanceBody.
            TouchdownMonitorGuidance = new PointToRouteGuidance(GuidUtility.Create(Id, "TouchdownMonitorGuidance"))
            {
                Name = Strings.TouchdownMonitorGuidance
            };

            this.ReferenceToMonitorGuidance = new PointToPointGuidance(GuidUtility.Create(Id, "ReferenceToMonitorGuidance"))
            {
                Name = Strings.ReferenceToMonitor,
            };
            // The reference-to-monitor line is kept out of the 3D view; only its distance is
            // published.
            this.ReferenceToMonitorGuidance.Graphics3D.IsVisible = false;
        }

        /// <summary>
        /// Network configuration uses the same XML reading as FromXElement, so the same defaults
        /// apply.
        /// </summary>
        public virtual void ApplyNetworkConfiguration(XElement element)
        {
            FromXElement(element);
        }

        /// <summary>
        /// Writes Version, Type and Id as attributes, and writes name, description, three guidance
        /// objects and both graphics configs as child elements. VehicleRouteGuidance is not written
        /// and is rebuilt by the constructor instead. FromXElement reads back the same element
        /// names but not Id, which only the constructor sets.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            XElement element = new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Type", GetSerializationTypeName()),
                new XAttribute("Id", this.Id),
                new XElement("Name", this.Name),
                new XElement("Description", this.Description),
                this.LaybackGuidance.ToXElement("LaybackGuidance"),
                this.TouchdownMonitorGuidance.ToXElement("TouchdownMonitorGuidance"),
                this.ReferenceToMonitorGuidance.ToXElement("ReferenceToMonitorGuidance"),
                LaybackGraphics.ToXElement("LaybackGraphics"),
                LaybackGraphics3D.ToXElement("LaybackGraphics3D"));
            // An empty RowVersion is left out. On reading it comes back as empty, so IsUpdated
            // stays true across a round trip.
            if (!string.IsNullOrEmpty(this.RowVersion))
            {
                element.Add(new XAttribute("RowVersion", this.RowVersion));
            }
            return element;
        }

        /// <summary>
        /// Returns null for every name; no network representation is built here.
        /// </summary>
        public XElement ToNetworkXElement(XName name)
        {
            return null;
        }
        /// <summary>
        /// Missing Name falls back to DefaultName, and missing Description or RowVersion to an
        /// empty string. The child elements are handed to each component's FromXElement as they are
        /// found, possibly null.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            this.Name = element.GetElementValue("Name", DefaultName);
            this.Description = element.GetElementValue("Description", String.Empty);
            // Casting a missing XAttribute to string yields null, which the coalesce turns into an
            // empty string; that in turn makes IsUpdated report true.
            this.RowVersion = (string)element.Attribute("RowVersion") ?? String.Empty;
            LaybackGuidance.FromXElement(element.Element("LaybackGuidance"));
            TouchdownMonitorGuidance.FromXElement(element.Element("TouchdownMonitorGuidance"));
            ReferenceToMonitorGuidance.FromXElement(element.Element("ReferenceToMonitorGuidance"));
            LaybackGraphics.FromXElement(element.Element("LaybackGraphics"));
            LaybackGraphics3D.FromXElement(element.Element("LaybackGraphics3D"));
        }
        /// <summary>
        /// Returns null for every name; no state XML is produced.
        /// </summary>
        public virtual XElement ToStateXElement(XName name)
        {
            return null;
        }
        #region Public Members
        // IUniqueName.Id
        public Guid Id { get; private set; }

        // IConnection.Name
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Description { get; set; }
        public string RowVersion { get; set; }
        /// <summary>
        /// True when RowVersion is null or empty. Any assignment, true or false, clears RowVersion,
        /// so the getter returns true afterward.
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                return string.IsNullOrEmpty(this.RowVersion);
            }
            set
            {
                this.RowVersion = string.Empty;
            }
        }
        public bool IsLocal
        {
            get
            {
                return isLocal;
            }
        }

        public LaybackGraphicsConfig LaybackGraphics { get; set; }
        public LaybackGraphics3DConfig LaybackGraphics3D { get; set; }

        // IConnection.DataSource
        public DataSource DataSource { get; private set; }

        // IConnection.GuidanceObject
        public GuidanceObject GuidanceObject { get; private set; }

        // IConnection.TextItem
        public TextItem TextItem
        {
            // Creates a LaybackText bound to this connection on first read and returns that same
            // instance on later reads.
            get
            {
                // Lazy load
                if (textItem == null)
                {
                    textItem = new LaybackText(this);
                }
                return textItem;
            }
        }
        /// <summary>
        /// These data-source properties are assigned by LoadDataSource and published to by
        /// UpdateData.
        /// </summary>
        public DataSource<Geographic2DObservation> CalculatedTouchDownPositionDataSource { get; private set; }
        public DataSource<Geographic2DObservation> TargetReferencePositionDataSource { get; private set; }
        public DataSource<HeadingObservation> TargetHeadingToSteerDataSource { get; private set; }
        public DataSource<DistanceObservation> CalcTouchDownStationDataSource { get; private set; }
        public DataSource<DistanceObservation> CalcTouchDownOfflineDataSource { get; private set; }
        public DataSource<Geographic2DObservation> MonitorDataSource { get; private set; } // Touchdown Monitor Position
        /// <summary>
        /// Unlike the surrounding sources, these four monitor sources have public setters and can
        /// be replaced from outside.
        /// </summary>
        public DataSource<HeadingObservation> MonitorHeadingDataSource { get; set; }
        public DataSource<PitchRollObservation> MonitorPitchRollDataSource { get; set; }
        public DataSource<ElevationObservation> MonitorElevationDataSource { get; set; }
        public DataSource<VelocityHorizontalObservation> MonitorVelocityDataSource { get; set; }
        public DataSource<VelocityVerticalObservation> MonitorVelocityVerticalDataSource { get; set; }
        public DataSource<DistanceObservation> MonitorStationDataSource { get; private set; }
        public DataSource<DistanceObservation> MonitorOfflineDataSource { get; private set; }
        public DataSource<DistanceObservation> ReferenceToMonitorHorizDistanceDataSource { get; private set; }
        public DataSource<DistanceObservation> DesignLaybackDataSource { get; private set; }

        /// <summary>
        /// Overwritten on every UpdateData call without any validity check.
        /// </summary>
        public Length LaybackValue { get; set; }
        public Angle LaybackHeadingOffset { get; set; }
        public string ReferenceName { get; protected set; }
        public LazyGeographic2D ReferencePosition { get; private set; }
        public Angle ReferenceHeading { get; private set; }
        public LazyGeographic2D TouchdownPosition { get; private set; }
        public LazyProjected2D TouchdownTargetPosition { get; private set; }
        /// <summary>
        /// The perpendicular distance of the reference position from the ray that starts at
        /// ReferenceTargetPosition and points along ForwardBearing.
        /// </summary>
        public Length VesselOfflineDistance { get; private set; }
        public Angle ForwardBearing { get; private set; }

        // TargetPosition
        public LazyProjected2D ReferenceTargetPosition { get; private set; }

        /// <summary>
        /// Each list holds the caller's reference as passed to UpdateLaybackRoute or
        /// UpdateLayCorridor, and is null until the first call.
        /// </summary>
        public IList<PolylineNodeR> LaybackNodes { get; private set; }
        public IList<PolylineNodeR> LayCorridorNodes { get; private set; }

        /// <summary>
        /// Get-only and created in the constructor, unlike the three guidance objects below, whose
        /// public setters allow replacement or null.
        /// </summary>
        public PointToRouteGuidance VehicleRouteGuidance { get; }
        public PointToRouteGuidance LaybackGuidance { get; set; }
        public PointToRouteGuidance TouchdownMonitorGuidance { get; set; }
        public PointToPointGuidance ReferenceToMonitorGuidance { get; set; }
        #endregion

        #region Events
        // IConnection.ConfigChanged
        public event EventHandler<EventArgs> ConfigChanged;
        /// <summary>
        /// The handler is copied to a local so that an unsubscribe between the null check and the
        /// call cannot null it. The call is queued on the application dispatcher without blocking
        /// the caller. If scheduling throws, for example because Application.Current is null, the
        /// exception is discarded and the event is dropped.
        /// </summary>
        public void NotifyConfigChanged()
        {
            var handler = ConfigChanged;
            if (handler != null)
            {
                try
                {
                    Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                    {
                        handler(this, EventArgs.Empty);
                    });
                }
                catch { }
            }
        }

        // IConnection.StateChanged
        public event EventHandler<EventArgs> StateChanged;
        /// <summary>
        /// Same dispatch pattern as ConfigChanged; UpdateData raises it at most once per call.
        /// </summary>
        public void NotifyStateChanged()
        {
            var handler = StateChanged;
            if (handler != null)
            {
                try
                {
                    Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                    {
                        handler(this, EventArgs.Empty);
                    });
                }
                catch { }
            }
        }

        public event EventHandler<EventArgs> LaybackRouteChanged;
        /// <summary>
        /// Same dispatch pattern as ConfigChanged; raised by UpdateLaybackRoute after LaybackNodes
        /// changes.
        /// </summary>
        public void NotifyLaybackRouteChanged()
        {
            var handler = LaybackRouteChanged;
            if (handler != null)
            {
                try
                {
                    Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                    {
                        handler(this, EventArgs.Empty);
                    });
                }
                catch { }
            }
        }

        public event EventHandler<EventArgs> LayCorridorChanged;
        /// <summary>
        /// Same dispatch pattern as ConfigChanged; raised by UpdateLayCorridor after
        /// LayCorridorNodes changes.
        /// </summary>
        public void NotifyLayCorridorChanged()
        {
            var handler = LayCorridorChanged;
            if (handler != null)
            {
                try
                {
                    Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                    {
                        handler(this, EventArgs.Empty);
                    });
                }
                catch { }
            }
        }
        #endregion

        #region ILoadable Members
        // ILoadable.Load
        public virtual void Load()
        {
        }
        // ILoadable.OnLoaded
        public virtual void OnLoaded()
        {
            // Load does nothing at this level; guidance objects are loaded only once loading has
            // completed.
            LaybackGuidance.Load();
            VehicleRouteGuidance.Load();
            TouchdownMonitorGuidance.Load();
            ReferenceToMonitorGuidance.Load();
        }
        // ILoadable.Unload
        public virtual void Unload()
        {
            // Null-conditional calls are used because three of these properties have public
            // setters and may have been set to null.
            LaybackGuidance?.Cleanup();
            VehicleRouteGuidance?.Cleanup();
            TouchdownMonitorGuidance?.Cleanup();
            ReferenceToMonitorGuidance?.Cleanup();
        }
        // ILoadable.OnUnloaded
        public virtual void OnUnloaded()
        {

        }
        #endregion

        #region Misc
        /// <summary>
        /// Stores the list reference without copying it, then notifies listeners, so later changes
        /// to the caller's list show through LaybackNodes.
        /// </summary>
        public void UpdateLaybackRoute(IList<PolylineNodeR> nodes)
        {
            this.LaybackNodes = nodes;
            NotifyLaybackRouteChanged();
        }
        /// <summary>
        /// Stores the list reference as given, typically the result of GetLayCorridorNodes, then
        /// raises LayCorridorChanged.
        /// </summary>
        public void UpdateLayCorridor(IList<PolylineNodeR> nodes)
        {
            this.LayCorridorNodes = nodes;
            NotifyLayCorridorChanged();
        }

        // Create Data Sources

        public void LoadDataSource()
        {
            // Builds three groups, Reference Target, Calculated Touchdown and Touchdown Monitor,
            // each named within this connection's Id so the names are unique per connection. Each
            // Geo2D child is namespaced by its group's id, so the same static name can appear in
            // all three groups. If anything throws, the exception is discarded, and the properties
            // assigned before the failure keep their sources while the rest stay null.
            try
            {
                // Create a Data Source for Reference Ship Position
                DataSource targetDataSource = DataSourceFactory.Create(
                    UniqueName.CreateForNamespace(
                        namespaceId: this.Id, // Limits the name to unique within the namespace
                        staticName: "Reference Target"));

                // Create a Data Source for Geographic Position
                TargetReferencePositionDataSource = Geographic2DDataSource.Create(
                    namespaceId: targetDataSource.Id,
                    staticName: "Geo2D",
                    geographic2DCrsSelector: () => Geodesy.Instance.Working);

                // Geographic2DDataSource.Create only builds the source, so it is attached here,
                // whereas the AddChild<T> calls below create, attach and return in one step. The
                // CRS selector is passed as a function, so the working CRS is read when it is
                // called, not fixed at creation.
                targetDataSource.AddChild(TargetReferencePositionDataSource);

                // Create a Data Source for Reference Ship Heading
                TargetHeadingToSteerDataSource = targetDataSource.AddChild<HeadingObservation>(
                    staticName: "Heading To Steer",
                    displayName: "Heading To Steer"
                );

                // The group is attached to the root only after its children, so the root never
                // holds a partly filled Reference Target group.
                DataSource.AddChild(targetDataSource);
                // End of Reference Ship

                // Create a Data Source for Calculated Touchdown
                DataSource calcTouchdown2DDataSource = DataSourceFactory.Create(
                    UniqueName.CreateForNamespace(
                        namespaceId: this.Id, // Limits the name to unique within the namespace
                        staticName: "Calculated Touchdown"));

                // Create a Data Source for Geographic Position
                CalculatedTouchDownPositionDataSource = Geographic2DDataSource.Create(
                    namespaceId: calcTouchdown2DDataSource.Id,
                    staticName: "Geo2D",
                    geographic2DCrsSelector: () => Geodesy.Instance.Working);
                // Same pattern as the reference group: a Geo2D source built separately and
                // attached, followed by children created through AddChild<T>.
                calcTouchdown2DDataSource.AddChild(CalculatedTouchDownPositionDataSource);


                // Create a Data Source for Touchdown station
                CalcTouchDownStationDataSource = calcTouchdown2DDataSource.AddChild<DistanceObservation>(
                    staticName: "Station",
                    displayName: "Station");

                // Create a Data Source for Touchdown Offline from route
                CalcTouchDownOfflineDataSource = calcTouchdown2DDataSource.AddChild<DistanceObservation>(
                    staticName: "Offline",
                    displayName: "Offline");

                // UpdateData publishes the layback length passed in here on every call.
                DesignLaybackDataSource = calcTouchdown2DDataSource.AddChild<DistanceObservation>(
                    staticName: "Design Layback",
                    displayName: "Design Layback");

                // Attached after all four touchdown children exist.
                DataSource.AddChild(calcTouchdown2DDataSource);


                // The monitor group holds the position, attitude, elevation, velocity and route
                // figures that UpdateData copies from the monitor guidance body.
                DataSource monitor2DDataSource = DataSourceFactory.Create(
                    UniqueName.CreateForNamespace(
                        namespaceId: this.Id, // Limits the name to unique within the namespace
                        staticName: "Touchdown Monitor"));

                // Create a Data Source for Geographic Position
                MonitorDataSource = Geographic2DDataSource.Create(
                    namespaceId: monitor2DDataSource.Id,
                    staticName: "Geo2D",
                    geographic2DCrsSelector: () => Geodesy.Instance.Working);

                // The monitor position source is attached the same way as the other Geo2D sources.
                monitor2DDataSource.AddChild(MonitorDataSource);

                // Create a Data Source for Monitor Heading
                MonitorHeadingDataSource = monitor2DDataSource.AddChild<HeadingObservation>(
                    staticName: "Heading",
                    displayName: "Heading"
                );
                // Create a Data Source for Monitor Pitch and Roll
                MonitorPitchRollDataSource = monitor2DDataSource.AddChild<PitchRollObservation>(
                    staticName: "PitchRoll",
                    displayName: "Pitch Roll"
                );
                // Create a Data Source for Monitor Elevation properties
                MonitorElevationDataSource = monitor2DDataSource.AddChild<ElevationObservation>(
                    staticName: "Elevation",
                    displayName: "Elevation"
                );

                // Create a Data Source for Monitor Velocity properties
                MonitorVelocityDataSource = monitor2DDataSource.AddChild<VelocityHorizontalObservation>(
                    staticName: "Velocity Horizontal",
                    displayName: "Velocity Horizontal"
                );

                // Create a Data Source for Monitor Vertical Velocity properties
                MonitorVelocityVerticalDataSource = monitor2DDataSource.AddChild<VelocityVerticalObservation>(
                    staticName: "VelocityVertical",
                    displayName: "Velocity Vertical"
                );

                // Create a Data Source for Monitor Station
                MonitorStationDataSource = monitor2DDataSource.AddChild<DistanceObservation>(
                    staticName: "Station",
                    displayName: "Station");

                // Create a Data Source for Monitor Offline
                MonitorOfflineDataSource = monitor2DDataSource.AddChild<DistanceObservation>(
                    staticName: "Offline",
                    displayName: "Offline");

                // Filled from the reference-to-monitor point-to-point tracking, as a horizontal
                // distance.
                ReferenceToMonitorHorizDistanceDataSource = monitor2DDataSource.AddChild<DistanceObservation>(
                    staticName: "Reference To Monitor",
                    displayName: "Reference To Monitor");

                // Attached last, after all nine monitor children.
                DataSource.AddChild(monitor2DDataSource);

                // End of Touchdown Monitor
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Children is copied to a list first, so removing entries does not change the collection
        /// being enumerated. Each child is detached before it is disposed. An exception stops the
        /// loop and is discarded, leaving the remaining children attached. The typed properties
        /// still refer to the removed sources until LoadDataSource runs again.
        /// </summary>
        public void UnloadDataSources()
        {
            try
            {
                var children = DataSource.Children.ToList();
                foreach (var child in children)
                {
                    DataSource.RemoveChild(child);
                    child.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion        

        public void UpdateData(Length layback, Angle laybackHeadingOffset, LazyGeographic2D touchdownPosition, LazyGeographic2D referencePosition, Angle referenceHeading, Speed referenceVelocityEast, Speed referenceVelocityNorth, LazyProjected2D targetPosition, Angle targetHeading)
        {
            // Set by any branch that changes state, so StateChanged is raised once at the end
            // instead of once per branch.
            bool needToNotifyState = false;
            // One timestamp is shared by every observation from this call, so they line up as a
            // single epoch.
            var now = TimeController.SystemNow;

            // These four values and the design layback observation are applied on every call
            // whether or not they are valid. referencePosition is also dereferenced below when
            // vehicle route tracking exists.
            LaybackValue = layback;
            this.DesignLaybackDataSource.Publish(new DistanceObservation(now, layback));
            this.ReferencePosition = referencePosition;
            this.ReferenceHeading = referenceHeading;
            this.LaybackHeadingOffset = laybackHeadingOffset;
            // Update Reference Target Position
            if (targetPosition?.Geographic2D?.IsValid == true)
            {
                this.TargetReferencePositionDataSource.Publish(new Geographic2DObservation(now, targetPosition.Geographic2D));
            }

            // An invalid heading is skipped, so the last published heading to steer stays current.
            if (targetHeading.IsValid)
            {
                this.TargetHeadingToSteerDataSource.Publish(new HeadingObservation(now, targetHeading));
            }

            // Update Touchdown Position
            if (touchdownPosition != null)
            {
                // An invalid touchdown position leaves the previous TouchdownPosition, the body
                // and the published touchdown position untouched.
                if (touchdownPosition.Geographic2D.IsValid)
                {
                    needToNotifyState = true;
                    this.CalculatedTouchDownPositionDataSource.Publish(new Geographic2DObservation(now, touchdownPosition.Geographic2D));

                    // The body takes the touchdown position but the reference vessel's velocity.
                    // NotifyUpdated comes after all three assignments so the update is signalled
                    // once, with consistent values.
                    touchdownGuidanceBody.Geographic2D = (LazyGeographic2D)touchdownPosition.Geographic2D;
                    touchdownGuidanceBody.VelocityEast = referenceVelocityEast;
                    touchdownGuidanceBody.VelocityNorth = referenceVelocityNorth;
                    touchdownGuidanceBody.NotifyUpdated();

                    this.TouchdownPosition = touchdownPosition;
                }
            }

            // The target point lies a layback length along the vehicle route tracking's segment. A
            // ray from that point along the forward bearing is built, and the reference position
            // is projected onto it; its off-segment distance becomes VesselOfflineDistance. For
            // example, a vessel 12 m to the side of that ray gives a 12 m offline distance.
            var vehicleRouteTracking = VehicleRouteGuidance?.PointToRouteTracking;
            if (vehicleRouteTracking != null)
            {
                ReferenceTargetPosition = (LazyProjected2D)vehicleRouteTracking.SegmentTrackingData.GetVesselTargetPosition(layback);

                ForwardBearing = vehicleRouteTracking.SegmentTrackingData.ForwardBearing;

                // BearingToVector turns the bearing in decimal degrees into a direction for the
                // ray.
                var laybackSegmentTracking = new RaySegment(ReferenceTargetPosition.Projected2D, ForwardBearing.DecimalDegrees.BearingToVector(), true).ProjectToSegment(referencePosition.Projected2D);

                VesselOfflineDistance = laybackSegmentTracking.OffSegmentDistance;
                needToNotifyState = true;
            }

            // Touchdown station and offline are the layback tracking's station and off-segment
            // distance, and its closest point on the segment becomes TouchdownTargetPosition.
            var laybackTracking = LaybackGuidance?.PointToRouteTracking;
            if (laybackTracking != null)
            {
                CalcTouchDownStationDataSource.Publish(new DistanceObservation(now, laybackTracking.SegmentTrackingData.Station));
                CalcTouchDownOfflineDataSource.Publish(new DistanceObservation(now, laybackTracking.SegmentTrackingData.OffSegmentDistance));
                TouchdownTargetPosition = (LazyProjected2D)laybackTracking.SegmentTrackingData.ClosestPointOnSegment;

                needToNotifyState = true;
            }

            // The state flag is set as soon as the monitor guidance exists, even without a body.
            // Because the constructor creates it, every call ends with StateChanged unless the
            // property has been set to null.
            if (TouchdownMonitorGuidance != null)
            {
                needToNotifyState = true;

                var body = TouchdownMonitorGuidance.FromItem as IGuidanceBody;
                if (body != null)
                {
                    // The CRS code is written into the body's own position object before it is
                    // published, so the monitor position is tagged with the current working
                    // geographic CRS.
                    body.Geographic2D.Geographic2D.CrsCode = Geodesy.Instance.Working.Geog2DCrsCode;

                    // Publish Data Sources
                    MonitorDataSource.Publish(new Geographic2DObservation(now, body.Geographic2D));
                    MonitorHeadingDataSource.Publish(new HeadingObservation(now, body.Heading));
                    MonitorPitchRollDataSource.Publish(new PitchRollObservation(now, body.Pitch, body.Roll));
                    MonitorElevationDataSource.Publish(new ElevationObservation(now, body.Elevation, body.Elevation));
                    // Horizontal velocity is tagged with the vehicle reference frame.
                    MonitorVelocityDataSource.Publish(new VelocityHorizontalObservation(now, NavViewCore.Observations.ReferenceFrame.Vehicle, body.VelocityEast, body.VelocityNorth));
                    MonitorVelocityVerticalDataSource.Publish(new VelocityVerticalObservation(now, body.VelocityUp));

                    var touchdownMonitorTracking = TouchdownMonitorGuidance.PointToRouteTracking;
                    if (touchdownMonitorTracking != null)
                    {
                        // Station and offline are published only when both the tracking and its
                        // segment data exist; otherwise the last values stay.
                        var calculations = touchdownMonitorTracking.SegmentTrackingData;
                        if (calculations != null)
                        {
                            MonitorStationDataSource.Publish(new DistanceObservation(now, calculations.Station));
                            MonitorOfflineDataSource.Publish(new DistanceObservation(now, calculations.OffSegmentDistance));
                        }
                    }

                }
            }

            if(ReferenceToMonitorGuidance != null)
            {
                var referenceToMonitorTracking = ReferenceToMonitorGuidance.PointToPointTracking;
                if(referenceToMonitorTracking != null)
                {
                    // Uses the tracking line's true horizontal distance, and publishes only when
                    // the point-to-point tracking exists.
                    ReferenceToMonitorHorizDistanceDataSource.Publish(new DistanceObservation(now, referenceToMonitorTracking.LineData.HorizDistanceTrue));
                }
            }

            if (needToNotifyState)
            {
                // Raised once, and only if at least one branch above set the flag.
                NotifyStateChanged();
            }
        } // End of UpdateData

        // Public Static methods
        public static IList<PolylineNodeR> GetLayCorridorNodes(IList<ISegment> segments, Length corridorWidth)
        {
            // Returns an empty list when segments is null or the width is invalid or empty.
            // Otherwise both sides of the route are offset by the width and its inverse, turned
            // into polylines in projected units, and joined into one closed outline. For a single
            // segment A to B, the result is A+w, B+w, B−w, A−w and then A+w again, which is five
            // nodes.
            if (segments != null && corridorWidth.IsValid && corridorWidth != Length.Empty)
            {
                var segmentsOnToCorridor = segments.CreateOffsetSegments(corridorWidth, false);
                var segmentsOnFromCorridor = segments.CreateOffsetSegments(corridorWidth.Inverse(), false);

                // Both sides use the projected length unit, so the nodes share one coordinate unit
                // with the projected positions.
                var ToPolyOnSegments = segmentsOnToCorridor.ToPolyline(Length.Projected2DUnitOfMeasureCode);
                var ToPolyOffSegments = segmentsOnFromCorridor.ToPolyline(Length.Projected2DUnitOfMeasureCode);

                var polyline = new List<PolylineNodeR>(ToPolyOnSegments);
                // Reversing the second side makes the outline run out along one side and back
                // along the other; joined in their original order, the two sides would cross.
                polyline.AddRange(PolylineNodeR.ReverseDirection(ToPolyOffSegments)); // OffSegments must be reversed in direction
                // Repeating the first node closes the outline, so the node count is the two sides'
                // totals plus one.
                polyline.Add(ToPolyOnSegments.First()); // Add first PolylineNodeR to make the polyline closed

                return polyline;
            }
            return new List<PolylineNodeR>();
        }
    }
}
