/*
 * Computes the closest approach from a guidance point to a 3D polyline and publishes it as
 * tracking data for text, 2D and 3D display. The point and line are set through SetTrackFromItem
 * and SetTrackToItem, whose property setters subscribe to each object's Updated event, and those
 * events trigger a recalculation at most once per second. DoCalculation runs CalculateCPA, which
 * finds the shortest 3D vector to any segment, derives range, bearing, vertical angle and deltas,
 * then queries terrain at both ends in parallel for altitudes. Configuration round-trips through
 * XML, with sources stored by Id and looked up again in the guidance object service.
 */
using Caliburn.Micro;
using System;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.ViewModels;
using ElleVo.NavViewCore;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Routes;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Extensions;
using ElleVo.Common.Coordinates;
using SystemMath = System.Math;
using System.Xml.Linq;
using System.Threading.Tasks;

namespace ElleVo.Guidance.Calculations
{
    public class Point3DToLine3DGuidance : GuidanceCalculation
    {
        #region Constructors

        /// <summary>
        /// Going through the Set methods subscribes to the given items' events before the default
        /// name is built from them.
        /// </summary>
        public static Point3DToLine3DGuidance Create(Guid id, 
            IGuidancePoint fromPoint, Guidance3DLine toLine)
        {
            var calculation = new Point3DToLine3DGuidance(id);
            calculation.SetTrackFromItem(fromPoint);
            calculation.SetTrackToItem(toLine);
            calculation.Name = calculation.GetDefaultName();
            return calculation;
        }

        /// <summary>
        /// Fetched from the container only on first use and given a 1 m position change threshold;
        /// a null result makes UpdateReferenceAltitude report an invalid altitude.
        /// </summary>
        private readonly Lazy<QueryLocationHelper> lazyQueryReferenceHelper = new Lazy<QueryLocationHelper>(() =>
        {
            var helper = IoC.Get<QueryLocationHelper>();
            if (helper != null)
                helper.PositionChangeThreshold = Length.FromMetres(1);
            return helper;
        });

        /// <summary>
        /// Same setup as the reference helper, used only for the closest point on the line.
        /// </summary>
        private readonly Lazy<QueryLocationHelper> lazyQueryTargetHelper = new Lazy<QueryLocationHelper>(() =>
        {
            var helper = IoC.Get<QueryLocationHelper>();
            if (helper != null)
                helper.PositionChangeThreshold = Length.FromMetres(1);
            return helper;
        });

        /// <summary>
        /// Shared by both update handlers, so a change on either side restarts the one-second
        /// throttle for both.
        /// </summary>
        private TimeSpan lastUpdateTime;

        public Point3DToLine3DGuidance(Guid id)
            : base(id)
        {
            UpdateWhenFromItemChanges = true;
            UpdateWhenToItemChanges = true;
            lastUpdateTime = TimeSpan.Zero;
            Graphics = new Graphics();
            Graphics3D = new Graphics3D();
        }
        #endregion

        /// <summary>
        /// Create subscribes the copy to the same point and line; the default name it sets is then
        /// replaced by this one's, and both graphics objects are built anew from this instance's
        /// settings.
        /// </summary>
        public override GuidanceCalculation CreateDuplicate(Guid id)
        {
            var calculation = Create(id, fromPoint, toLine);
            calculation.Name = Name;
            calculation.Graphics = new Graphics(Graphics);
            calculation.Graphics3D = new Graphics3D(Graphics3D);
            return calculation;
        }

        #region Serialization

        /// <summary>
        /// Sources are written with Id and Name, but LoadSources reads back only the Id.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(this.Graphics.ToXElement("Graphics"));            
            element.Add(this.Graphics3D.ToXElement("Graphics3D"));            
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
        /// Restores only the graphics and base settings; the From and To references are resolved by
        /// LoadSources, which ApplyConfiguration and Load call.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null) return;
            Graphics.FromXElement(element.Element("Graphics"));
            Graphics3D.FromXElement(element.Element("Graphics3D"));
            base.FromXElement(element);
        }

        public override void ApplyConfiguration(XElement element)
        {
            FromXElement(element);
            LoadSources(element);
        }

        /// <summary>
        /// Each reference is resolved by Id among all items of the matching type; an Id with no
        /// match sets that side to null, which detaches the previous subscription. A missing From
        /// or To element leaves that side unchanged.
        /// </summary>
        private void LoadSources(XElement element)
        {
            if (element == null) return;
            var fromElement = element.Element("From");
            if (fromElement != null)
            {
                var fromId = (Guid)fromElement.Attribute("Id");
                FromItem = IoC.Get<IGuidanceObjectService>()
                    .AllItems
                    .OfType<IGuidancePoint>()
                    .FirstOrDefault(i => i.Id == fromId);
            }
            var toElement = element.Element("To");
            if (toElement != null)
            {
                var toId = (Guid)toElement.Attribute("Id");
                ToItem = IoC.Get<IGuidanceObjectService>()
                    .AllItems
                    .OfType<Guidance3DLine>()
                    .FirstOrDefault(i => i.Id == toId);
            }
        }

