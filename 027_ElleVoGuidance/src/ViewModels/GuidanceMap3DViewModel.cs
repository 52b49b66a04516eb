/*
 * Base class for view models that draw one guidance calculation on a 3D map layer. Assigning
 * Guidance hooks the calculation's Updated and ConfigChanged events. OnGuidanceUpdated is virtual
 * and empty here, and DrawGuidance is protected for derived classes to call. DrawGuidance
 * throttles redraws and queues work on the captured dispatcher. On the first call it builds a tube
 * with two arrows and a distance billboard, and on later calls it moves them. A config change
 * clears the model on the dispatcher and replays OnGuidanceUpdated. Dispose removes the model from
 * the map and unhooks the events.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.Time;
using ElleVo.Maps3D;
using ElleVo.Guidance.Calculations;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;
using System.Windows.Media;
using ElleVo.Common.Extensions;

namespace ElleVo.Guidance.ViewModels
{
    public abstract class GuidanceMap3DViewModel : IUniqueName
    {
        LayerControl layer;
        /// <summary>
        /// Captured from the thread that creates the view model. All model building is queued to
        /// this dispatcher.
        /// </summary>
        protected Dispatcher Dispatcher;
        /// <summary>
        /// Null until the first successful draw and again after ClearModel. Whether it is null
        /// decides if DrawGuidance creates the model or updates it.
        /// </summary>
        private TubeControl combinedModel;

        /// <summary>
        /// Minimum gap between two draws. Calls that arrive inside the window are dropped, not
        /// deferred.
        /// </summary>
        static TimeSpan MinUpdateInterval = TimeSpan.FromSeconds(2);

        protected GuidanceMap3DViewModel(LayerControl layer, GuidanceCalculation guidanceCalculation)
        {
            // The guidance is required, while the layer is not checked.
            if (guidanceCalculation == null) throw new ArgumentNullException("guidance");

            this.layer = layer;
            this.Id = guidanceCalculation.Id;
            this.Dispatcher = Dispatcher.CurrentDispatcher;

            this.Guidance = guidanceCalculation;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        private GuidanceCalculation guidance;
        public GuidanceCalculation Guidance
        {
            get => this.guidance;

            set
            {
                // Assigning the same instance does nothing, which keeps handlers from being
                // attached twice.
                if (this.guidance != value)
                {
                    if (this.guidance != null)
                    {
                        this.guidance.Updated -= this.OnGuidanceUpdated;
                        this.guidance.ConfigChanged -= this.OnGuidanceConfigChanged;
                    }

                    this.guidance = value;

                    if (this.guidance != null)
                    {
                        this.guidance.Updated += this.OnGuidanceUpdated;
                        this.guidance.ConfigChanged += this.OnGuidanceConfigChanged;
                    }
                }
            }
        }

        protected virtual void OnGuidanceUpdated(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Starts at MinValue so the first call passes the throttle check.
        /// </summary>
        private TimeSpan lastDrawTime = TimeSpan.MinValue;

        /// <summary>
        /// Converts world points into coordinates relative to the tube origin, because the arrows
        /// are added as children of the tube. For example, point (10,5,0) with origin (4,5,0) gives
        /// (6,0,0).
        /// </summary>
        static Point3D RelativePoint3DTo(Point3D point, Point3D other)
        {
            return new Point3D(point.X - other.X, point.Y - other.Y, point.Z - other.Z);
        }

        /// <summary>
        /// Both arrows are created together with combinedModel and are only repositioned while it
        /// exists.
        /// </summary>
        ModelVisual3D arrowA;
        ModelVisual3D arrowB;

        protected void DrawGuidance(Point3D fromPt, Point3D toPt, Length range, Angle bearing, Color color, Length diameter, Color textColor, double textSize)
        {
            // Invalid end points skip drawing without touching the throttle timestamp.
            if (!fromPt.IsValid() || !toPt.IsValid()) return;

            var now = TimeController.SystemNow;

            if (now < (this.lastDrawTime + MinUpdateInterval))
            {
                return;
            }

            // The timestamp is recorded before the dispatcher runs the work, so a draw that later
            // returns early still counts against the interval.
            lastDrawTime = now;

            void drawAction()
            {
                // Create the points collection
                Point3DCollection pts = new Point3DCollection(2);
                pts.Add(fromPt);
                pts.Add(toPt);

                // For example, from (0,0,0) to (10,4,2) gives the midpoint (5,2,1). It is used as
                // the look-at point, the 2D projection and the label offset.
                Point3D midPt = new Point3D((fromPt.X + toPt.X) / 2, (fromPt.Y + toPt.Y) / 2, (fromPt.Z + toPt.Z) / 2);

                // A unit vector pointing from toPt back toward fromPt. Arrow A uses it at fromPt,
                // and arrow B uses its negation at toPt. For example, from (0,0,0) to (10,0,0)
                // gives (-1,0,0).
                Vector3D offsetA = pts[0] - pts[1];
                offsetA.Normalize();

                if (this.guidance != null)
                {
                    if (this.combinedModel == null)
                    {
                        this.combinedModel = ModelHelper.CreateTube(layer, this.Guidance.Name, pts, diameter,
                            new DiffuseMaterial(new SolidColorBrush(color)));

                        // If the tube cannot be created, nothing else is built, and the next draw
                        // that passes the throttle tries again.
                        if (this.combinedModel == null)
                        {
                            return;
                        }

                        // Create the arrow
                        var name = this.Guidance.Name;
                        this.combinedModel.Projected2D = new Projected2D(midPt.X, midPt.Y);
                        // Sizes come from the projected diameter d: the arrow length is 5d, the
                        // arrow diameter is 1.5d and the shaft diameter is d/2. For example, d = 2
                        // gives 10, 3 and 1.
                        var arrowLength = diameter.Projected2DValue * 5;
                        var arrowDiameter = diameter.Projected2DValue / 2 * 3;
                        var tubeDiameter = diameter.Projected2DValue / 2;
                        var arrowPosA = RelativePoint3DTo(fromPt, this.combinedModel.Origin);

                        this.arrowA = ModelHelper.CreateArrow(arrowPosA, offsetA, color, arrowLength, arrowDiameter, tubeDiameter);
                        this.combinedModel.AddVisualChild(this.arrowA);

                        var arrowPosB = RelativePoint3DTo(toPt, this.combinedModel.Origin);
                        this.arrowB = ModelHelper.CreateArrow(arrowPosB, offsetA * -1, color, arrowLength, arrowDiameter, tubeDiameter);
                        this.combinedModel.AddVisualChild(this.arrowB);

                        this.combinedModel.LookAt = midPt;
                        this.combinedModel.Id = this.Guidance.Id;
                        this.combinedModel.Object = this.Guidance;
                        this.combinedModel.Description = name;

                        var offsetC = midPt - this.combinedModel.Origin;

                        ModelHelper.CreateBillboard(this.combinedModel, range.ToDistanceString(),
                            new SolidColorBrush(textColor),
                            new Point3D(0, 0, 0), true, offsetC, "Arial", textSize);

                        // The model is added to the map only after its children, label and Id are
                        // set. ClearModel and Dispose later remove it by that Id.
                        this.layer.Map3D.Add(this.layer, this.combinedModel);

                    }
                    else
                    {
                        // The update path moves the existing tube, arrows and billboard instead of
                        // recreating them.
                        this.combinedModel.Path = pts;
                        this.combinedModel.LookAt = midPt;
                        this.combinedModel.Projected2D = new Projected2D(midPt.X, midPt.Y);

                        // Update the arrow
                        var arrowPosA = RelativePoint3DTo(fromPt, this.combinedModel.Origin);
                        ModelHelper.UpdateArrow(this.arrowA, arrowPosA, offsetA);
                        var arrowPosB = RelativePoint3DTo(toPt, this.combinedModel.Origin);
                        ModelHelper.UpdateArrow(this.arrowB, arrowPosB, offsetA * -1);

                        var offsetC = midPt - this.combinedModel.Origin;
                        ModelHelper.UpdateBillboard(this.combinedModel, range.ToDistanceString(), offsetC);
                    }
                }
            }

            try
            {
                // BeginInvoke queues the work without waiting, so drawing happens after this
                // method returns. Any exception from queuing is swallowed.
                this.Dispatcher.BeginInvoke(new Action(drawAction));
            }
            catch (Exception)
            {
            }
        }

        protected void AddLabel(TubeControl model, string label,
            Point3D origin, Vector3D offset, double rotation)
        {
            // Create the label
            var text = ModelHelper.CreateTextLabel3D(label, Brushes.Black, origin, offset, rotation);
            // The label is created before this check, but it is added to the model only when the
            // label is not null.
            if (label != null)
            {
                model.Children.Add(text);
            }
        }

        private void OnGuidanceConfigChanged(object sender, EventArgs e)
        {
            // Clearing and redrawing are queued on the captured dispatcher, the same one
            // DrawGuidance uses.
            this.Dispatcher.InvokeWithoutBlocking(() =>
            {
                this.ClearModel();
                this.OnGuidanceUpdated(this.Guidance, EventArgs.Empty);
            });
        }

        protected void ClearModel()
        {
            if (this.combinedModel != null)
            {
                // Removes the model by the Id set at creation, then drops it so the next draw
                // builds a fresh model with new arrows.
                this.layer.Map3D.Remove(this.combinedModel.Id);
                this.combinedModel = null;
            }
        }

        public void Dispose()
        {
            // Unlike ClearModel, Dispose leaves the field set. Setting Guidance to null afterwards
            // unhooks both events.
            if (this.combinedModel != null)
            {
                this.layer.Map3D.Remove(this.combinedModel.Id);
            }

            this.Guidance = null;
        }
    }
}
