/*
 * Ordinals 0 to 7 match NTP mode numbers, so Client is 3, Server 4 and Broadcast 5.
 */
namespace ElleVo.TimeSync.Models.SntpServer;

public enum NtpMode
{
    None,
    SymmetricActive,
    SymmetricPassive,
    Client,
    Server,
    Broadcast,
    BroadcastClient,
    Reserved
}
