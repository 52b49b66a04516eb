/*
 * Builds a polyline of map points from left-button presses and drags. Each press converts the
 * cursor to world coordinates and snaps it to the grid while Ctrl is held. It then appends the
 * point to one PolyLine, which is created on the first valid press. Dragging with the button held
 * replaces the last point with a position snapped in angle and length against the current last
 * point. The press takes mouse capture and button-up releases it, so moves only edit while a press
 * is in progress. Clear disposes the polyline so the next press starts a new one.
 */
using System.Linq;
using System.Windows.Input;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps.Tools
{
    class MultiPointTool : Tool
    {
        /// <summary>
        /// Null until the first valid press, then reused by every later press, so all points go
        /// into one polyline until Clear.
        /// </summary>
        private PolyLine multiPoint;

        public MultiPointTool(ToolsLayer toolsLayer)
            : base(toolsLayer)
        {
            DisplayName = "Multi-Point";
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            MapViewport.CaptureMouse();

            var viewportPosition = e.GetPosition(MapViewport);
            var mapPosition = MapViewport.Map.ScreenToWorld(viewportPosition);
            // Snapping applies only while a Ctrl key is down; otherwise the world position passes
            // through unchanged.
            mapPosition = mapPosition.SnapToMapUnit(ToolsLayer.LengthSnapUnit);

            // Capture was already taken above, so an invalid position must give it back before
            // leaving.
            if (!mapPosition.IsValid())
            {
                MapViewport.ReleaseMouseCapture();
                return;
            }

            if (multiPoint == null)
                multiPoint = new PolyLine(MapViewport.ToolsLayer);

            multiPoint.AddPoint(mapPosition);

            e.Handled = true;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            // Requires the capture taken by the press; after button-up, moves no longer edit the
            // polyline.
            if (!MapViewport.IsMouseCaptured)
                return;

            if (multiPoint == null)
                return;

            var viewportPosition = e.GetPosition(MapViewport);
            var mapPosition = MapViewport.Map.ScreenToWorld(viewportPosition);

            // With Ctrl held, the new position is rounded to angle and length steps measured from
            // the current last point; without Ctrl the raw world position is used.
            var snappedMapPosition = multiPoint.MapPoints.Last().Point.SnapToAngleAndLength(
                mapPosition, ToolsLayer.AngleSnapUnit, ToolsLayer.LengthSnapUnit);
            multiPoint.ReplaceLastPoint(snappedMapPosition);
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (!MapViewport.IsMouseCaptured)
                return;

            MapViewport.ReleaseMouseCapture();
            e.Handled = true;
        }

        public override void CancelCurrentOperation()
        {
            multiPoint?.CancelCurrentOperation();

            base.CancelCurrentOperation();
        }

        public override void HandleUnselected()
        {
        }

        public override void Clear()
        {
            // Nulling after disposal makes the next press create a fresh polyline.
            multiPoint?.Dispose();
            multiPoint = null;
        }
    }
}
