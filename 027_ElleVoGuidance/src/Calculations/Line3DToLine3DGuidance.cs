/*
 * Runs a guidance calculation that tracks the closest approach between two 3D guidance lines.
 * Setting either line subscribes to its Updated event, so edits to a line trigger a recalculation,
 * and DoCalculation runs the cylinder-based search from Line3dAlgorithms on the lines' nodes. The
 * result becomes a Point3DToPoint3DTracking holding range, vertical angle, azimuth, per-axis
 * deltas and the heights of both end points above terrain, with the two heights queried in
 * parallel. That object is stored in TrackingData and published as a
 * Segment3DToSegment3DObservation. Persistence saves the graphics and the ids of both lines, and
 * restores the lines by looking those ids up in the guidance object service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Results;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Guidance.Models;
using ElleVo.Guidance.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.DTM;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Routes;

namespace ElleVo.Guidance.Calculations
{
    public class Line3DToLine3DGuidance : GuidanceCalculation
    {
        #region Private Members

        /// <summary>
        /// Backing fields for FromItem and ToItem; the setters keep the Updated subscriptions in
        /// step with whichever line is held.
        /// </summary>
        Guidance3DLine fromLine;
        Guidance3DLine toLine;

        TimeSpan lastUpdateTime;

        /// <summary>
        /// The factory runs on the first use of Value, which Lazy&lt;T&gt; by default does only
        /// once even when both altitude methods run concurrently; the 1 m threshold is set before
        /// the helper is handed out. IoC.Get may yield null, and the altitude methods then mark the
        /// altitude Invalid.
        /// </summary>
        private readonly Lazy<QueryLocationHelper> lazyQueryReferenceHelper = new Lazy<QueryLocationHelper>(
        () =>
        {
            var queryReferenceHelper = IoC.Get<QueryLocationHelper>();
            if (queryReferenceHelper != null)
            {
                queryReferenceHelper.PositionChangeThreshold = Length.FromMetres(1.0);
            }

            return queryReferenceHelper;
        });

        /// <summary>
        /// A separate lazy slot for the target end, read by UpdateTargetAltitude while
        /// UpdateReferenceAltitude reads the other one.
        /// </summary>
        private readonly Lazy<QueryLocationHelper> lazyQueryTargetHelper = new Lazy<QueryLocationHelper>(
        () =>
        {
            var queryReferenceHelper = IoC.Get<QueryLocationHelper>();
            if (queryReferenceHelper != null)
            {
                queryReferenceHelper.PositionChangeThreshold = Length.FromMetres(1.0);
            }

            return queryReferenceHelper;
        });

        /// <summary>
        /// Child source under this calculation's DataSource; CalculateCPA publishes one observation
        /// to it after each successful run.
        /// </summary>
        private DataSource<Segment3DToSegment3DObservation> segment3DDataSource;

        #endregion

        /// <summary>
        /// Both lines go through SetTrackFromItem and SetTrackToItem, so each non-null line is
        /// subscribed and an update is requested; the name is computed only after both are set.
        /// </summary>
        public static Line3DToLine3DGuidance Create(Guid id, Guidance3DLine fromLine, Guidance3DLine toLine)
        {
            var calc = new Line3DToLine3DGuidance(id);
            calc.SetTrackFromItem(fromLine);
            calc.SetTrackToItem(toLine);
            calc.Name = calc.GetDefaultName();
            return calc;
        }

        public Line3DToLine3DGuidance(Guid id)
            : base(id)
        {
            // These flags gate OnFromLineUpdated and OnToLineUpdated; both start true.
            UpdateWhenFromItemChanges = true;
            UpdateWhenToItemChanges = true;

            lastUpdateTime = TimeSpan.Zero;

            segment3DDataSource = DataSource.AddChild<Segment3DToSegment3DObservation>(
                "Segment3DToSegment3D", "3D Segment"
            );

            Graphics = new Graphics();
            Graphics3D = new Graphics3D();

            // Sets a minimum interval of one second between updates on the base calculation.
            MinUpdateInterval = TimeSpan.FromSeconds(1);
        }

        public override GuidanceCalculation CreateDuplicate(Guid id)
        {
            // Goes through Create, so the copy subscribes to the same two lines itself; its
            // graphics are new instances built from this one's rather than shared references.
            var calc = Line3DToLine3DGuidance.Create(id, fromLine, toLine);
            calc.Name = Name;
            calc.Graphics = new Graphics(Graphics);
            calc.Graphics3D = new Graphics3D(Graphics3D);
            return calc;
        }

        #region Persistence

        /// <summary>
        /// Create an XElement from the calculation's current state. This can be persisted to an XML file to restore the session.
        /// </summary>
        /// <param name="name">Name of the XElement</param>
        public override XElement ToXElement(XName name)
        {
            // Each line's Id and Name are written, but LoadSources reads back only the Id.
            var element = base.ToXElement(name);

            element.Add(Graphics.ToXElement("Graphics"));
            element.Add(Graphics3D.ToXElement("Graphics3D"));

            if(FromItem != null)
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
        /// Update the state of this calculation properties from an XElement instance that was saved from a previous session.
        /// </summary>
        /// <param name="element">An XElement previously created by ToXElement in an earlier call.</param>
        public override void FromXElement(XElement element)
        {
            // Restores graphics before the base state; line references are resolved separately by
            // LoadSources.
            if (element == null) return;

            Graphics.FromXElement(element.Element("Graphics"));
            Graphics3D.FromXElement(element.Element("Graphics3D"));

            base.FromXElement(element);
        }

        /// <summary>
        /// Apply a saved configuration (typically loaded from persistence) to update this object's properties
        /// </summary>
        /// <param name="element">An XElement instance that was saved from a previous session with ToXElement.</param>
        public override void ApplyConfiguration(XElement element)
        {
            // Unlike Load, this resolves the saved lines immediately from the given element.
            FromXElement(element);
            LoadSources(element);
        }

        private void LoadSources(XElement element)
        {
            if (element == null)
                return;

            var fromElement = element.Element("From");
            if (fromElement != null)
            {
                // The explicit Guid conversion throws if the Id attribute is missing or malformed.
                // If no Guidance3DLine in the service has this id, FirstOrDefault yields null and
                // the setter drops the current line and its subscription.
                Guid fromId = (Guid)fromElement.Attribute("Id");
                // Assigns the property directly, so unlike SetTrackFromItem it neither clears
                // TrackingData nor triggers an update.
                FromItem = IoC.Get<IGuidanceObjectService>().AllItems.OfType<Guidance3DLine>().FirstOrDefault(i => i.Id == fromId);
            }

            var toElement = element.Element("To");
            if (toElement != null)
            {
                Guid toId = (Guid)toElement.Attribute("Id");
                ToItem = IoC.Get<IGuidanceObjectService>().AllItems.OfType<Guidance3DLine>().FirstOrDefault(i => i.Id == toId);
            }
        }

        #endregion

        #region Public Properties

        public override IGuidanceObject FromItem
        {
            get { return fromLine; }
            protected set
            {
                // Reassigning the same line returns early, so the handler is never subscribed
                // twice.
                if (fromLine == value) return;
                if(fromLine != null)
                {
                    fromLine.Updated -= OnFromLineUpdated;  
                }
                // Any object that is not a Guidance3DLine is stored as null, leaving no line and
                // no subscription.
                fromLine = value as Guidance3DLine;
                if(fromLine != null)
                {
                    fromLine.Updated += OnFromLineUpdated;
                }
                NotifyOfPropertyChange("FromItem");
            }            
        }

        public override IGuidanceObject ToItem
        {
            get { return toLine; }
            protected set
            {
                if (toLine == value) return;
                if(toLine != null)
                {
                    toLine.Updated -= OnToLineUpdated;
                }
                toLine = value as Guidance3DLine;
                if(toLine != null)
                {
                    toLine.Updated += OnToLineUpdated;
                }
                NotifyOfPropertyChange("ToItem");
            }
        }

        public Graphics Graphics { get; private set; }

        public Graphics3D Graphics3D { get; private set; }

        private bool UpdateWhenFromItemChanges { get; set; }

        private bool UpdateWhenToItemChanges { get; set; }

        public Point3DToPoint3DTracking TrackingData { get; private set; }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Fires on each Updated event from the from-line and requests a recalculation while the
        /// flag is set.
        /// </summary>
        private void OnFromLineUpdated(object sender, EventArgs e)
        {
            if (UpdateWhenFromItemChanges)
            {
                TriggerUpdate();
            }
        }

        private void OnToLineUpdated(object sender, EventArgs e)
        {
            if (UpdateWhenToItemChanges)
            {
                TriggerUpdate();
            }
        }

        #endregion

        public override void Load()
        {       
            // element is inherited state holding the saved configuration. Clearing it after use
            // means the saved lines are resolved only on the first Load, because later calls pass
            // null, which LoadSources ignores.
            LoadSources(element);
            element = null;
            
            base.Load();
        }

        public override void Cleanup()
        {
            // Unsubscribes both handlers so the lines no longer hold references back to this
            // calculation.
            base.Cleanup();

            if (FromItem != null)
            {
                FromItem.Updated -= OnFromLineUpdated;
            }

            if (ToItem != null)
            {
                ToItem.Updated -= OnToLineUpdated;
            }
        }

        #region Text Item

        protected override GuidanceCalculationText CreateTextItem()
        {
            return new Line3DToLine3DGuidanceText(this);
        }

        #endregion

        #region Track Ray

        /// <summary>
        /// Passing the current line does nothing. Otherwise TrackingData is cleared so
        /// GetGuidanceSegment returns null until the next result, then listeners are notified and a
        /// recalculation is requested.
        /// </summary>
        public void SetTrackFromItem(Guidance3DLine item)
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

        #endregion

        #region Calculation

        protected override void DoCalculation(TimeSpan systemTime)
        {
            CalculateCPA(systemTime);
        }

        void CalculateCPA(TimeSpan systemTime)
        {
            // Works on local copies of both lines for the null checks and node access.
            Guidance3DLine modelF = this.fromLine;
            Guidance3DLine modelT = this.toLine;

            if (modelF != null && modelT != null)
            {
                IGuidanceLine model0 = modelF.Line;
                IGuidanceLine model1 = modelT.Line;

                if (this.fromLine != null && model0.Nodes != null && this.toLine != null && model1.Nodes != null)
                {
                    // Any exception inside the try skips the assignment, publish and notification,
                    // so TrackingData keeps its previous value.
                    try
                    {
                        Point3D refPt3D, tgtPt3D;
                        // Returns a zero vector with both points at the origin when a node list
                        // has fewer than two points or the search throws inside; that result is
                        // still converted and published below.
                        Vector3D result = Line3dAlgorithms.CalculateLineToLineCPA(model0.Nodes, model1.Nodes, out refPt3D, out tgtPt3D);

                        var trackingData = new Point3DToPoint3DTracking { SystemTime = systemTime };
                        // X and Y of each point are taken as projected 2D coordinates and Z as
                        // elevation.
                        trackingData.ReferenceProjected2D = new Projected2D(refPt3D.X, refPt3D.Y);
                        trackingData.ReferenceElevation = Length.FromElevation(refPt3D.Z);

                        trackingData.TargetProjected2D = new Projected2D(tgtPt3D.X, tgtPt3D.Y);
                        trackingData.TargetElevation = Length.FromElevation(tgtPt3D.Z);

                        // Azimuth comes from the geodesic inverse between the two points in
                        // geographic coordinates, not from the X/Y of the result vector.
                        var inverseGeodetic = Geodesy.Instance.Working.Inverse(trackingData.ReferenceProjected2D.ToGeographic2D(), trackingData.TargetProjected2D.ToGeographic2D());

                        // Range is the 3D length of the closest-approach vector, and VerticalAngle
                        // is its elevation angle: a vector (3,0,4) gives Range 5 and asin(4/5) ≈
                        // 53.13°.
                        trackingData.Range = Length.FromProjected2D(result.Length);
                        trackingData.VerticalAngle = Angle.FromRadians(Math.Asin(result.Z / result.Length));
                        trackingData.Azimuth = inverseGeodetic.Bearing;
                        trackingData.DeltaChange = new DeltaChange { X = Length.FromProjected2D(result.X), Y = Length.FromProjected2D(result.Y), Z = Length.FromElevation(result.Z) };

                        // Both altitude queries run concurrently, and each writes a different
                        // property of trackingData. Invoke returns only after both finish, so
                        // TrackingData is never assigned or published before the altitudes are
                        // set.
                        Parallel.Invoke
                            (
                                () => UpdateReferenceAltitude(trackingData),
                                () => UpdateTargetAltitude(trackingData)
                            );

                        // Assigned as one finished object, so readers such as GetGuidanceSegment
                        // see either the old result or the new one.
                        this.TrackingData = trackingData;

                        segment3DDataSource.Publish(new Segment3DToSegment3DObservation
                        (
                            trackingData.SystemTime,
                            trackingData.Range,
                            trackingData.Azimuth,
                            new Projected3D(trackingData.ReferenceProjected2D, trackingData.ReferenceElevation),
                            new Projected3D(trackingData.TargetProjected2D, trackingData.TargetElevation),
                            trackingData.ReferenceAltitude,
                            trackingData.TargetAltitude
                        ));

                        NotifyUpdated();
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Height above terrain is the point's elevation minus the terrain elevation at the same
        /// projected position: 120 m minus 95 m of terrain gives 25 m. Without a helper or a valid
        /// position the altitude is marked Invalid.
        /// </summary>
        private void UpdateReferenceAltitude(Point3DToPoint3DTracking trackingData)
        {
            if (lazyQueryReferenceHelper.Value != null && trackingData != null && trackingData.ReferenceProjected2D != null && trackingData.ReferenceProjected2D.IsValid)
            {
                var elevation = lazyQueryReferenceHelper.Value.QueryElevation(trackingData.ReferenceProjected2D);
                trackingData.ReferenceAltitude = trackingData.ReferenceElevation - elevation;
            }
            else
            {
                trackingData.ReferenceAltitude = Length.Invalid;
            }
        }

        /// <summary>
        /// Works like UpdateReferenceAltitude but for the target point, using its own lazy helper.
        /// </summary>
        private void UpdateTargetAltitude(Point3DToPoint3DTracking trackingData)
        {
            if (lazyQueryTargetHelper.Value != null && trackingData != null && trackingData.TargetProjected2D != null && trackingData.TargetProjected2D.IsValid)
            {
                var elevation = lazyQueryTargetHelper.Value.QueryElevation(trackingData.TargetProjected2D);
                trackingData.TargetAltitude = trackingData.TargetElevation - elevation;
            }
            else
            {
                trackingData.TargetAltitude = Length.Invalid;
            }
        }

        /// <summary>
        /// Gets the ISegment which is the closest distance between the two shapes
        /// </summary>        
        /// <returns>Closest distance between the two shapes</returns>
        public ISegment GetGuidanceSegment()
        {
            // Reads TrackingData once, so both end points come from the same result even if a new
            // calculation replaces it in the meantime.
            var track = TrackingData;
            if(track != null && track.ReferenceProjected2D != null && track.ReferenceProjected2D.IsValid && track.TargetProjected2D != null && track.TargetProjected2D.IsValid)
            {
               // Only the horizontal positions are used; elevations are not part of the returned
               // segment.
               return new LineSegment(track.ReferenceProjected2D, track.TargetProjected2D);
            }
            return null;
        }

        #endregion

        public override IEnumerable<IResult> EditDialog()
        {
            var vm = new ConfigureLine3DToLine3DGuidanceViewModel(this, DialogButtons.OkCancel);
            // Yields the configuration dialog as a single IResult for the caller to run.
            yield return Show.ScreenDialog<ConfigureLine3DToLine3DGuidanceViewModel>(vm);
        }
    }
}
