/*
 * Starts the SNTP reply server, the broadcaster or both, depending on the mode flags in the shared
 * config, and stops whichever of them were created. ExecuteAsync only launches each child's
 * StartAsync on the thread pool and returns a completed task without awaiting them. Start failures
 * therefore show up only in each child's LastMessage and trace output. With Mode None it starts
 * nothing.
 */
using System.Diagnostics;
using ElleVo.Common.Services;

namespace ElleVo.TimeSync.Models.SntpServer;

class SntpServerBackgroundService : BackgroundService
{
    SntpServerService sntpServerService;
    SntpBroadcastService sntpBroadcastService;

    public SntpServerBackgroundService(SntpServerConfig config)
    {
        Config = config;
    }

    public SntpServerConfig Config { get; }

    public string LastMessage { get; set; }

    protected override Task ExecuteAsync(CancellationToken stoppingToken)
    {
        try
        {
            if (Config.IsServer)
            {
                sntpServerService = new SntpServerService(Config);
                // The task is not awaited, and the same token both cancels the child and keeps
                // Task.Run from starting it if cancellation has already been requested.
                Task.Run(() => sntpServerService.StartAsync(stoppingToken), stoppingToken);
            }

            if (Config.IsBroadcast)
            {
                sntpBroadcastService = new SntpBroadcastService(Config);
                Task.Run(() => sntpBroadcastService.StartAsync(stoppingToken), stoppingToken);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            Trace.WriteLine("SNTP background server error " + ex.Message);
        }
        return Task.CompletedTask;
    }

    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        // The server is stopped before the broadcaster, and a child that was never created because
        // its flag was off is skipped.
        if (sntpServerService != null) await sntpServerService.StopAsync(cancellationToken);
        if (sntpBroadcastService != null) await sntpBroadcastService.StopAsync(cancellationToken);

        await base.StopAsync(cancellationToken);
    }
}
