/*
 * Places one point per left press. Each press disposes the previous point and draws a new one at
 * the cursor, snapped to the grid while Ctrl is held. Deselecting or clearing the tool removes the
 * point.
 */
using System.Windows.Input;

namespace ElleVo.Maps.Tools
{
    internal class SinglePointTool : Tool
    {
        private SinglePoint singlePoint;

        public SinglePointTool(ToolsLayer toolsLayer)
            : base(toolsLayer)
        {
            DisplayName = "Point";
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            // There is no OnMouseUp override, so the base Tool releases this capture on button-up.
            MapViewport.CaptureMouse();

            var viewportPosition = e.GetPosition(MapViewport);
            var mapPosition = MapViewport.Map.ScreenToWorld(viewportPosition);
            mapPosition = mapPosition.SnapToMapUnit(ToolsLayer.LengthSnapUnit);

            // Disposing first removes the old symbol and clears the coordinate display before the
            // new point shows its own.
            singlePoint?.Dispose();

            singlePoint = new SinglePoint(MapViewport.ToolsLayer)
            {
                MapPoint = mapPosition
            };
            // Without this call the new symbol is neither positioned nor drawn.
            singlePoint.UpdatePoint();

            e.Handled = true;
        }

        public override void CancelCurrentOperation()
        {
            singlePoint?.CancelCurrentOperation();

            base.CancelCurrentOperation();
        }

        public override void HandleUnselected()
        {
            singlePoint?.Dispose();
            singlePoint = null;
        }

        public override void Clear()
        {
            singlePoint?.Dispose();
            singlePoint = null;
        }
    }
}
