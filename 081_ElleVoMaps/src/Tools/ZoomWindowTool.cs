/*
 * Lets the user drag a rectangle on the viewport and then zooms the map to it. A left press
 * captures the mouse and starts a rubber-band rectangle in world coordinates, each move stretches
 * its second corner, and release removes it and calls ZoomWindow with both screen corners
 * converted to world points. CancelCurrentOperation drops the rectangle and corners at any stage.
 */
using System.Windows;
using System.Windows.Input;

namespace ElleVo.Maps.Tools
{
    internal class ZoomWindowTool : Tool
    {
        public ZoomWindowTool(ToolsLayer toolsLayer) : base(toolsLayer)
        {
            DisplayName = "Zoom Window";
        }

        public override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            // Capture keeps move and release events coming to the viewport when the pointer leaves
            // it mid-drag.
            MapViewport.CaptureMouse();
            corner1 = e.GetPosition(MapViewport);

            var pt = MapViewport.Map.ScreenToWorld(corner1.Value);

            // Both corners start at the pressed point, so the rectangle has zero size until the
            // first move.
            zoomRectangle = new MapRectangleEntity(MapViewport.Map, topLeft: null, bottomRight: null)
            {
                Stroke = this.MapViewport.Map.GetContrastingBrush(),
                MapCorner1 = pt,
                MapCorner2 = pt
            };

            MapViewport.ToolsLayer.AddVisual(zoomRectangle);

            e.Handled = true;
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (!MapViewport.IsMouseCaptured)
                return;

            if (zoomRectangle == null)
                return;

            corner2 = e.GetPosition(MapViewport);
            zoomRectangle.MapCorner2 = MapViewport.Map.ScreenToWorld(corner2.Value);
            zoomRectangle.Render();
        }

        public override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Released)
                return;

            MapViewport.ReleaseMouseCapture();
            MapViewport.ToolsLayer.DeleteVisual(zoomRectangle);

            // A click with no move leaves corner2 null, so no zoom happens; Rect accepts its two
            // points in any order, so a drag toward the upper left works as well.
            if (corner1.HasValue && corner2.HasValue)
            {
                var pt1 = MapViewport.Map.ScreenToWorld(corner1.Value);
                var pt2 = MapViewport.Map.ScreenToWorld(corner2.Value);

                var box = new Rect(pt1, pt2);

                MapViewport.Map.ZoomWindow(box);
            }

            corner1 = null;
            corner2 = null;

            e.Handled = true;
        }

        public override void CancelCurrentOperation()
        {
            MapViewport.ReleaseMouseCapture();
            MapViewport.ToolsLayer.DeleteVisual(zoomRectangle);
            zoomRectangle = null;

            corner1 = null;
            corner2 = null;

            base.CancelCurrentOperation();
        }

        /// <summary>
        /// Corners are kept in screen pixels and converted to world points only at release.
        /// </summary>
        private System.Windows.Point? corner1;
        private System.Windows.Point? corner2;
        private MapRectangleEntity zoomRectangle;
    }
}
