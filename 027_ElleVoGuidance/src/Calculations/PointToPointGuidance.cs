/*
 * Computes live guidance between two guidance points and publishes the results as observation data
 * sources, a 3D line and formatted labels. The endpoints are set through
 * SetTrackFromItem/SetTrackToItem, or restored by id from XML in LoadSources. Each endpoint
 * assignment swaps event subscriptions on the points, so their updates trigger a new calculation
 * and their removal is blocked. DoCalculation runs the shared algorithm and fans the resulting
 * line data out to the child data sources. PointToPointTracking holds the last result, is cleared
 * whenever an endpoint changes, and feeds both the published values and the label template.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework.Results;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.ViewModels;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.Guidance.Calculations
{
    public class PointToPointGuidance : GuidanceCalculation
    {
        /// <summary>
        /// Backing fields for FromItem and ToItem. They are only assigned through those setters,
        /// which keep the event subscriptions in step with the stored point.
        /// </summary>
        IGuidancePoint fromPoint;
        IGuidancePoint toPoint;

        readonly CachedDataSource<StringObservation> destinationNameDataSource;
        readonly CachedDataSource<StringObservation> sourceNameDataSource;
        readonly DataSource<DistanceObservation> rangeDataSource;
        readonly DataSource<AngleObservation> azimuthDataSource;
        readonly DataSource<AngleObservation> bearingDataSource;
        readonly DataSource<AngleObservation> declinationDataSource;
        readonly DataSource<DistanceObservation> verticalDistanceDataSource;
        readonly DataSource<DistanceObservation> slopeDistanceDataSource;
        readonly Geographic2DDataSource destinationDataSource;
        readonly DataSource<DistanceObservation> deltaNorthDistanceDataSource;
        readonly DataSource<DistanceObservation> deltaEastDistanceDataSource;
        readonly DataSource<DistanceObservation> deltaElevationDistanceDataSource;
        readonly Geographic2DDataSource sourceDataSource;

        /// <summary>
        /// Both endpoints are set before the default name is computed, so GetDefaultName runs with
        /// both points assigned. Each setter also publishes the endpoint's path and triggers an
        /// update.
        /// </summary>
        public static PointToPointGuidance Create(Guid id, IGuidancePoint fromPoint, IGuidancePoint toPoint)
        {
            var result = new PointToPointGuidance(id);

            result.SetTrackFromItem(fromPoint);
            result.SetTrackToItem(toPoint);
            result.Name = result.GetDefaultName();

            return result;
        }

        public PointToPointGuidance(Guid id)
          : base(id)
        {
            // Both flags start true, so any Updated event from either point starts a recalculation
            // until a caller turns the flag off.
            UpdateWhenFromItemChanges = true;
            UpdateWhenToItemChanges = true;

            // Each child is registered with an identifier and a display label. The two name
            // sources are cacheable children, unlike the numeric results.
            rangeDataSource = DataSource.AddChild<DistanceObservation>("Range", "Range");
            azimuthDataSource = DataSource.AddChild<AngleObservation>("Azimuth", "Azimuth");
            bearingDataSource = DataSource.AddChild<AngleObservation>("Bearing", "Bearing");
            declinationDataSource = DataSource.AddChild<AngleObservation>("Declination", "Declination");
            verticalDistanceDataSource = DataSource.AddChild<DistanceObservation>("VerticalDistance", "Vertical distance");
            slopeDistanceDataSource = DataSource.AddChild<DistanceObservation>("SlopeDistance", "Slope distance (G)");
            deltaNorthDistanceDataSource = DataSource.AddChild<DistanceObservation>("DeltaNorth", "Delta North (G)");
            deltaEastDistanceDataSource = DataSource.AddChild<DistanceObservation>("DeltaEast", "Delta East (G)");
            deltaElevationDistanceDataSource = DataSource.AddChild<DistanceObservation>("DeltaElevation", "Delta Elevation");
            sourceNameDataSource = DataSource.AddCacheableChild<StringObservation>("SourceName", "Source Name");
            destinationNameDataSource = DataSource.AddCacheableChild<StringObservation>("DestinationName", "Destination Name");
            // The working geodesy is passed as a delegate, so its value is read when the source
            // calls it rather than captured here.
            destinationDataSource = Geographic2DDataSource.Create(id, "Destination",
               () => { return Geodesy.Instance.Working; },
               "(Destination)");
            sourceDataSource = Geographic2DDataSource.Create(id, "Source",
               () => Geodesy.Instance.Working,
               "(Source)");

            DataSource.AddChild(destinationDataSource);
            DataSource.AddChild(sourceDataSource);

            Graphics = new Graphics();
            Graphics3D = new Graphics3D();

            // The 3D line is named within this calculation's id namespace and added under
            // GuidanceObject. DoCalculation replaces its nodes.
            GuidanceResult3DLine = new Guidance3DLine(UniqueName.CreateForNamespace(id, "Line3D"));
            GuidanceObject.AddChild(GuidanceResult3DLine);
        }

        /// <summary>
        /// The copy shares the same endpoint objects and subscribes its own handlers to them. The
        /// default name that Create computes is then overwritten with this calculation's name, and
        /// the graphics settings are copied through their copy constructors.
        /// </summary>
        public override GuidanceCalculation CreateDuplicate(Guid id)
        {
            var result = Create(id, fromPoint, toPoint);

            result.Name = Name;
            result.Graphics = new Graphics(Graphics);
            result.Graphics3D = new Graphics3D(Graphics3D);

            return result;
        }

        /// <summary>
        /// From and To store both Id and Name, but LoadSources reads back only the Id. An endpoint
        /// that is null is simply left out of the element.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            element.Add(Graphics.ToXElement("Graphics"));
            element.Add(Graphics3D.ToXElement("Graphics3D"));

            if (FromItem != null)
            {
                element.Add(new XElement("From",
                   new XAttribute("Id", FromItem.Id),
                   new XAttribute("Name", FromItem.Name)));
            }

            if (ToItem != null)
            {
                element.Add(new XElement("To",
                   new XAttribute("Id", ToItem.Id),
                   new XAttribute("Name", ToItem.Name)));
            }

            return element;
        }

        /// <summary>
        /// Restores the graphics settings before the base state. Endpoints are not resolved here;
        /// ApplyConfiguration and Load do that through LoadSources.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Graphics.FromXElement(element.Element("Graphics"));
            Graphics3D.FromXElement(element.Element("Graphics3D"));

            base.FromXElement(element);
        }

        /// <summary>
        /// The order matters: the graphics and base state are restored first, and then the
        /// endpoints are resolved against the objects that currently exist.
        /// </summary>
        public override void ApplyConfiguration(XElement element)
        {
            FromXElement(element);
            LoadSources(element);
        }

        /// <summary>
        /// The endpoints are assigned directly rather than through SetTrackFromItem/SetTrackToItem,
        /// so PointToPointTracking is not cleared and no update is triggered here. The Guid
        /// conversion throws if the Id attribute is missing or malformed. An id that matches no
        /// IGuidancePoint sets the endpoint to null, which also unsubscribes the previous point.
        /// </summary>
        void LoadSources(XElement element)
        {
            if (element == null)
                return;

            var fromElement = element.Element("From");
            if (fromElement != null)
            {
                var fromId = (Guid)fromElement.Attribute("Id");
                FromItem = IoC.Get<IGuidanceObjectService>().AllItems.OfType<IGuidancePoint>().
                   FirstOrDefault(i => i.Id == fromId);

                // The name source is only published when the lookup succeeds, so an unresolved id
                // leaves the previously published path in place.
                if (FromItem != null)
                    sourceNameDataSource.Publish(new StringObservation(TimeController.SystemNow, FromItem.Path));
            }

            var toElement = element.Element("To");
            if (toElement != null)
            {
                var toId = (Guid)toElement.Attribute("Id");
                ToItem = IoC.Get<IGuidanceObjectService>().AllItems.OfType<IGuidancePoint>().
                   FirstOrDefault(i => i.Id == toId);

                if (ToItem != null)
                    destinationNameDataSource.Publish(new StringObservation(TimeController.SystemNow, ToItem.Path));
            }
        }

        /// <summary>
        /// The old point's handlers are removed before the new one's are added. A value that is not
        /// an IGuidancePoint is stored as null. Nothing changes and nothing is raised when the same
        /// reference is assigned again.
        /// </summary>
        public override IGuidanceObject FromItem
        {
            get { return fromPoint; }
            protected set
            {
                if (fromPoint != value)
                {
                    if (fromPoint != null)
                    {
                        fromPoint.Updated -= OnFromPointUpdated;
                        fromPoint.ConfigChanged -= OnPointConfigChanged;
                        fromPoint.Removing -= OnRemovingFrom;
                    }

                    fromPoint = value as IGuidancePoint;

                    if (fromPoint != null)
                    {
                        fromPoint.Updated += OnFromPointUpdated;
                        fromPoint.ConfigChanged += OnPointConfigChanged;
                        fromPoint.Removing += OnRemovingFrom;
                    }

                    NotifyOfPropertyChange(() => FromItem);
                    NotifyOfPropertyChange(() => FromPath);
                }
            }
        }

        /// <summary>
        /// Mirrors FromItem for the destination point. The ConfigChanged handler is shared between
        /// both endpoints.
        /// </summary>
        public override IGuidanceObject ToItem
        {
            get { return toPoint; }
            protected set
            {
                if (toPoint != value)
                {
                    if (toPoint != null)
                    {
                        toPoint.Updated -= OnToPointUpdated;
                        toPoint.ConfigChanged -= OnPointConfigChanged;
                        toPoint.Removing -= OnRemovingTo;
                    }

                    toPoint = value as IGuidancePoint;

                    if (toPoint != null)
                    {
                        toPoint.Updated += OnToPointUpdated;
                        toPoint.ConfigChanged += OnPointConfigChanged;
                        toPoint.Removing += OnRemovingTo;
                    }

                    NotifyOfPropertyChange(() => ToItem);
                    NotifyOfPropertyChange(() => ToPath);
                }
            }
        }

        private void OnPointConfigChanged(object sender, EventArgs e)
        {
            NotifyConfigChanged();
        }

        public Graphics Graphics
        {
            get;
            private set;
        }

        public Graphics3D Graphics3D
        {
            get;
            private set;
        }

        public bool UpdateWhenFromItemChanges
        {
            get;
            set;
        }

        public bool UpdateWhenToItemChanges
        {
            get;
            set;
        }

        public PointToPointTracking PointToPointTracking
        {
            get;
            private set;
        }

        /// <summary>
        /// Recalculates only while the flag is set. Clearing UpdateWhenFromItemChanges keeps the
        /// last result even as the source point moves.
        /// </summary>
        void OnFromPointUpdated(object sender, EventArgs e)
        {
            if (UpdateWhenFromItemChanges)
                TriggerUpdate();
        }

        void OnToPointUpdated(object sender, EventArgs e)
        {
            if (UpdateWhenToItemChanges)
                TriggerUpdate();
        }

        /// <summary>
        /// Throwing from the Removing handler passes the exception to whoever raised Removing. A
        /// point referenced by this calculation therefore cannot be removed quietly.
        /// </summary>
        private void OnRemovingFrom(object sender, EventArgs e)
        {
            throw new InvalidOperationException($"{FromItem.Name} is being used by guidance calculation {Name}");
        }

        private void OnRemovingTo(object sender, EventArgs e)
        {
            throw new InvalidOperationException($"{ToItem.Name} is being used by guidance calculation {Name}");
        }

        /// <summary>
        /// The stored configuration element is consumed once, then cleared so a later Load does not
        /// resolve the endpoints again.
        /// </summary>
        public override void Load()
        {
            LoadSources(element);
            element = null;
            base.Load();
        }

        /// <summary>
        /// Detaches the Updated and Removing handlers from both endpoints, so the points stop
        /// recalculating this calculation and no longer block its removal.
        /// </summary>
        public override void Cleanup()
        {
            if (FromItem != null)
            {
                FromItem.Updated -= OnFromPointUpdated;
                FromItem.Removing -= OnRemovingFrom;
            }

            if (ToItem != null)
            {
                ToItem.Updated -= OnToPointUpdated;
                ToItem.Removing -= OnRemovingTo;
            }

            base.Cleanup();
        }

        protected override GuidanceCalculationText CreateTextItem()
        {
            return new PointToPointGuidanceText(this);
        }

        /// <summary>
        /// Assigning the current item again does nothing. A new item clears the old tracking
        /// result, so labels and consumers don't show values for the previous pair before the
        /// triggered calculation finishes. When the item is null the source name is not
        /// republished.
        /// </summary>
        public void SetTrackFromItem(IGuidancePoint item)
        {
            if (item != FromItem)
            {
                FromItem = item;

                if (FromItem != null)
                    sourceNameDataSource.Publish(new StringObservation(TimeController.SystemNow, FromItem.Path));

                PointToPointTracking = null;

                NotifyUpdated();
                TriggerUpdate();
            }
        }

        /// <summary>
        /// Same sequence as SetTrackFromItem for the destination: publish the path, clear the
        /// tracking result, notify, then recalculate.
        /// </summary>
        public void SetTrackToItem(IGuidancePoint item)
        {
            if (item != ToItem)
            {
                ToItem = item;

                if (ToItem != null)
                    destinationNameDataSource.Publish(new StringObservation(TimeController.SystemNow, ToItem.Path));

                PointToPointTracking = null;

                NotifyUpdated();
                TriggerUpdate();
            }
        }

        /// <summary>
        /// A missing endpoint becomes Projected2D.Invalid, so a single IsValid check covers both a
        /// null point and a point whose projection is invalid. In either case the result is null
        /// rather than a segment.
        /// </summary>
        public ISegment GetGuidanceSegment()
        {
            var v1 = fromPoint != null ? fromPoint.Geographic2D.Projected2D : Projected2D.Invalid;
            var v2 = toPoint != null ? toPoint.Geographic2D.Projected2D : Projected2D.Invalid;

            if ((v1.IsValid) && (v2.IsValid))
                return new NavViewCore.Routes.LineSegment(v1, v2);

            return null;
        }

        /// <summary>
        /// Does nothing until both endpoints exist. NotifyUpdated is raised after a successful run
        /// even when the algorithm returns null, and then no values are published.
        /// </summary>
        protected override void DoCalculation(TimeSpan systemTime)
        {
            if (FromItem == null || ToItem == null)
                return;

            try
            {
                PointToPointTracking = Algorithms.Calculate(systemTime, fromPoint, toPoint);

                if (PointToPointTracking != null)
                {
                    azimuthDataSource.Publish(new AngleObservation(systemTime, PointToPointTracking.LineData.Azimuth));
                    rangeDataSource.Publish(new DistanceObservation(systemTime, PointToPointTracking.LineData.HorizDistanceTrue));
                    verticalDistanceDataSource.Publish(new DistanceObservation(systemTime, PointToPointTracking.LineData.VertDistance));
                    slopeDistanceDataSource.Publish(new DistanceObservation(systemTime, PointToPointTracking.LineData.SlopeDistanceGrid));
                    bearingDataSource.Publish(new AngleObservation(systemTime, PointToPointTracking.LineData.Bearing));
                    declinationDataSource.Publish(new AngleObservation(systemTime, PointToPointTracking.LineData.Declination));
                    // Grid deltas are mapped by axis: Y is published as north, X as east and Z as
                    // elevation.
                    deltaNorthDistanceDataSource.Publish(new DistanceObservation(systemTime, PointToPointTracking.LineData.DeltaGrid.Y));
                    deltaEastDistanceDataSource.Publish(new DistanceObservation(systemTime, PointToPointTracking.LineData.DeltaGrid.X));
                    deltaElevationDistanceDataSource.Publish(new DistanceObservation(systemTime, PointToPointTracking.LineData.DeltaGrid.Z));

                    // A position is published only when its CRS code equals the one the data
                    // source publishes in. Otherwise the previous position stays in place instead
                    // of a value in a different CRS being published.
                    var geog = fromPoint?.Geographic2D;
                    if (geog != null && geog.Geographic2D != null && geog.IsValid && geog.Geographic2D.CrsCode == sourceDataSource.PublishGeog2DCrsCode)
                        sourceDataSource.Publish(new Geographic2DObservation(systemTime, fromPoint.Geographic2D.Geographic2D));

                    geog = toPoint?.Geographic2D;
                    if (geog != null && geog.Geographic2D != null && geog.IsValid && geog.Geographic2D.CrsCode == destinationDataSource.PublishGeog2DCrsCode)
                        destinationDataSource.Publish(new Geographic2DObservation(systemTime, toPoint.Geographic2D.Geographic2D));

                    // Create the 3D line results
                    var nodes = PointToPointTracking.Get3DLineNodes();

                    // Nodes are replaced only when they differ, compared using a one-metre length.
                    // Listeners to the line are notified only when it actually changed.
                    if (GuidanceResult3DLine.Line.ReplaceNodesIfDifferent(nodes.ToList(), Length.FromMetres(1)))
                        GuidanceResult3DLine.NotifyUpdated();
                }

                NotifyUpdated();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Placeholder tokens that Format substitutes into the 3D label template.
        /// </summary>
        public static string SlantRangeAttribute { get { return "@SlantRange"; } }
        public static string GridRangeAttribute { get { return "@GridRange"; } }
        public static string TrueRangeAttribute { get { return "@TrueRange"; } }
        public static string BearingAttribute { get { return "@Bearing"; } }
        public static string AzimtuthAttribute { get { return "@Azimuth"; } }
        public static string DeltaZAttribute { get { return "@DeltaZ"; } }

        /// <summary>
        /// Yields the six tokens in a fixed order each time it is enumerated.
        /// </summary>
        public static IEnumerable<string> AvailableAttributes
        {
            get
            {
                yield return SlantRangeAttribute;
                yield return GridRangeAttribute;
                yield return TrueRangeAttribute;
                yield return BearingAttribute;
                yield return AzimtuthAttribute;
                yield return DeltaZAttribute;
            }
        }

        public override string FormatLabel3D()
        {
            return Format(Graphics3D.LabelTemplate);
        }

        string Format(string labelTemplate)
        {
            return labelTemplate
               .Replace(NameAttribute, Name)
               .Replace(DescriptionAttribute, Description)
               .Replace(SlantRangeAttribute, PointToPointTracking?.LineData.SlopeDistanceGrid.ToDistanceString())
               .Replace(GridRangeAttribute, PointToPointTracking?.LineData.HorizDistanceGrid.ToDistanceString())
               .Replace(TrueRangeAttribute, PointToPointTracking?.LineData.HorizDistanceTrue.ToDistanceString())
               .Replace(BearingAttribute, PointToPointTracking?.LineData.Bearing.ToDisplayAngleString())
               .Replace(AzimtuthAttribute, PointToPointTracking?.LineData.Azimuth.ToDisplayAngleString())
               .Replace(DeltaZAttribute, PointToPointTracking?.LineData.VertDistance.ToDistanceString());
        }

        /// <summary>
        /// Yields a single result that shows the configuration dialog bound to this calculation.
        /// </summary>
        public override IEnumerable<IResult> EditDialog()
        {
            var viewModel = new ConfigurePointToPointGuidanceViewModel(this);
            yield return Show.ScreenDialog(viewModel);
        }
    }
}
