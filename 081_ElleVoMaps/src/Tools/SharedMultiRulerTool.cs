/*
 * Draws rulers that are shared through the injected SharedTools. A left press creates a
 * zero-length SharedRuler at the snapped point and registers it both locally and with SharedTools.
 * Captured moves snap its end by angle and length and call NotifyChanged, and release ends the
 * drag. A Deleted ruler is unhooked and removed from the local list only. Clear unhooks every
 * tracked ruler, removes it from SharedTools, then empties the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using ElleVo.Common.Extensions;
using Point = System.Windows.Point;


namespace ElleVo.Maps.Tools;

internal class SharedMultiRulerTool : Tool
{
    private readonly List<SharedRuler> rulers = [];
    private readonly SharedTools sharedTools;
    private SharedRuler ruler;

    [ImportingConstructor]
    public SharedMultiRulerTool(SharedTools sharedTools)
        : base(null)
    {
        this.sharedTools = sharedTools;
        DisplayName = "Shared Ruler";
    }

    private void OnRulerDeleted(object sender, EventArgs e)
    {
        // The pattern match ignores any other sender and gives a typed local that shadows the
        // field.
        if (sender is not SharedRuler ruler) return;

        ruler.Deleted -= OnRulerDeleted;
        rulers.Remove(ruler);
    }

    public override void OnMouseDown(MouseButtonEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed) return;
        MapViewport.CaptureMouse();
        var screenPoint = e.GetPosition(MapViewport);
        var startPoint = MapViewport.Map.ScreenToWorld(screenPoint);
        startPoint = startPoint.SnapToMapUnit(ToolsLayer.LengthSnapUnit);
        // An invalid snapped point leaves no active ruler, so the following moves are ignored, and
        // the capture is released.
        if (!startPoint.IsValid()) { ruler = null; MapViewport.ReleaseMouseCapture(); return; }

        ruler = new SharedRuler { StartMap = startPoint, EndMap = startPoint };
        ruler.Deleted += OnRulerDeleted;
        rulers.Add(ruler);
        sharedTools.AddRuler(ruler);
        e.Handled = true;
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        if (e.LeftButton != MouseButtonState.Pressed) return;
        if (!MapViewport.IsMouseCaptured) return;
        if (ruler == null) return;
        var end = MapViewport.Map.ScreenToWorld(e.GetPosition(MapViewport));
        ruler.EndMap = ruler.StartMap.SnapToAngleAndLength(end, ToolsLayer.AngleSnapUnit, ToolsLayer.LengthSnapUnit);
        ruler.NotifyChanged();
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
        for (var i = rulers.Count - 1; i >= 0; --i)
        {
            // Unhooking first means a Deleted raised while SharedTools removes the ruler cannot
            // change the list during the loop.
            rulers[i].Deleted -= OnRulerDeleted;
            sharedTools.RemoveRuler(rulers[i]);
        }

        rulers.Clear();
    }
}
