/*
 * Flags, where Both equals Server | Broadcast.
 */
namespace ElleVo.TimeSync.Models.SntpServer;

[Flags]
enum SntpServerMode
{
    None = 0,
    Server = 1,
    Broadcast = 2,
    Both = 3
}
