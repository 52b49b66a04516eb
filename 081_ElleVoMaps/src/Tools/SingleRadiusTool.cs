/*
 * Draws one local radius by pressing at its start and dragging. A valid press disposes any earlier
 * radius and starts a new one at the grid-snapped position. Moves with capture held set its end
 * point and redraw it; while Ctrl is held the end is snapped to angle and length steps from the
 * start. The radius is not shared and stays when the tool is deselected, and Clear removes it.
 */
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps.Tools
{
    internal class SingleRadiusTool : Tool
    {
        private Radius ruler;

        public SingleRadiusTool(ToolsLayer toolsLayer)
            : base(toolsLayer)
        {
            DisplayName = "Radius";
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            MapViewport.CaptureMouse();

            var viewportPosition = e.GetPosition(MapViewport);
            var mapPosition = MapViewport.Map.ScreenToWorld(viewportPosition);
            mapPosition = mapPosition.SnapToMapUnit(ToolsLayer.LengthSnapUnit);

            // Capture is held at this point, so an invalid position releases it before returning.
            if (!mapPosition.IsValid())
            {
                MapViewport.ReleaseMouseCapture();
                return;
            }

            ruler?.Dispose();
            // Only StartMap is set and UpdateRuler is not called here; the first drag move sets
            // EndMap and calls it.
            ruler = new Radius(MapViewport.ToolsLayer)
            {
                StartMap = mapPosition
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

            // Snapping is measured from the fixed start: with Ctrl held and both snap units 5, a
            // drag of (10, 9) ends 15 units away at 40 degrees.
            var snappedMapPosition = ruler.StartMap.SnapToAngleAndLength(
                mapPosition, ToolsLayer.AngleSnapUnit, ToolsLayer.LengthSnapUnit);

            ruler.EndMap = snappedMapPosition;
            ruler.UpdateRuler();
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (!MapViewport.IsMouseCaptured)
                return;

            MapViewport.ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// Deselecting keeps the drawn radius on the layer.
        /// </summary>
        public override void HandleUnselected()
        {
        }

        /// <summary>
        /// After this, moves do nothing until a press creates a new radius.
        /// </summary>
        public override void Clear()
        {
            ruler?.Dispose();
            ruler = null;
        }
    }
}
