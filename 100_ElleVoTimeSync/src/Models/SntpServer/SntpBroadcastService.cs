/*
 * Sends an NTP broadcast packet to the configured broadcast address and port once per interval of
 * 2^BroadcastIntervalExp seconds. StartAsync creates a broadcast-enabled UdpClient, and
 * ExecuteAsync then loops: it waits, builds a message from TimeController's current and reference
 * times, sends it and records the destination in LastMessage. The socket is closed and cleared
 * both when the loop ends and in StopAsync.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using ElleVo.Common.Services;
using ElleVo.Common.Time;

namespace ElleVo.TimeSync.Models.SntpServer;

class SntpBroadcastService : BackgroundService
{
    readonly SntpServerConfig config;
    UdpClient udpClient;

    public SntpBroadcastService(SntpServerConfig config)
    {
        this.config = config;
    }

    public string LastMessage { get; set; }

    /// <summary>
    /// A failure to create the client or to start the base is swallowed, stored in LastMessage and
    /// traced, so the caller sees no exception.
    /// </summary>
    public override async Task StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            Trace.WriteLine("Starting SNTP broadcast");
            udpClient = new UdpClient();
            udpClient.EnableBroadcast = true;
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
        Trace.WriteLine("SNTP broadcast is running");
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // With BroadcastIntervalExp 6 this waits 1 << 6 = 64 seconds, so the first packet
                // goes out only after a full interval; cancelling during the wait throws and ends
                // the loop.
                await Task.Delay(TimeSpan.FromSeconds(1 << config.BroadcastIntervalExp), stoppingToken);

                var result = NtpMessage.GenerateBroadcast(TimeController.UtcNow, TimeController.ReferenceTime, config.BroadcastIntervalExp);

                var bytes = result.Value.ToByteArray();
                var destinationAddress = new IPEndPoint(config.BroadcastAddress, config.Port);
                await udpClient.SendAsync(bytes, bytes.Length, destinationAddress);

                LastMessage = $"Broadcast NTP message to {destinationAddress}";
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // A failed send is traced and the loop continues with the next interval.
                Trace.WriteLine("SNTP broadcast error " + ex.GetBaseException().Message);
            }
        }
        udpClient?.Close();
        udpClient = null;
        Trace.WriteLine("SNTP broadcast has stopped");
    }
    public override Task StopAsync(CancellationToken cancellationToken)
    {
        udpClient?.Close();
        udpClient = null;
        return base.StopAsync(cancellationToken);
    }
}
