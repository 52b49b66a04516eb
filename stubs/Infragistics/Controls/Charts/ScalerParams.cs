// Stand-in for Infragistics: the window (unit rectangle of the visible part) and viewport (pixels) an axis scales against.
using System.Windows;

namespace Infragistics.Controls.Charts;

public class ScalerParams
{
    public ScalerParams(Rect windowRect, Rect viewportRect, bool isInverted)
    {
        WindowRect = windowRect;
        ViewportRect = viewportRect;
        IsInverted = isInverted;
    }

    public Rect WindowRect { get; set; }

    public Rect ViewportRect { get; set; }

    public bool IsInverted { get; set; }
}