        #endregion

        #region Properies

        public override IGuidanceObject FromItem
        {
            get
            {
                return fromPoint;
            }
            // The reference comparison comes first, so assigning the same object does not
            // resubscribe. A value that is not an IGuidancePoint is stored as null.
            protected set
            {
                if (fromPoint != value)
                {
                    if (fromPoint != null)
                        fromPoint.Updated -= OnFromPointUpdated;
                    fromPoint = value as IGuidancePoint;
                    if (fromPoint != null)
                        fromPoint.Updated += OnFromPointUpdated;
                    NotifyOfPropertyChange(() => FromItem);
                }
            }
        }
        private IGuidancePoint fromPoint;

        public override IGuidanceObject ToItem
        {
            get
            {
                return toLine;
            }
            // Same pattern as FromItem: the old line is unsubscribed before the new one, and
            // anything that is not a Guidance3DLine becomes null.
            protected set
            {
                if (toLine != value)
                {
                    if (toLine != null)
                        toLine.Updated -= OnToLineUpdated;
                    toLine = value as Guidance3DLine;
                    if (toLine != null)
                        toLine.Updated += OnToLineUpdated;
                    NotifyOfPropertyChange(() => ToItem);
                }
            }
        }
        private Guidance3DLine toLine;

        public Graphics Graphics { get; private set; }
        public Graphics3D Graphics3D { get; private set; }

        /// <summary>
        /// Replaced as a whole on each successful calculation and cleared when a source changes;
        /// readers copy it to a local before use.
        /// </summary>
        public Point3DToPoint3DTracking TrackingData { get; set; }

        private bool UpdateWhenFromItemChanges { get; set; }
        private bool UpdateWhenToItemChanges { get; set; }

        #endregion

        #region Event Handling

        /// <summary>
        /// Drops events that arrive within one second of the last triggered update rather than
        /// deferring them. After an update at 10.0 s, an event at 10.6 s is ignored and one at 11.2
        /// s triggers. The comparison is strict, so an event exactly one second later is also
        /// ignored.
        /// </summary>
        private void OnFromPointUpdated(object sender, EventArgs e)
        {
            if (UpdateWhenFromItemChanges)
            {
                var now = TimeController.SystemNow;
                if (now - lastUpdateTime > UpdateMeter)
                {
                    TriggerUpdate();
                    lastUpdateTime = now;
                }
            }
        }

        private void OnToLineUpdated(object sender, EventArgs e)
        {
            if (UpdateWhenToItemChanges)
            {
                var now = TimeController.SystemNow;
                if (now - lastUpdateTime > UpdateMeter)
                {
                    TriggerUpdate();
                    lastUpdateTime = now;
                }
            }
        }

        private static TimeSpan UpdateMeter = TimeSpan.FromSeconds(1);

        #endregion
        #region Life Cycle

        public override void Load()
        {
            LoadSources(element);
            element = null;
            base.Load();
        }

