/*
 * Data rates as hertz values, and field indices plus expected count for a split line.
 */
namespace ElleVo.IO.ValeportSV.Model803.Models
{
    public enum DataRate
    {
        Hz1 = 1,
        Hz2 = 2,
        Hz4 = 4,
        Hz8 = 8,
        Hz16 = 16
    }

    public enum Fields : int
    {
        SpeedX = 0,
        SpeedY = 1,
        ExpectedLength = 2,
    }
}
