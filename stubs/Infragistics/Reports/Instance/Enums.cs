// Stand-in for Infragistics: text and line styles of report items.
namespace Infragistics.Reports.Instance;

public enum VerticalAlign
{
    Top,
    Center,
    Middle = Center,
    Bottom,
}

public enum TextAlign
{
    Left,
    Center,
    Right,
}

public enum LineStyle
{
    Solid,
    Dash,
    DashDot,
    DashDotDot,
    Dot,
}
