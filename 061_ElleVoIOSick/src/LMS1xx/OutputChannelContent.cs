/*
 * Content kinds for an output channel: two distance and two RSSI values.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    enum OutputChannelContent
    {
        DIST1 = 0,
        RSSI1 = 1,
        DIST2 = 2,
        RSSI2 = 3
    }
}
