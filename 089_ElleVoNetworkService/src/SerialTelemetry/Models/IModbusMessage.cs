/*
 * Contracts for a message body that formats its payload and for a handler of broadcast, command
 * and response messages; only command handling gives back a reply body.
 */
namespace ElleVo.NetworkService.SerialTelemetry.Models
{
    public interface IMessageBody
    {
        string FormatPayload();
    }

    public interface IMessageHandler
    {
        bool HandleBroadcastMessage(string msg);
        bool HandleCommandMessage(string msg, out IMessageBody response);
        bool HandleResponseMessage(string msg);
    }
}
