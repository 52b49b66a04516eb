/*
 * Pans the map by dragging. A press records the screen anchor and swaps in the hand cursor. Each
 * captured move shifts the map center by the world-space distance between the anchor and the
 * pointer. Release or cancel restores the saved cursor and drops the anchor.
 */
using System.Windows;
using System.Windows.Input;

namespace ElleVo.Maps.Tools;

internal class PanTool : Tool
{
    private const double PanTolerance = 5;
    private Cursor previousCursor;
    private Point? mouse;
    private Point? anchorMouse;

    public PanTool(ToolsLayer toolsLayer) : base(toolsLayer)
    {
        ToolCursor = Cursors.Hand;
        DisplayName = "Pan";
    }

    private void ProcessPan()
    {
        if (!mouse.HasValue || !anchorMouse.HasValue) return;
        var anchorMap = MapViewport.Map.ScreenToWorld(anchorMouse.Value);
        var delta = MapViewport.Map.ScreenToWorld(mouse.Value) - anchorMap;
        // Moves shorter than PanTolerance divided by ActualScale are skipped, so at scale 2 the
        // threshold is 2.5 world units. The anchor only advances after a real move, so small steps
        // add up until together they pass the threshold.
        if (delta.Length < PanTolerance / MapViewport.Map.ActualScale) return;
        MapViewport.Map.MoveCenter(delta.X, delta.Y);
        anchorMouse = mouse;
    }

    public override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);
        previousCursor = MapViewport.Cursor;
        MapViewport.Cursor = ToolCursor;
        anchorMouse = e.GetPosition(MapViewport);
        e.Handled = true;
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        if (!MapViewport.IsMouseCaptured) return;
        mouse = e.GetPosition(MapViewport);
        ProcessPan();
    }

    public override void OnMouseUp(MouseButtonEventArgs e)
    {
        base.OnMouseUp(e);
        MapViewport.Cursor = previousCursor;
        anchorMouse = null;
        e.Handled = true;
    }

    public override void HandleViewportLostMouseCapture()
    {
        MapViewport.Cursor = previousCursor;
    }

    public override void CancelCurrentOperation()
    {
        MapViewport.Cursor = previousCursor;
        MapViewport.ReleaseMouseCapture();
        anchorMouse = null;
    }
}
