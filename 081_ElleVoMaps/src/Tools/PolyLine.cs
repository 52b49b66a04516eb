/*
 * Lets the user build and edit a multi-point line on the tools layer. Each added point becomes a
 * draggable handle, and each pair of neighbouring points is joined by a line entity labelled with
 * distance and bearing. AddPoint, ReplaceLastPoint and the handle events for drag, remove and
 * insert all change MapPoints and then call UpdateLine. UpdateLine keeps one segment fewer than
 * there are points and re-renders only the segments whose endpoints changed. Each handle's Tag
 * holds its PointEx, which is how the event handlers find the point to change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics.Extensions;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using Caliburn.Micro;

namespace ElleVo.Maps.Tools
{
    internal class PolyLine : ISelectable, IDisposable
    {
        #region Fields
        /// <summary>
        /// One handle shape shared by all instances, built when the first handle is created.
        /// </summary>
        private static readonly Lazy<Geometry> HandleGeometry = new Lazy<Geometry>(() => GeometrySymbol.CreateCrossInCircle(12));
        /// <summary>
        /// Segment entities in order: entry i joins MapPoints[i] and MapPoints[i + 1], so after
        /// each UpdateLine the count is MapPoints.Count - 1.
        /// </summary>
        private readonly List<MapPolylineEntity> lineEntities = new List<MapPolylineEntity>();
        #endregion

        #region Construction
        public PolyLine(ToolsLayer toolsLayer)
        {
            ToolsLayer = toolsLayer;
            MapPoints = new List<PointEx>();
        }
        #endregion

        #region Properties
		public List<PointEx> MapPoints { get; }
        /// <summary>
        /// Each enumeration converts the current map points to projected real-world coordinates
        /// through Projection.
        /// </summary>
        private IEnumerable<Projected2D> MapCoordinates { get { foreach (var point in MapPoints) { yield return Projection.MapToReal(point.Point).ToProjected2D(); } } }
        #endregion

        #region Event Handlers
        public event EventHandler<EventArgs> Deleted;

        /// <summary>
        /// The handle is created and tagged before the point joins the list, so it is already on
        /// the layer when UpdateLine adds the segment that ends at it.
        /// </summary>
        public void AddPoint(Point point)
        {
            var pointEx = new PointEx(point);
            InitializeHandle(pointEx);
            MapPoints.Add(pointEx);
            UpdateLine();
        }

        /// <summary>
        /// Needs at least one point; on an empty list the index is -1 and the indexer throws. The
        /// existing last point is moved instead of a new one being added, so no handle is created.
        /// </summary>
        public void ReplaceLastPoint(Point point)
        {
            MapPoints[MapPoints.Count - 1].UpdatePosition(point);
            UpdateLine();
        }
        #endregion

        #region Protected Methods
        private MapPolylineEntity CreateLine()
		{
            // The map supplies one contrasting brush, and both the stroke and the label use it.
            var brush = InteractionExtensions.GetContrastingBrush(ToolsLayer.Map);
			return new MapPolylineEntity(ToolsLayer.Map)
			{
				Stroke = brush,
				TextPosition = PositionOrigin.Center,
				TextPositionOnLine = 0.5,
				EmSize = 14,
				MinimumScale = 0,
				TextMinimumScale = 0,
				Foreground = brush,
				ISelectable = this,
			};
		}

        private Handle CreateHandle(Point origin, object tag, bool canRemove = true, bool canInsertBefore = true, bool canInsertAfter = true)
        {
            // The handle starts at the point's map position, and its Tag carries the point, which
            // the event handlers cast back to find what to change.
            var handle = new Handle(ToolsLayer.Map) { Geometry = HandleGeometry.Value, SupportedGestures = ManipulationModes.Translate, Origin = origin, Tag = tag, MinimumScale = 0 };
            // Remove and insert options default to allowed, and this class only calls with the
            // defaults.
            handle.ISelectable = new SelectableHandle(handle) { CanRemove = canRemove, CanInsertBefore = canInsertBefore, CanInsertAfter = canInsertAfter };
            handle.TranslatedEvent += OnHandleTranslated;
            handle.RemoveEvent += HandleOnRemoveEvent;
            handle.InsertBeforeEvent += HandleOnInsertBeforeEvent;
            handle.InsertAfterEvent += HandleOnInsertAfterEvent;
            return handle;
        }

        private void InitializeHandle(PointEx pointEx)
        {
            pointEx.Handle = CreateHandle(pointEx.Point, pointEx);
            ToolsLayer.AddHandle(pointEx.Handle);
            pointEx.Handle.Render();
        }

		private void UpdateLine()
        {
            // Example: three points give two segments. Zero or one point gives none, and the clamp
            // stops an empty list from producing -1.
            var lines = MapPoints.Count - 1;
            if (lines < 0) lines = 0;
            // Grows the pool by appending new entities to the layer; the loop below assigns their
            // points and renders them.
            while (lineEntities.Count < lines)
            {
                var line = CreateLine();
                lineEntities.Add(line);
                ToolsLayer.AddVisual(line);
            }

            // Shrinks from the end, taking each surplus entity off the layer before dropping it
            // from the list.
            while (lineEntities.Count > lines)
            {
                ToolsLayer.DeleteVisual(lineEntities[lineEntities.Count - 1]);
                lineEntities.RemoveAt(lineEntities.Count - 1);
            }

            // After a point is inserted or removed, the segments that follow it shift, so their
            // endpoints differ and they are re-rendered. Segments that did not change fail the
            // comparison and are skipped.
            for (var i = 1; i < MapPoints.Count; ++i)
            {
                var points = new[]
                {
                    MapPoints[i - 1].Point,
                    MapPoints[i].Point
                };

                //If the lines are not modified then continue
                var previousPoints = lineEntities[i - 1].Points;
                if (previousPoints != null && previousPoints[0].Equals(points[0]) && previousPoints[1].Equals(points[1])) continue;


                lineEntities[i - 1].Points = points;
                lineEntities[i - 1].Text = FormatDisplayText(points);
                lineEntities[i - 1].Render();
            }
        }

        /// <summary>
        /// The label is the distance, a new line, then the bearing. With the Grid entry format,
        /// both are measured on the projected plane and the angle gets the suffix 'G'. Any other
        /// format converts both ends to geographic and uses distance and azimuth, with the suffix
        /// 'T'.
        /// </summary>
        private string FormatDisplayText(Point[] points)
        {
            var start = Projection.MapToReal(points[0]).ToProjected2D();
            var end = Projection.MapToReal(points[1]).ToProjected2D();
            switch (CoordinatePreferences.DefaultCoordinateEntryFormat)
            {
                case CoordinateEntryFormat.Grid:
                    var distance = start.DistanceTo(end);
                    var bearing = start.BearingTo(end);
                    return $"{distance.ToDistanceString()}{Environment.NewLine}{bearing.ToDisplayAngleString()} {'G'}";
                default:
                    var start2 = start.ToGeographic2D();
                    var end2 = end.ToGeographic2D();
                    var distance2 = start2.DistanceTo(end2);
                    var bearing2 = start2.AzimuthTo(end2);
                    return $"{distance2.ToDistanceString()}{Environment.NewLine}{bearing2.ToDisplayAngleString()} {'T'}";
            }
        }
        #endregion

        #region ISelectable Members

        public Projected2D MousePosition { get; set; }

        public IMenu ContextMenu
        {
            get
            {
                // A new menu is built on each read, so the copy targets use the current points and
                // settings.
                var menu = new MenuViewModel();
                menu.Add(new MenuItem("Multi-point")
                {
                    Children =
                    {
                        new MenuItem("Delete", Delete, () => true),
                        OtherMenuItem
                    }
                });
                return menu;
            }
        }

        private StandardMenuItem OtherMenuItem
        {
            get
            {
                // ToList takes a snapshot when the menu is built, so the Clipboard action copies
                // these coordinates even if the points move later.
                var coordinates = MapCoordinates.ToList();
                var other = new MenuItem("Copy to");

                // The clipboard option is left out while positions are hidden; the other targets
                // are still offered.
                if (!SecurityViewModel.HidePosition)
                    other.Add(new MenuItem("Clipboard", () => coordinates.CopyToClipboardResult()));

                // Each IAcceptCoordinates service registered with the IoC container adds its own
                // items for the same coordinate list.
                foreach (var menuItem in IoC.GetAll<IAcceptCoordinates>().ToMenuItem(coordinates))
                    other.Add(menuItem);

                return other;
            }
        }

        protected ToolsLayer ToolsLayer { get; }

        /// <summary>
        /// Because this is an iterator, DoDelete runs only when the caller enumerates the result,
        /// not when Delete is called.
        /// </summary>
        private IEnumerable<IResult> Delete()
        {
            DoDelete();
            yield break;
        }
        #endregion

        #region Virtuals

        /// <summary>
        /// Takes every handle and segment off the layer and empties both lists. Nothing is rendered
        /// or raised here, so Dispose can share this method.
        /// </summary>
        private void RemoveEntities()
        {
            foreach (var point in MapPoints)
            {
                ToolsLayer.DeleteVisual(point.Handle);
            }
            MapPoints.Clear();

            foreach (var line in lineEntities)
            {
                ToolsLayer.DeleteVisual(line);
            }
            lineEntities.Clear();
        }

        /// <summary>
        /// Re-renders the layer after the visuals are removed, then raises Deleted with this
        /// instance as sender.
        /// </summary>
        protected virtual void DoDelete()
        {  
            RemoveEntities();

            ToolsLayer.Render();

            Deleted?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Casts the sender and its Tag back to the point; anything else is ignored. UpdateLine
        /// then drops the last segment and re-labels the segments shifted by the removal.
        /// </summary>
        private void HandleOnRemoveEvent(object sender, EventArgs e)
        {
            var handle = sender as Handle;
            if (handle == null) return;
            var toRemove = handle.Tag as PointEx;
            if (toRemove == null) return;
            ToolsLayer.DeleteVisual(toRemove.Handle);
            MapPoints.Remove(toRemove);
            UpdateLine();
        }

        private void HandleOnInsertBeforeEvent(object sender, EventArgs e)
        {
            var handle = sender as Handle;
            if (handle == null) return;
            var handlePoint = handle.Tag as PointEx;
            if (handlePoint == null) return;
            var index = MapPoints.IndexOf(handlePoint);
            if (index < 0) return;
            PointEx newPoint;
            // Inside the line, the new point goes at the midpoint of the preceding segment.
            // Example: previous (0,0) and this (10,0) give vector (10,0) and a new point (5,0). It
            // is inserted at index, so it lands between the two.
            if (index > 0)
            {
                var vector = MapPoints[index].Point - MapPoints[index - 1].Point;
                newPoint = new PointEx(MapPoints[index - 1].Point + (vector / 2));
            }
            else
            {
                // At the first point, the new point is pushed back by one segment: first (0,0) and
                // second (10,0) give (-10,0). A lone point has no direction, so nothing is
                // inserted.
                if (MapPoints.Count < 2) return;
                var vector = MapPoints[index + 1].Point - MapPoints[index].Point;
                newPoint = new PointEx(MapPoints[index].Point - vector);
            }
            InitializeHandle(newPoint);
            MapPoints.Insert(index, newPoint);
            UpdateLine();
        }

        private void HandleOnInsertAfterEvent(object sender, EventArgs e)
        {
            var handle = sender as Handle;
            if (handle == null) return;
            var handlePoint = handle.Tag as PointEx;
            if (handlePoint == null) return;
            var index = MapPoints.IndexOf(handlePoint);

            PointEx newPoint;
            // Before the last point, the new point is the midpoint toward the next one: (0,0) and
            // (10,0) give (5,0), inserted at index + 1.
            if (index < MapPoints.Count - 1)
            {
                var vector = MapPoints[index + 1].Point - MapPoints[index].Point;
                newPoint = new PointEx(MapPoints[index].Point + (vector / 2));
            }
            else
            {
                // After the last point, the line is extended by its final segment: previous (0,0)
                // and last (10,0) give (20,0). With a single point nothing is inserted.
                if (index < 1) return;
                var vector = MapPoints[index].Point - MapPoints[index - 1].Point;
                newPoint = new PointEx(MapPoints[index].Point + vector);
            }
            InitializeHandle(newPoint);
            MapPoints.Insert(index + 1, newPoint);
            UpdateLine();
        }

        private void OnHandleTranslated(object sender, EventArgs e)
        {
            var handle = sender as Handle;
            if (handle == null)
                return;

            var pointEx = handle.Tag as PointEx;
            if (pointEx == null) return;
            // The handle's drag offset is added to the point's current map position.
            pointEx.UpdatePosition(new Point(pointEx.Point.X + handle.DeltaX, pointEx.Point.Y + handle.DeltaY));
            // force a refresh
            UpdateLine();
        }
        #endregion

        #region Implementation of ICommander

        public void CancelCurrentOperation()
        {
        }

        /// <summary>
        /// Removes the visuals as DoDelete does, but does not re-render the layer or raise Deleted.
        /// </summary>
        public virtual void Dispose()
        {  
            RemoveEntities();
        }
        #endregion
    }
}
