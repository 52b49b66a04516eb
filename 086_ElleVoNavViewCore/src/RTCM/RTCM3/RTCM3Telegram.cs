/*
 * Empty RTCM 3 telegram type with only a parameterless constructor.
 */
namespace ElleVo.NavViewCore.RTCM.RTCM3
{
    public class RTCM3Telegram
    {
        public RTCM3Telegram() {
        }
    }
}
