/*
 * Computes clearance between a tracked guidance point and the terrain model, either straight down
 * beneath the point or horizontally along the point's heading plus an offset. Point updates and
 * DTM additions or removals call TriggerUpdate. DoCalculation then runs the vertical or horizontal
 * query, stores the result in CalculationState and, when the result flags allow, publishes the
 * terrain elevation, clearance and terrain position to child data sources. The tracked point is
 * attached through FromItem, which keeps its event subscriptions in step, while the DTM target is
 * fixed. Settings and the tracked point's Id round-trip through XML, and the point is found again
 * by Id on load.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Geodetics;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.ViewModels;
using ElleVo.Guidance.Views;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Routes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace ElleVo.Guidance.Calculations
{
    /// <summary>
    /// Clearance Guidance vertically / horizontally
    /// </summary>
    internal class DtmClearanceGuidance : GuidanceCalculation
    {
        /// <summary>
        /// Set only through FromItem, which also keeps its event subscriptions current.
        /// </summary>
        private IGuidancePoint fromPoint;
        private IGuidanceDtm toDtm;
        /// <summary>
        /// The same object as fromPoint when it also implements IGuidanceBody, otherwise null; it
        /// supplies the heading for horizontal searches.
        /// </summary>
        private IGuidanceBody fromBody;
        private readonly CachedDataSource<StringObservation> sourceNameDataSource;
        private readonly DataSource<DistanceObservation> clearanceDataSource;
        private readonly DataSource<ElevationObservation> dtmElevationDataSource;
        private readonly WorkingGeographic2DDataSource geographic2DDataSource;
        /// <summary>
        /// Cleared to 0 with Interlocked.Exchange at the end of every DoCalculation pass, including
        /// passes that throw.
        /// </summary>
        private int calculationInProgress;

        /// <summary>
        /// Used both for new calculations and by CreateDuplicate; the name comes from
        /// GetDefaultName only after the point has been attached.
        /// </summary>
        public static DtmClearanceGuidance Create(Guid id, IGuidancePoint fromPoint)
        {
            var guidance = new DtmClearanceGuidance(id, IoC.Get<IDtmService>());
            guidance.SetTrackFromItem(fromPoint);
            guidance.Name = guidance.GetDefaultName();
            return guidance;
        }

        /// <summary>
        /// Starts as Invalid and is replaced only when a DoCalculation pass completes without
        /// throwing, so a failed pass leaves the previous result in place.
        /// </summary>
        public DtmClearanceCalculationState CalculationState { get; private set; } = DtmClearanceCalculationState.Invalid;

        /// <summary>
        /// Registers four child data sources on the base DataSource: a cacheable source name, plain
        /// clearance and DTM elevation sources, and a working geographic source labelled with the
        /// current working CRS name and code. It then sets vertical mode with an empty heading
        /// offset and subscribes to DTM service changes.
        /// </summary>
        public DtmClearanceGuidance(Guid id, IDtmService dtmService) : base(id)
        {
            DtmService = dtmService;
            sourceNameDataSource = DataSource.AddCacheableChild<StringObservation>("SourceName", "Source Name");
            clearanceDataSource = DataSource.AddChild<DistanceObservation>("Clearance", "Clearance");
            dtmElevationDataSource = DataSource.AddChild<ElevationObservation>("DtmElevation", "Dtm Elevation");
            geographic2DDataSource = new WorkingGeographic2DDataSource(Id, "DtmWorkingGeographic2D",
                () => $"DTM Geo2D ({Geodesy.Instance.Working.Geog2DCrsName}-{Geodesy.Instance.Working.Geog2DCrsCode}) (Working)", null, 5);
            DataSource.AddChild(geographic2DDataSource);

            toDtm = GuidanceDtm.Instance; // use instance, so others can point to it
            DtmClearanceDirection = DtmClearanceDirection.Vertical;
            HeadingOffset = Angle.Empty;
            Graphics = new Graphics();
            Graphics3D = new Graphics3D();

            // Adding or removing any DTM can change terrain heights, so both events force a
            // recalculation.
            DtmService.DtmAdded += OnDtmServiceChanged;
            DtmService.DtmRemoved += OnDtmServiceChanged;
        }

        private void OnDtmServiceChanged(object sender, IQueryableDtm e)
        {
            // just recalc
            TriggerUpdate();
        }

        /// <summary>
        /// Copies settings onto a new calculation that tracks the same point. Graphics and
        /// Graphics3D are built with their copy constructors into new objects, and range and
        /// interval pass through their clamping setters again.
        /// </summary>
        public override GuidanceCalculation CreateDuplicate(Guid id)
        {
            var dupe = Create(id, fromPoint);

            dupe.Name = Name;
            dupe.Graphics = new Graphics(Graphics);
            dupe.Graphics3D = new Graphics3D(Graphics3D);
            dupe.DtmClearanceDirection = DtmClearanceDirection;
            dupe.HeadingOffset = HeadingOffset;
            dupe.HorizontalSearchRange = HorizontalSearchRange;
            dupe.HorizontalSearchInterval = HorizontalSearchInterval;

            return dupe;
        }

        /// <summary>
        /// The tracked point is written as both Id and Name, but LoadSources reads only the Id
        /// back; no From element is written when no point is attached.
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

            element.Add(new XElement("DtmClearanceDirection", DtmClearanceDirection));
            element.Add(HeadingOffset.ToXElement("HeadingOffset"));
            element.Add(HorizontalSearchRange.ToXElement("HorizontalSearchRange"));
            element.Add(HorizontalSearchInterval.ToXElement("HorizontalSearchInterval"));

            return element;
        }

        /// <summary>
        /// Each setting keeps its current value when its element is missing, so partial XML
        /// overrides only what it contains; base fields are read last.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Graphics.FromXElement(element.Element("Graphics"));
            Graphics3D.FromXElement(element.Element("Graphics3D"));

            DtmClearanceDirection = element.GetElementValue("DtmClearanceDirection", DtmClearanceDirection);

            HeadingOffset = (Angle?)element.Element("HeadingOffset") ?? HeadingOffset;
            HorizontalSearchRange = (Length?)element.Element("HorizontalSearchRange") ?? HorizontalSearchRange;
            HorizontalSearchInterval = (Length?)element.Element("HorizontalSearchInterval") ?? HorizontalSearchInterval;

            base.FromXElement(element);
        }

        /// <summary>
        /// Settings are applied before sources, so the tracked point is looked up after direction,
        /// offset and search values are in place.
        /// </summary>
        public override void ApplyConfiguration(XElement element)
        {
            FromXElement(element);
            LoadSources(element);
        }

        /// <summary>
        /// Finds the tracked point by Id among all guidance objects that are IGuidancePoint. If
        /// nothing matches, FromItem becomes null, which detaches any current point, and no source
        /// name is published. The explicit Guid conversion throws when the From element has no Id
        /// attribute.
        /// </summary>
        private void LoadSources(XElement element)
        {
            if (element == null)
                return;

            var fromElement = element.Element("From");
            if (fromElement != null)
            {
                var fromId = (Guid)fromElement.Attribute("Id");

                FromItem = IoC.Get<IGuidanceObjectService>().AllItems.OfType<IGuidancePoint>().FirstOrDefault(i => i.Id == fromId);

                if (FromItem != null)
                {
                    sourceNameDataSource.Publish(new StringObservation(TimeController.SystemNow, FromItem.Path));
                }
            }
        }

        private IDtmService DtmService { get; }

        /// <summary>
        /// The setter removes handlers from the old point before replacing it and adds them to the
        /// new one, so a replaced point no longer triggers updates. A value that is not an
        /// IGuidancePoint leaves both fromPoint and fromBody null.
        /// </summary>
        public override IGuidanceObject FromItem
        {
            get => fromPoint;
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
                    fromBody = value as IGuidanceBody;

                    if (fromPoint != null)
                    {
                        fromPoint.Updated += OnFromPointUpdated;
                        fromPoint.ConfigChanged += OnPointConfigChanged;
                        fromPoint.Removing += OnRemovingFrom;
                    }

                    NotifyOfPropertyChange(nameof(FromItem));
                    NotifyOfPropertyChange(nameof(FromPath));
                }
            }
        }

        /// <summary>
        /// Always returns the shared GuidanceDtm instance; assignments are ignored.
        /// </summary>
        public override IGuidanceObject ToItem
        {
            get => toDtm;
            protected set
            {

            }
        }

        public DtmClearanceDirection DtmClearanceDirection { get; set; }

        public Angle HeadingOffset { get; set; }

        /// <summary>
        /// Clamped to 10–500 m on every set: 600 m becomes 500 m and 5 m becomes 10 m. The 300 m
        /// default is assigned directly and is not clamped.
        /// </summary>
        private Length horizontalSearchRange = Length.FromMetres(300);
        public Length HorizontalSearchRange
        {
            get => horizontalSearchRange;
            set => horizontalSearchRange = value.Clamp(Length.FromMetres(10), Length.FromMetres(500));
        }

        /// <summary>
        /// Clamped to 1–20 m on every set: 0.5 m becomes 1 m and 25 m becomes 20 m.
        /// </summary>
        private Length horizontalSearchInterval = Length.FromMetres(2);
        public Length HorizontalSearchInterval
        {
            get => horizontalSearchInterval;
            set => horizontalSearchInterval = value.Clamp(Length.FromMetres(1), Length.FromMetres(20));
        }

        public Graphics Graphics { get; private set; }

        public Graphics3D Graphics3D { get; private set; }

        private void OnFromPointUpdated(object sender, EventArgs e)
        {
            TriggerUpdate();
        }

        /// <summary>
        /// Throws whenever the tracked point raises Removing, naming this calculation as one that
        /// still uses it.
        /// </summary>
        private void OnRemovingFrom(object sender, EventArgs e)
        {
            throw new InvalidOperationException($"{FromItem.Name} is being used by guidance calculation {Name}");
        }

        private void OnPointConfigChanged(object sender, EventArgs e)
        {
            // only interested in the point changing, not it being used
            NotifyConfigChanged();
        }

        /// <summary>
        /// Returns early when the point is unchanged, so no notification or recalculation happens.
        /// Otherwise it attaches the point, publishes the point's Path as the source name when the
        /// point is non-null, then notifies listeners and requests a recalculation.
        /// </summary>
        public void SetTrackFromItem(IGuidancePoint item)
        {
            if (item == FromItem)
                return;

            FromItem = item;

            if (FromItem != null)
            {
                sourceNameDataSource.Publish(new StringObservation(TimeController.SystemNow, FromItem.Path));
            }

            NotifyUpdated();
            TriggerUpdate();
        }

        public override IEnumerable<IResult> EditDialog()
        {
            var model = new ConfigureDtmClearanceGuidanceViewModel(this, DialogButtons.SaveCancel);
            yield return Show.ScreenDialog(model);
        }

        protected override GuidanceCalculationText CreateTextItem()
        {
            return new DtmClearanceGuidanceText(this);
        }

        /// <summary>
        /// Resolves the tracked point from the stored element before base loading, then sets the
        /// element to null so LoadSources returns at once if called with it again.
        /// </summary>
        public override void Load()
        {
            LoadSources(element);

            element = null;
            base.Load();
        }

        /// <summary>
        /// Null when CalculationState is null; otherwise the segment that ToLineSegment builds from
        /// the last stored state.
        /// </summary>
        public ISegment GetGuidanceSegment()
        {
            return CalculationState?.ToLineSegment();
        }

        /// <summary>
        /// Skips the pass entirely when no point is tracked. Any exception, including the throw for
        /// an unknown direction, is swallowed, which leaves CalculationState and the published
        /// observations from the previous pass.
        /// </summary>
        protected override void DoCalculation(TimeSpan systemTime)
        {
            if (FromItem == null)
                return;

            try
            {
                DtmClearanceCalculationState calcState;

                switch (DtmClearanceDirection)
                {
                    case DtmClearanceDirection.Vertical:
                        calcState = DoVerticalCalc(fromPoint.Geographic2D, fromPoint.Elevation);
                        calcState.SystemTime = systemTime;

                        if (calcState.CalculationStateFlags.HasFlag(CalculationStateFlags.VerticalResultValid))
                        {
                            dtmElevationDataSource.Publish(new ElevationObservation(systemTime, calcState.DtmElevation));
                            clearanceDataSource.Publish(new DistanceObservation(systemTime, calcState.Clearance));
                            geographic2DDataSource.Publish(new Geographic2DObservation(systemTime, calcState.DtmGeographic2D));
                        }
                        break;
                    case DtmClearanceDirection.Horizontal:

                        // The azimuth is the body heading plus HeadingOffset, or the offset alone
                        // when the tracked point is not a body; for example, a heading of 90° with
                        // an offset of 30° searches along 120°.
                        Angle hAzimuth = fromBody?.Heading.Add(HeadingOffset) ?? HeadingOffset;
                        calcState = DoHorizontalCalc(fromPoint.Geographic2D, fromPoint.Elevation, hAzimuth);

                        calcState.SystemTime = systemTime;

                        if (calcState.CalculationStateFlags.HasFlag(CalculationStateFlags.VerticalResultValid))
                        {
                            dtmElevationDataSource.Publish(new ElevationObservation(systemTime, calcState.DtmElevation));
                            clearanceDataSource.Publish(new DistanceObservation(systemTime, calcState.Clearance));
                            geographic2DDataSource.Publish(new Geographic2DObservation(systemTime, calcState.DtmGeographic2D));
                        }
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }

                // Stored only after the result has been fully built and timestamped.
                CalculationState = calcState;

                NotifyUpdated();
            }
            catch (Exception)
            {
            }
            finally
            {
                Interlocked.Exchange(ref calculationInProgress, 0);
            }
        }

        /// <summary>
        /// VerticalInputValid is tested with HasFlag, so every bit it contains must have been set
        /// by the checks above; otherwise the state is returned with only the input flags.
        /// Clearance is the point's elevation minus the terrain elevation: a point at 120 m over
        /// terrain at 95 m gives 25 m, and a point below the terrain gives a negative value.
        /// </summary>
        private DtmClearanceCalculationState DoVerticalCalc(Geographic2D bodyGeo2D, Length bodyElevation)
        {
            var calcState = new DtmClearanceCalculationState();

            if (bodyGeo2D.IsValid)
                calcState.CalculationStateFlags |= CalculationStateFlags.Geographic2DValid;

            calcState.BodyGeographic2D = bodyGeo2D;

            if (bodyElevation.IsValid)
                calcState.CalculationStateFlags |= CalculationStateFlags.ElevationValid;

            calcState.BodyElevation = bodyElevation;

            if (!calcState.CalculationStateFlags.HasFlag(CalculationStateFlags.VerticalInputValid))
                return calcState;

            // The terrain position recorded is the point's own position, because the terrain is
            // queried straight down.
            var elevation = DtmService.QueryElevation(bodyGeo2D);
            calcState.DtmElevation = elevation;
            calcState.DtmGeographic2D = bodyGeo2D;

            if (elevation.IsValid)
            {
                calcState.CalculationStateFlags |= CalculationStateFlags.DtmElevationValid;

                calcState.Clearance = bodyElevation - elevation;
                calcState.CalculationStateFlags |= CalculationStateFlags.DtmClearanceValid;
            }

            return calcState;
        }

        /// <summary>
        /// Every bit of HorizontalInputValid must have been set by the three checks above. The
        /// intersection query is given the azimuth and the clamped search range and interval.
        /// Clearance becomes the reported intersection distance, and it is set only when an
        /// intersection exists with a valid elevation and position; a null intersection leaves only
        /// the input flags.
        /// </summary>
        private DtmClearanceCalculationState DoHorizontalCalc(Geographic2D bodyGeo2D, Length bodyElevation, Angle azimuth)
        {
            var calcState = new DtmClearanceCalculationState();

            if (bodyGeo2D.IsValid)
                calcState.CalculationStateFlags |= CalculationStateFlags.Geographic2DValid;

            calcState.BodyGeographic2D = bodyGeo2D;

            if (bodyElevation.IsValid)
                calcState.CalculationStateFlags |= CalculationStateFlags.ElevationValid;

            calcState.BodyElevation = bodyElevation;

            if (azimuth.IsValid)
                calcState.CalculationStateFlags |= CalculationStateFlags.AzimuthValid;

            calcState.HorizontalAzimuth = azimuth;

            if (!calcState.CalculationStateFlags.HasFlag(CalculationStateFlags.HorizontalInputValid))
                return calcState;

            var intersect = DtmService.IntersectDtm(bodyGeo2D, azimuth, HorizontalSearchRange, HorizontalSearchInterval, bodyElevation);
            if (intersect != null)
            {
                if (intersect.Elevation.IsValid && intersect.Geographic2D.IsValid)
                {
                    calcState.CalculationStateFlags |= CalculationStateFlags.DtmClearanceValid;
                    calcState.Clearance = intersect.Distance;
                    calcState.CalculationStateFlags |= CalculationStateFlags.DtmElevationValid;
                    calcState.DtmElevation = intersect.Elevation;
                    calcState.DtmGeographic2D = intersect.Geographic2D;
                }
            }

            return calcState;
        }

        /// <summary>
        /// Detaches the point's Updated and Removing handlers and the DTM service handlers, but
        /// only when a point is tracked.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            if (FromItem == null)
                return;

            FromItem.Updated -= OnFromPointUpdated;
            FromItem.Removing -= OnRemovingFrom;
            DtmService.DtmAdded -= OnDtmServiceChanged;
            DtmService.DtmRemoved -= OnDtmServiceChanged;
        }
    }
}
