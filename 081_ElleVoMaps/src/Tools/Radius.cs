/*
 * Draws a circle on top of a ruler. The inherited line and its two handles run from the centre
 * (StartMap) to a point on the rim (EndMap). An added ellipse entity with equal semi-axes draws
 * the circle. Dragging the centre handle moves the whole shape, and dragging the rim handle
 * changes the radius.
 */
using System;
using System.Windows;
using ElleVo.Common;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps.Tools
{
    internal class Radius : Ruler
    {
        private readonly MapEllipseEntity ellipseEntity;

        public Radius(ToolsLayer toolsLayer) : base(toolsLayer)
        {
            var brush = InteractionExtensions.GetContrastingBrush(toolsLayer.Map);
            ellipseEntity = new MapEllipseEntity(toolsLayer.Map) { Stroke = brush, MinimumScale = 0 };
            toolsLayer.AddVisual(ellipseEntity);
        }

        /// <summary>
        /// The radius is the map-space distance between the two points: start (0,0) and end (3,4)
        /// give semi-axes of 5. The ellipse is drawn before the base redraws the line and handles.
        /// </summary>
        public override void UpdateRuler()
        {
            ellipseEntity.Centre = StartMap;
            var size = StartMap.DistanceTo(EndMap);
            ellipseEntity.SemiMajorAxis = size;
            ellipseEntity.SemiMinorAxis = size;
            ellipseEntity.Render();

            base.UpdateRuler();
        }

        protected override void OnHandleTranslated(object sender, EventArgs e)
        {
            var handle = sender as Handle;
            if (handle == null)
                return;
            // the ellipse has to move with the handle
            int tag = (int)(handle.Tag);
            // Tag 1 is the centre handle: both points shift by the same drag offset, so the radius
            // stays the same. Tag 2 moves only the rim point.
            switch (tag)
            {
                case 1:
                    StartMap = new Point(StartMap.X + handle.DeltaX, StartMap.Y + handle.DeltaY);
                    EndMap = new Point(EndMap.X + handle.DeltaX, EndMap.Y + handle.DeltaY);
                    handle.Origin = StartMap;
                    handle.ClearDelta();
                    break;
                case 2:
                    EndMap = new Point(EndMap.X + handle.DeltaX, EndMap.Y + handle.DeltaY);
                    handle.Origin = EndMap;
                    handle.ClearDelta();
                    break;
                default:
                    return;
            }
            UpdateRuler();
            NotifyEdited();
        }

        /// <summary>
        /// The ellipse is removed first, because base DoDelete re-renders the layer and raises
        /// Deleted.
        /// </summary>
        protected override void DoDelete()
        {   
            ToolsLayer.DeleteVisual(ellipseEntity);
            base.DoDelete();
        }

        public override void Dispose()
        {
            if (ellipseEntity != null)
                ToolsLayer.DeleteVisual(ellipseEntity);
            base.Dispose();
        }
    }
}
