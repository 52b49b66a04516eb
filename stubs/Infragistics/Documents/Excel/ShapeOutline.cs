// Stand-in for Infragistics: the outline of a shape.
namespace Infragistics.Documents.Excel;

public class ShapeOutline
{
    protected ShapeOutline(System.Drawing.Color color)
    {
        Color = color;
    }

    public System.Drawing.Color Color { get; }

    public static ShapeOutline FromColor(System.Drawing.Color color) => new ShapeOutline(color);
}