        /// <summary>
        /// Detaches both handlers after base cleanup; the fields keep their references.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            if (FromItem != null)
                FromItem.Updated -= OnFromPointUpdated;
            if (ToItem != null)
                ToItem.Updated -= OnToLineUpdated;
        }


        protected override GuidanceCalculationText CreateTextItem()
        {
            return new Point3DToLine3DGuidanceText(this);
        }
        #endregion

        #region Calculation

        /// <summary>
        /// Tracking data is cleared before NotifyUpdated, so listeners do not see the old result
        /// against the new source; setting the same item again does nothing.
        /// </summary>
        public void SetTrackFromItem(IGuidancePoint item)
        {
            if (item != FromItem)
            {
                FromItem = item;
                TrackingData = null;
                NotifyUpdated();
                TriggerUpdate();
            }
        }

        public void SetTrackToItem(Guidance3DLine item)
        {
            if (item != ToItem)
            {
                ToItem = item;
                TrackingData = null;
                NotifyUpdated();
                TriggerUpdate();
            }
        }

        protected override void DoCalculation(TimeSpan systemTime)
        {
            CalculateCPA(systemTime);
        }

        /// <summary>
        /// The fields are read once into locals, so a source replaced mid-run cannot mix two
        /// objects in one result.
        /// </summary>
        private void CalculateCPA(TimeSpan systemTime)
        {
            var fromPoint = this.fromPoint;
            var toLine = this.toLine;
			if (fromPoint != null && toLine != null)
			{
				var line = toLine.Line;
				if (line != null && line.Nodes != null)
				{
                    try
                    {
                        // Get data for which to calculate the CPA
                        // Includes: source (fromPoint) relative target (the line)
                        var data = new Point3DToPoint3DTracking()
                        {
                            SystemTime = TimeController.SystemNow
                        };
                        // Starting at MaxValue makes the first segment checked the current
                        // minimum.
                        var minLength = double.MaxValue;
                        var minVector = new Vector3D();
                        data.ReferenceProjected2D = fromPoint.Geographic2D.Projected2D;
                        data.ReferenceElevation = fromPoint.Elevation;
                        var referencePoint3D = data.ReferenceProjected2D.ToPoint3D(fromPoint.Elevation);
                        // Each step from i = 1 tests the segment between nodes i-1 and i, so nodes
                        // A, B, C give segments A-B and B-C. The shortest vector wins, and on ties
                        // the earlier segment is kept.
                        for (var i = 0; i < line.Nodes.Count; i++)
                        {
                            if (i != 0)
                            {
                                var vector = referencePoint3D.Point3DToSegment3D(line.Nodes[i - 1], line.Nodes[i]);
                               if (vector.Length < minLength)
                                {
                                    minLength = vector.Length;
                                    minVector = vector;
                                }
                            }
                        }

                        // The minimum vector is added to the reference position, so it is treated
                        // as running from the point to the closest spot on the line, and that spot
                        // becomes the target.
                        data.TargetProjected2D = new Projected2D(referencePoint3D.X + minVector.X, referencePoint3D.Y + minVector.Y);
                        data.TargetElevation = Length.FromElevation(referencePoint3D.Z + minVector.Z);
                        // The bearing is taken geodetically between geographic positions, after
                        // converting the projected target back to geographic.
                        var bearing = Geodesy.Instance.Working.Inverse(fromPoint.Geographic2D.Geographic2D, data.TargetProjected2D.ToGeographic2D()).Bearing;

                        data.Range = Length.FromProjected2D(minLength);
                        // The vertical angle is the asin of the vector's vertical share: (3, 0, 4)
                        // has length 5, giving asin(0.8) ≈ 53.13°, positive when the target lies
                        // above.
                        data.VerticalAngle = Angle.FromRadians(SystemMath.Asin(minVector.Z / minLength));
                        data.Azimuth = bearing;
                        data.DeltaChange = new DeltaChange()
                        {
                            X = Length.FromProjected2D(minVector.X),
                            Y = Length.FromProjected2D(minVector.Y),
                            Z = Length.FromElevation(minVector.Z)
                        };

                        // Both terrain queries run at the same time, each writing a different
                        // property of data; Parallel.Invoke returns only after both finish, so the
                        // data is complete before it is published.
                        Parallel.Invoke(
                            () => UpdateReferenceAltitude(data),
                            () => UpdateTargetAltitude(data));

                        // Published only on success; any exception leaves the previous
                        // TrackingData in place without a notification.
                        TrackingData = data;
                        NotifyUpdated();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }


        /// <summary>
        /// Altitude is elevation minus the terrain elevation queried at the same position: an
        /// elevation of -20 over terrain at -50 gives 30.
        /// </summary>
        private void UpdateReferenceAltitude(Point3DToPoint3DTracking trackingData)
        {
            if (lazyQueryReferenceHelper.Value == null ||
                trackingData == null || trackingData.ReferenceProjected2D == null ||
                !trackingData.ReferenceProjected2D.IsValid)
            {
                trackingData.ReferenceAltitude = Length.Invalid;
                return;
            }
            var elevation = lazyQueryReferenceHelper.Value.QueryElevation(trackingData.ReferenceProjected2D);
            trackingData.ReferenceAltitude = trackingData.ReferenceElevation - elevation;
        }

        private void UpdateTargetAltitude(Point3DToPoint3DTracking trackingData)
        {
            if (lazyQueryTargetHelper.Value == null ||
                trackingData == null || trackingData.TargetProjected2D == null ||
                !trackingData.TargetProjected2D.IsValid)
            {
                trackingData.TargetAltitude = Length.Invalid;
                return;
            }
            var elevation = lazyQueryTargetHelper.Value.QueryElevation(trackingData.TargetProjected2D);
            trackingData.TargetAltitude = trackingData.TargetElevation - elevation;
        }
        #endregion
        #region Graphics
        /// <summary>
        /// Returns the 2D segment from the point to the closest spot on the line, or null until a
        /// calculation has produced valid positions.
        /// </summary>
        public ISegment GetGuidanceSegment()
        {
            var data = TrackingData;
            if (data == null ||
                data.ReferenceProjected2D == null || !data.ReferenceProjected2D.IsValid ||
                data.TargetProjected2D == null || !data.TargetProjected2D.IsValid
                )
                return null;
            return new LineSegment(data.ReferenceProjected2D, data.TargetProjected2D);
        }
        /// <summary>
        /// Yields one result that shows the configuration dialog with OK and Cancel when the caller
        /// runs the coroutine.
        /// </summary>
        public override IEnumerable<IResult> EditDialog()
        {
            var viewModel = new ConfigurePoint3DToLine3DGuidanceViewModel(this, DialogButtons.Ok | DialogButtons.Cancel);
            yield return Show.ScreenDialog<ConfigurePoint3DToLine3DGuidanceViewModel>(viewModel);
        }
        #endregion
    }
}
