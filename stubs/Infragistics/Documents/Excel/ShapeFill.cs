// Stand-in for Infragistics: the fill of a shape.
namespace Infragistics.Documents.Excel;

public class ShapeFill
{
    protected ShapeFill(System.Drawing.Color color)
    {
        Color = color;
    }

    public System.Drawing.Color Color { get; }

    public static ShapeFill FromColor(System.Drawing.Color color) => new ShapeFill(color);
}
