/*
 * Lets the user drag out any number of distance rulers on the map. A left press creates a Ruler at
 * the snapped world point and tracks it. Each move while captured snaps its end to the angle and
 * length units and redraws it, and release ends the drag. Deleted rulers leave the list, and Clear
 * disposes the rest.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Extensions;
using Point = System.Windows.Point;


namespace ElleVo.Maps.Tools;

internal class MultiRulerTool : Tool
{
    private readonly List<Ruler> rulers = [];
    private Ruler ruler;

    public MultiRulerTool(ToolsLayer toolsLayer) : base(toolsLayer)
    {
        DisplayName = "Multi-Ruler";
    }

    /// <summary>
    /// Removes the ruler only from the tracked list, and the ruler field, which may hold the same
    /// object, is left as it is.
    /// </summary>
    private void OnRulerDeleted(object sender, EventArgs e)
    {
        if (sender is not Ruler) return;
        var ruler = sender as Ruler;
        rulers.Remove(ruler);
    }

    public override void OnMouseDown(MouseButtonEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed) return;
        // Capture is taken before the validity check and released again on an invalid point.
        MapViewport.CaptureMouse();
        var screenPoint = e.GetPosition(MapViewport);
        var startPoint = MapViewport.Map.ScreenToWorld(screenPoint);
        startPoint = startPoint.SnapToMapUnit(ToolsLayer.LengthSnapUnit);
        if (!startPoint.IsValid()) { ruler = null; MapViewport.ReleaseMouseCapture(); return; }
        ruler = new Ruler(MapViewport.ToolsLayer) { StartMap = startPoint };
        ruler.Deleted += OnRulerDeleted;
        rulers.Add(ruler);
        e.Handled = true;
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed) return;
        if (!MapViewport.IsMouseCaptured) return;
        // The field is null after an invalid press, so moves are ignored until a valid press
        // starts a new ruler.
        if (ruler == null) return;
        var screenPoint = MapViewport.Map.ScreenToWorld(e.GetPosition(MapViewport));
        ruler.EndMap = ruler.StartMap.SnapToAngleAndLength(screenPoint, ToolsLayer.AngleSnapUnit,
            ToolsLayer.LengthSnapUnit);
        ruler.UpdateRuler();
    }

    public override void OnMouseUp(MouseButtonEventArgs e)
    {
        // Without capture there is no drag in progress, so the release is left unhandled for other
        // handlers.
        if (!MapViewport.IsMouseCaptured) return;
        MapViewport.ReleaseMouseCapture();
        e.Handled = true;
    }

    public override void HandleUnselected()
    {
    }

    public override void Clear()
    {
        rulers.ForEach(i => i.Dispose());
        rulers.Clear();
    }
}
