/*
 * Categories of data; None is the last member, so its value is eight, not zero.
 */
namespace ElleVo.Common.Interfaces
{
    public enum DataCategory
    {
        Acoustic,
        Metrology,
        Attitude,
        Depth,
        Profile,
        Structure, 
        Tripod, 
        Beacon, 
        None
    }
}
