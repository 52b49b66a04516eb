/*
 * Draws one local ruler by pressing at its start and dragging to its end. A valid press disposes
 * any earlier ruler and starts a new one whose ends both sit at the grid-snapped press point.
 * Moves with capture held set the end point and redraw it; while Ctrl is held the end is snapped
 * to angle and length steps from the fixed start. The ruler survives deselection and is removed by
 * Clear.
 */
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps.Tools
{
    internal class SingleRulerTool : Tool
    {
        private Ruler ruler;

        public SingleRulerTool(ToolsLayer toolsLayer)
            : base(toolsLayer)
        {
            DisplayName = "Ruler";
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            MapViewport.CaptureMouse();

            var viewportPosition = e.GetPosition(MapViewport);
            var mapPosition = MapViewport.Map.ScreenToWorld(viewportPosition);
            mapPosition = mapPosition.SnapToMapUnit(ToolsLayer.LengthSnapUnit);

            // The press already took capture, so an invalid position gives it back before
            // returning.
            if (!mapPosition.IsValid())
            {
                MapViewport.ReleaseMouseCapture();
                return;
            }

            ruler?.Dispose();
            // Both ends start at the press point, so the ruler has zero length until the first
            // move; UpdateRuler is first called from OnMouseMove.
            ruler = new Ruler(MapViewport.ToolsLayer)
            {
                StartMap = mapPosition,
                EndMap = mapPosition
            };

            e.Handled = true;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (!MapViewport.IsMouseCaptured)
                return;

            if (ruler == null)
                return;

            var viewportPosition = e.GetPosition(MapViewport);
            var mapPosition = MapViewport.Map.ScreenToWorld(viewportPosition);

            // With Ctrl held and snap units of 5, a drag of (10, 9) from the start ends 15 units
            // away at 40 degrees; without Ctrl the raw position is used.
            var snappedMapPosition = ruler.StartMap.SnapToAngleAndLength(
                mapPosition, ToolsLayer.AngleSnapUnit, ToolsLayer.LengthSnapUnit);

            ruler.EndMap = snappedMapPosition;
            // Redraws after each end-point change so the ruler follows the drag.
            ruler.UpdateRuler();
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (!MapViewport.IsMouseCaptured)
                return;

            MapViewport.ReleaseMouseCapture();
            e.Handled = true;
        }

        public override void HandleUnselected()
        {
        }

        public override void Clear()
        {
            // Nulling the field stops later moves from editing the disposed ruler until a new
            // press.
            ruler?.Dispose();
            ruler = null;
        }
    }
}
