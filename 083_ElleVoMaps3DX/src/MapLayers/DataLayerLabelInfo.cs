/*
 * Holds a label's text and its 3D location as read-only values that only the constructor sets.
 */
using Point3D = System.Windows.Media.Media3D.Point3D;
#pragma warning disable CS8618

namespace ElleVo.Maps3DX.MapLayers;

public class DataLayerLabelInfo
{
    public DataLayerLabelInfo(string text, Point3D location)
    {
        Text = text;
        Location = location;
    }

    public string Text { get; }

    public Point3D Location { get; }
}
