/*
 * Shows a two-point measuring line on the tools layer, labelled with distance and bearing, with a
 * draggable handle at each end. StartMap and EndMap hold the endpoints in map coordinates.
 * UpdateRuler pushes them to the line entity, rebuilds the label and, on its first call, creates
 * the handles. Dragging a handle snaps the new point, redraws and raises Edited. Derived tools
 * override UpdateRuler, OnHandleTranslated and DoDelete to add their own visuals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Menu.Models;
using ElleVo.Modules.Menu.ViewModels;
using ElleVo.Common.Interfaces;

namespace ElleVo.Maps.Tools
{
    internal class Ruler : ISelectable, IDisposable
    {
        #region Event Handlers

        public event EventHandler<EventArgs> Deleted;
        public event EventHandler<EventArgs> Edited;

        /// <summary>
        /// An event can only be raised from its declaring class, so derived classes such as Radius
        /// raise Edited through this method.
        /// </summary>
        protected void NotifyEdited()
        {
            Edited?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The points must be assigned before FormatDisplayText runs, because it reads them back
        /// from the line entity.
        /// </summary>
        public virtual void UpdateRuler()
        {
            lineEntity.Points = new[] { StartMap, EndMap };
            lineEntity.Text = FormatDisplayText();
            lineEntity.Render();

            // The handles are created only on the first call; later calls just move and redraw
            // them.
            EnsureHandles();
            startHandle.Origin = StartMap;
            startHandle.Render();
            endHandle.Origin = EndMap;
            endHandle.Render();
        }

        #endregion

        #region Fields
        /// <summary>
        /// Shared by all rulers and built when the first handle is created.
        /// </summary>
        private static readonly Lazy<Geometry> HandleGeometry = new Lazy<Geometry>(() => GeometrySymbol.CreateCrossInCircle(12));

        private readonly MapPolylineEntity lineEntity;
        /// <summary>
        /// Null until the first UpdateRuler, which is why DoDelete and Dispose check before
        /// removing.
        /// </summary>
        private Handle startHandle;
        private Handle endHandle;
        #endregion

        #region Construction
        public Ruler(ToolsLayer toolsLayer)
        {
            ToolsLayer = toolsLayer;
            var brush = InteractionExtensions.GetContrastingBrush(toolsLayer.Map);
            lineEntity = new MapPolylineEntity(toolsLayer.Map)
            {
                Stroke = brush,
                TextPosition = PositionOrigin.Center,
                TextPositionOnLine = 0.5,
                EmSize = 14,
                MinimumScale = 0,
                TextMinimumScale = 0,
                Foreground = brush,
                ISelectable = this,
                ShouldReduce = false
            };
            // The line is on the layer from construction, but it only gets points when UpdateRuler
            // runs.
            toolsLayer.AddVisual(lineEntity);
        }
        #endregion

        #region Properties
        protected ToolsLayer ToolsLayer { get; }
        public Point StartMap { get; set; }
        public Point EndMap { get; set; }

        /// <summary>
        /// Both endpoints in projected real-world coordinates, computed again on each enumeration.
        /// </summary>
        private IEnumerable<Projected2D> RulerCoordinates
        {
            get
            {
                yield return Projection.MapToReal(StartMap).ToProjected2D();
                yield return Projection.MapToReal(EndMap).ToProjected2D();
            }
        }
        #endregion
        #region Protected Methods

        private void EnsureHandles()
        {
            if (startHandle == null)
            {
                // Tag 1 marks the start handle and 2 the end handle; OnHandleTranslated switches
                // on these values.
                startHandle = CreateHandle(StartMap, 1);
                ToolsLayer.AddHandle(startHandle);
            }

            if (endHandle == null)
            {
                endHandle = CreateHandle(EndMap, 2);
                ToolsLayer.AddHandle(endHandle);
            }
        }

        /// <summary>
        /// The label is the distance, a new line, then the bearing, measured from the line's stored
        /// points. A Grid display measures on the projected plane with the suffix 'G'. Any other
        /// display converts to geographic and uses distance and azimuth, with the suffix 'T'.
        /// </summary>
        private string FormatDisplayText()
        {
            var start = Projection.MapToReal(lineEntity.Points[0]).ToProjected2D();
            var end = Projection.MapToReal(lineEntity.Points[1]).ToProjected2D();
            switch (ToolsLayer.Map.RulerUnitDisplayOption)
            {
                // Override always converts the distance to the map's custom ruler unit.
                case RulerUnitDisplayOption.Override:
                    switch (ToolsLayer.Map.CoordinateDisplayType)
                    {
                        case MapCoordinateDisplayType.Grid:
                            var distance = start.DistanceTo(end);
                            var bearing = start.BearingTo(end);
                            return $"{distance.ToUnitType(ToolsLayer.Map.RulerCustomUnit).ToString(Length.DisplayDistanceFormat)}{Environment.NewLine}{bearing.ToDisplayAngleString()} {'G'}";
                        default:
                            var start2 = start.ToGeographic2D();
                            var end2 = end.ToGeographic2D();
                            var distance2 = start2.DistanceTo(end2);
                            var bearing2 = start2.AzimuthTo(end2);
                            return $"{distance2.ToUnitType(ToolsLayer.Map.RulerCustomUnit).ToString(Length.DisplayDistanceFormat)}{Environment.NewLine}{bearing2.ToDisplayAngleString()} {'T'}";
                    }
                // Dynamic keeps the default distance text below the threshold and switches to the
                // custom unit at or above it. With a threshold of 1000, a distance of 400 uses the
                // default text and 1500 uses the custom unit.
                case RulerUnitDisplayOption.Dynamic:
                    switch (ToolsLayer.Map.CoordinateDisplayType)
                    {
                        case MapCoordinateDisplayType.Grid:
                            var distance = start.DistanceTo(end);
                            var bearing = start.BearingTo(end);
                            return distance < ToolsLayer.Map.RulerDynamicThreshold ? $"{distance.ToDistanceString()}{Environment.NewLine}{bearing.ToDisplayAngleString()} {'G'}" : $"{distance.ToUnitType(ToolsLayer.Map.RulerCustomUnit).ToString(Length.DisplayDistanceFormat)}{Environment.NewLine}{bearing.ToDisplayAngleString()} {'G'}";
                        default:
                            var start2 = start.ToGeographic2D();
                            var end2 = end.ToGeographic2D();
                            var distance2 = start2.DistanceTo(end2);
                            var bearing2 = start2.AzimuthTo(end2);
                            return distance2 < ToolsLayer.Map.RulerDynamicThreshold ? $"{distance2.ToDistanceString()}{Environment.NewLine}{bearing2.ToDisplayAngleString()} {'T'}" : $"{distance2.ToUnitType(ToolsLayer.Map.RulerCustomUnit).ToString(Length.DisplayDistanceFormat)}{Environment.NewLine}{bearing2.ToDisplayAngleString()} {'T'}";
                    }
                // Any other option uses only the default distance text.
                default:
                    switch (ToolsLayer.Map.CoordinateDisplayType)
                    {
                        case MapCoordinateDisplayType.Grid:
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
        }
        #endregion

        #region ISelectable Members

        public Projected2D MousePosition { get; set; }

        /// <summary>
        /// A new menu is built on each read, so its copy targets use the current endpoints.
        /// </summary>
        public IMenu ContextMenu
        {
            get
            {
                var menu = new MenuViewModel();
                menu.Add(new MenuItem("Ruler")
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
                // The snapshot is taken when the menu is built, and the clipboard action copies
                // these values.
                var coordinates = RulerCoordinates.ToList();
                var other = new MenuItem("Copy to");

                // The clipboard copy is left out while positions are hidden; other targets remain.
                if (!SecurityViewModel.HidePosition)
                    other.Add(new MenuItem("Clipboard", () => coordinates.CopyToClipboardResult()));

                // Each IAcceptCoordinates service from the IoC container adds its own items for
                // the same coordinates.
                foreach (var menuItem in IoC.GetAll<IAcceptCoordinates>().ToMenuItem(coordinates))
                    other.Add(menuItem);

                return other;
            }
        }

        /// <summary>
        /// Because this is an iterator, DoDelete runs only when the result is enumerated.
        /// </summary>
        private IEnumerable<IResult> Delete()
        {
            DoDelete();
            yield break;
        }
        #endregion

        #region Virtuals

        /// <summary>
        /// Removes each visual that exists, re-renders the layer, then raises Deleted.
        /// </summary>
        protected virtual void DoDelete()
        {
            if (lineEntity != null)
                ToolsLayer.DeleteVisual(lineEntity);
            if (startHandle != null)
                ToolsLayer.DeleteVisual(startHandle);
            if (endHandle != null)
                ToolsLayer.DeleteVisual(endHandle);

            ToolsLayer.Render();

            Deleted?.Invoke(this, EventArgs.Empty);
        }

        private Handle CreateHandle(Point origin, object tag)
        {
            var handle = new Handle(ToolsLayer.Map) { Geometry = HandleGeometry.Value, SupportedGestures = ManipulationModes.Translate, Origin = origin, Tag = tag, MinimumScale = 0 };
            // Ruler handles cannot be removed; the insert options keep their defaults.
            handle.ISelectable = new SelectableHandle(handle) { CanRemove = false };
            handle.TranslatedEvent += OnHandleTranslated;
            return handle;
        }

        /// <summary>
        /// Expects the Tag to be a boxed int set by EnsureHandles. Any value other than 1 or 2
        /// returns without redrawing or raising Edited.
        /// </summary>
        protected virtual void OnHandleTranslated(object sender, EventArgs e)
        {
            var handle = sender as Handle;
            if (handle == null)
                return;

            switch ((int)(handle.Tag))
            {
                case 1:
                    var newLocation1 = new Point(StartMap.X + handle.DeltaX, StartMap.Y + handle.DeltaY);
                    // The start point snaps on its own to the layer's length unit, and the end
                    // point stays where it is.
                    StartMap = newLocation1.SnapToMapUnit(ToolsLayer.LengthSnapUnit);
                    // The handle is placed on the snapped point rather than the raw drag position,
                    // and its drag offset is cleared.
                    handle.Origin = StartMap;
                    handle.ClearDelta();
                    break;
                case 2:
                    var newLocation2 = new Point(EndMap.X + handle.DeltaX, EndMap.Y + handle.DeltaY);
                    // The end point snaps relative to the start by both angle and length, so the
                    // bearing and distance land on snapped values.
                    EndMap = StartMap.SnapToAngleAndLength(newLocation2, ToolsLayer.AngleSnapUnit, ToolsLayer.LengthSnapUnit);
                    handle.Origin = EndMap;
                    handle.ClearDelta();
                    break;
                default:
                    return;
            }
            UpdateRuler();
            Edited?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Implementation of ICommander

        /// <summary>
        /// Removes the visuals as DoDelete does, but does not re-render the layer or raise Deleted.
        /// </summary>
        public virtual void Dispose()
        {
            if (lineEntity != null)
                ToolsLayer.DeleteVisual(lineEntity);

            if (startHandle != null)
                ToolsLayer.DeleteVisual(startHandle);

            if (endHandle != null)
                ToolsLayer.DeleteVisual(endHandle);
        }
        #endregion
    }
}
