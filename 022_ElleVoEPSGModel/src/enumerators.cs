/*
 * Enumerations that the EPSG model uses to classify axis directions, coordinate operations,
 * reference-system kinds, datum types and unit kinds.
 */
namespace ElleVo.EPSGModel
{
    /// <summary>
    /// Here North is the first member, so a default or zero value means North, while every other
    /// enum in this file starts with Unknown.
    /// </summary>
    public enum CoordinateAxisOrientations
    {
        North,
        South,
        East,
        West,
        Up,
        Down,
        NotImplemented
    }

    public enum CoordinateOperationType
    {
        Unknown,
        Conversion,
        Transformation,
        ConcatenatedOperation
    }

    public enum CoordinateReferenceSystemKind
    {
        Unknown,
        Projected,
        Geocentric,
        Geographic2D,
        Geographic3D,
        Compound,
        Engineering,
        Vertical
    }

    public enum DatumType
    {
        Unknown,
        Geodetic,
        Vertical,
        Engineering
    }

    /// <summary>
    /// The UomType property of epsg_unitofmeasure never returns Integer, because it maps only four
    /// type strings.
    /// </summary>
    public enum UomTypes
    {
        Unknown,
        Length,
        Angle,
        Scale,
        Time,
        Integer,
    }
}
