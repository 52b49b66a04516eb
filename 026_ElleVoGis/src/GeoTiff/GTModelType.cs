/*
 * Lists the GeoTIFF model types as unsigned 16-bit codes, where 32767 marks user-defined.
 */
namespace ElleVo.Gis.GeoTiff
{
    public enum GTModelType : ushort
    {
        Undefined = 0,
        Projected2D = 1,
        Geographic2D = 2,
        Geocentric = 3,
        UserDefined = 32767
    }
}
