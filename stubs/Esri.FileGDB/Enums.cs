// Stand-in for Esri.FileGDB: the field, geometry and row-instance enumerations.
namespace Esri.FileGDB
{
    public enum FieldType
    {
        SmallInteger,
        Integer,
        Single,
        Double,
        String,
        Date,
        OID,
        Geometry,
        Blob,
        Raster,
        GUID,
        GlobalID,
        XML,
    }

    /// <summary>
    /// Geometry types, numbered as the Esri shape types.
    /// </summary>
    public enum GeometryType
    {
        Null = 0,
        Point = 1,
        Polyline = 3,
        Polygon = 4,
        Multipoint = 8,
    }

    /// <summary>
    /// Recycle reuses one Row object for every row of a search.
    /// </summary>
    public enum RowInstance
    {
        Recycle,
    }
}
