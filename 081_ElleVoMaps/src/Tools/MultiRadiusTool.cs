/*
 * Lets the user drag out any number of radius overlays on the map, and keeps each one until Clear.
 * A left press snaps the world point and starts a new Radius. Moves made while the mouse is
 * captured set its snapped end and redraw it, and release frees the capture. A Radius that raises
 * Deleted drops out of the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Extensions;


namespace ElleVo.Maps.Tools;

internal class MultiRadiusTool : Tool
{
    private readonly List<Radius> rulers = [];
    private Point anchorMap;
    private Radius radius;

    public MultiRadiusTool(ToolsLayer toolsLayer) : base(toolsLayer)
    {
        DisplayName = "Multi-Radius";
    }

    public override void OnMouseDown(MouseButtonEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed) return;
        MapViewport.CaptureMouse();
        var screenPoint = e.GetPosition(MapViewport);
        anchorMap = MapViewport.Map.ScreenToWorld(screenPoint);
        anchorMap = anchorMap.SnapToMapUnit(ToolsLayer.LengthSnapUnit);
        // An invalid snapped point clears the current radius, so later moves do nothing, and gives
        // the capture back.
        if (!anchorMap.IsValid()) { radius = null; MapViewport.ReleaseMouseCapture(); return; }
        radius = new Radius(MapViewport.ToolsLayer) { StartMap = anchorMap };
        radius.Deleted += OnRulerDeleted;
        rulers.Add(radius);
        e.Handled = true;
    }

    private void OnRulerDeleted(object sender, EventArgs e)
    {
        if (sender is not Radius) return;
        var ruler = sender as Radius;
        rulers.Remove(ruler);
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed) return;
        if (!MapViewport.IsMouseCaptured) return;
        if (radius == null) return;
        var end = MapViewport.Map.ScreenToWorld(e.GetPosition(MapViewport));
        // The end is snapped relative to the start by both the angle unit and the length unit.
        radius.EndMap = radius.StartMap.SnapToAngleAndLength(end, ToolsLayer.AngleSnapUnit, ToolsLayer.LengthSnapUnit);
        radius.UpdateRuler();
    }

    public override void OnMouseUp(MouseButtonEventArgs e)
    {
        if (!MapViewport.IsMouseCaptured) return;
        MapViewport.ReleaseMouseCapture();
        e.Handled = true;
    }

    public override void HandleUnselected()
    {
    }

    public override void Clear()
    {
        // Disposes every overlay still tracked, then empties the list.
        rulers.ForEach(i => { i.Dispose(); });
        rulers.Clear();
    }
}
