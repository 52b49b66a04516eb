namespace ElleVo.Backgrounds.Readers
{
    /// <summary>
    /// The shape types of a shape file that ShapeFileReader reads (numbered as in the file).
    /// </summary>
    public enum ShapeType
    {
        Point = 1,
        PolyLine = 3,
        Polygon = 5,
        PointZ = 11,
        PolyLineZ = 13,
    }
}
