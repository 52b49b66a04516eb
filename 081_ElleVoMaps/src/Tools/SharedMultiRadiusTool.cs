/*
 * Draws radius overlays that are shared through the injected SharedTools. A left press creates a
 * zero-length SharedRadius at the snapped point and registers it both locally and with
 * SharedTools. Captured moves snap its end by angle and length and call NotifyChanged, and release
 * ends the drag. A Deleted radius is unhooked and dropped from the local list only. Clear removes
 * every tracked radius from SharedTools.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Extensions;
using Point = System.Windows.Point;


namespace ElleVo.Maps.Tools;

internal class SharedMultiRadiusTool : Tool
{
    private readonly List<SharedRadius> radii = [];
    private readonly SharedTools sharedTools;
    private SharedRadius radius;

    [ImportingConstructor]
    public SharedMultiRadiusTool(SharedTools sharedTools)
        : base(null)
    {
        // The base receives null for its tools layer, and MEF builds the instance through this
        // importing constructor.
        this.sharedTools = sharedTools;
        DisplayName = "Shared Radius";
    }

    private void OnRadiusDeleted(object sender, EventArgs e)
    {
        if (sender is not SharedRadius ruler) return;

        ruler.Deleted -= OnRadiusDeleted;
        radii.Remove(ruler);
    }

    public override void OnMouseDown(MouseButtonEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed) return;
        MapViewport.CaptureMouse();
        var screenPoint = e.GetPosition(MapViewport);
        var anchorMap = MapViewport.Map.ScreenToWorld(screenPoint);
        anchorMap = anchorMap.SnapToMapUnit(ToolsLayer.LengthSnapUnit);
        if (!anchorMap.IsValid()) { radius = null; MapViewport.ReleaseMouseCapture(); return; }

        // Start and end coincide, so the radius has a defined zero length before the first move.
        radius = new SharedRadius { StartMap = anchorMap, EndMap = anchorMap };
        radius.Deleted += OnRadiusDeleted;
        radii.Add(radius);
        sharedTools.AddRadius(radius);
        e.Handled = true;
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed) return;
        if (!MapViewport.IsMouseCaptured) return;
        if (radius == null) return;
        var end = MapViewport.Map.ScreenToWorld(e.GetPosition(MapViewport));
        radius.EndMap = radius.StartMap.SnapToAngleAndLength(end, ToolsLayer.AngleSnapUnit, ToolsLayer.LengthSnapUnit);
        radius.NotifyChanged();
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
        for (var i = radii.Count - 1; i >= 0; --i)
        {
            // The handler is unhooked before removal, so any Deleted raised during removal does
            // not touch the list being walked.
            radii[i].Deleted -= OnRadiusDeleted;
            sharedTools.RemoveRadius(radii[i]);
        }

        radii.Clear();
    }
}
