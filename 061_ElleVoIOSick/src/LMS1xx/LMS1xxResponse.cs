/*
 * Common base for replies, adding nothing to LMS1xxTelegram's helpers.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    class LMS1xxResponse : LMS1xxTelegram
    {
    }
}
