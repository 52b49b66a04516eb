/*
 * Answers SNTP requests. StartAsync binds a UdpClient to the configured address and port.
 * ExecuteAsync then receives datagrams, records the arrival time, parses each request and sends a
 * reply back to the sender's endpoint. Broadcast-mode packets get no reply. Errors are traced and
 * followed by a one-second pause before the next receive, and the socket is closed both when the
 * loop ends and in StopAsync.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using ElleVo.Common.Extensions;
using ElleVo.Common.Services;
using ElleVo.Common.Time;

namespace ElleVo.TimeSync.Models.SntpServer;

class SntpServerService : BackgroundService
{
    readonly SntpServerConfig config;
    UdpClient udpClient;

    public SntpServerService(SntpServerConfig config)
    {
        this.config = config;
    }

    public string LastMessage { get; set; }

    public override async Task StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            Trace.WriteLine("Starting SNTP server");
            // If the bind fails, for example because the port is in use, udpClient stays null, the
            // base start is skipped and the message goes to LastMessage.
            udpClient = new UdpClient(new IPEndPoint(config.Address, config.Port));
            await base.StartAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            LastMessage = ex.Message;
            Trace.WriteLine(ex.Message);
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // With no bound socket there is nothing to receive, so the loop is never entered.
        if (udpClient == null) return;

        Trace.WriteLine("SNTP server is running");
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                var receiveResult = await udpClient.ReceiveAsync().WithCancellation(stoppingToken);
                // The arrival time is captured before parsing, and a second UtcNow is read when
                // the reply is built, so the reply carries both a receive time and a later
                // transmit time.
                var receiveTimestamp = TimeController.UtcNow;

                var result = NtpMessage.ParseFromBytes(receiveResult.Buffer);

                // Ignore broadcast mode requests in the server logic
                if (result.Value.Mode == NtpMode.Broadcast) continue;

                var reply = NtpMessage.GenerateReplyFrom(result.Value, receiveTimestamp, TimeController.UtcNow, TimeController.ReferenceTime);
                var bytes = reply.Value.ToByteArray();
                // The reply goes to the endpoint the request came from.
                await udpClient.SendAsync(bytes, bytes.Length, receiveResult.RemoteEndPoint);

                LastMessage = $"Replied NTP response to {receiveResult.RemoteEndPoint}";
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SNTP server error " + ex.GetBaseException().Message);

                // The pause keeps a persistent error from spinning the loop, and it is skipped
                // once stopping has been requested.
                if (!stoppingToken.IsCancellationRequested)
                {
                    await Task.Delay(1000, stoppingToken);
                }
            }
        }
        udpClient?.Close();
        udpClient = null;
        Trace.WriteLine("SNTP server has stopped");
    }
    public override Task StopAsync(CancellationToken cancellationToken)
    {
        udpClient?.Close();
        udpClient = null;
        return base.StopAsync(cancellationToken);
    }
}
