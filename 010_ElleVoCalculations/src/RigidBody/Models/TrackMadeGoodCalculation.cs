/*
 * Runs as a background service that derives track made good for one rigid body. The constructor
 * adds a "TrackMadeGood" child data source with linear velocity, CMG and SOG children beneath it.
 * It also opens channels fed by the body's position and elevation result data sources.
 * ExecuteAsync drains elevation observations on a separate task and position observations in its
 * own loop, both into one shared TrackMadeGoodAlgorithm. Each velocity produced from a position
 * fix is published together with a heading built from its COG and a speed built from its SOG.
 * UpdateConfig swaps in a new algorithm when the config changes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Services;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace ElleVo.Calculations.RigidBody.Models;

public class TrackMadeGoodCalculation : BackgroundService
{
    private readonly RigidBodyCalculation _rigidBodyCalculation;
    private readonly EventHandlerChannel<Geographic2DObservation> _geographic2DObservationChannel;
    private readonly EventHandlerChannel<ElevationObservation> _elevationObservationChannel;
    private readonly DataSource<LinearVelocityObservation> _linearVelocityObservationDataSource;
    private readonly DataSource<HeadingObservation> _cmgObservationDataSource;
    private readonly DataSource<SpeedObservation> _sogObservationDataSource;

    /// <summary>
    /// Nullable only until ApplyConfig runs in the constructor. It is replaced wholesale on a
    /// config change, which discards stored observations and filter history.
    /// </summary>
    private TrackMadeGoodAlgorithm? _trackMadeGoodAlgorithm;

    public TrackMadeGoodCalculation(RigidBodyCalculation rigidBodyCalculation)
    {
        _rigidBodyCalculation = rigidBodyCalculation;
        // The config is taken from the parent calculation's config once, at construction.
        Config = rigidBodyCalculation.Config.TrackMadeGoodConfig;

        var linearVelocityDataSource = rigidBodyCalculation.DataSource.AddChild(
            "TrackMadeGood",
            "Track made good");
        _linearVelocityObservationDataSource =
            linearVelocityDataSource.AddChild<LinearVelocityObservation>(
                "LinearVelocity",
                "Linear velocity");
        _cmgObservationDataSource =
            linearVelocityDataSource.AddChild<HeadingObservation>(
                "CourseMadeGood",
                "CMG");
        _sogObservationDataSource =
            linearVelocityDataSource.AddChild<SpeedObservation>(
                "SpeedOverGround",
                "SOG");

        _geographic2DObservationChannel = new EventHandlerChannel<Geographic2DObservation>(
            rigidBodyCalculation.Geographic2DCalculation.ResultDataSource, 1000);

        _elevationObservationChannel = new EventHandlerChannel<ElevationObservation>(
            rigidBodyCalculation.ElevationCalculation.ResultDataSource, 1000);

        ApplyConfig(Config);
    }

    public TrackMadeGoodConfig Config { get; private set; }

    private ILogger Logger => _rigidBodyCalculation.Logger;

    public void UpdateConfig(TrackMadeGoodConfig config)
    {
        // An equal config returns early, so the running algorithm keeps its filter history.
        if (Config.Equals(config))
        {
            return;
        }

        ApplyConfig(config);

        // Config is assigned only after the new algorithm is built, so if construction throws for
        // an unknown filter type, Config keeps its old value.
        Config = config;
    }

    private void ApplyConfig(TrackMadeGoodConfig config)
    {
        _trackMadeGoodAlgorithm = new TrackMadeGoodAlgorithm(config);
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // The elevation loop runs on a separate task that is not awaited. It stops when the token
        // is cancelled or its channel completes.
        _ = Task.Run(async () =>
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // A false result means the channel has completed and no more items will
                    // arrive. Cancellation throws OperationCanceledException, which the handler
                    // below turns into a break.
                    if (!await _elevationObservationChannel.Reader.WaitToReadAsync(stoppingToken).ConfigureAwait(false))
                    {
                        break;
                    }

                    // Drains everything already buffered before waiting again.
                    while (_elevationObservationChannel.Reader.TryRead(out var observation))
                    {
                        _trackMadeGoodAlgorithm?.AddObservation(observation);
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception e)
                {
                    // Other exceptions are logged, and the loop continues with the next wait
                    // rather than ending.
                    Logger.LogError(e, "{Name} Track made good elevation calculation error",
                        _rigidBodyCalculation.Name);
                }
            }
        }, stoppingToken);

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                if (!await _geographic2DObservationChannel.Reader
                        .WaitToReadAsync(stoppingToken).ConfigureAwait(false))
                {
                    break;
                }

                while (_geographic2DObservationChannel.Reader.TryRead(out var observation))
                {
                    // Null when the fix gives no velocity: the first fix, a repeated fix or a zero
                    // time step.
                    var linearVelocity = _trackMadeGoodAlgorithm?.AddObservation(observation);
                    if (linearVelocity is not null)
                    {
                        _linearVelocityObservationDataSource.Publish(linearVelocity);
                        // All three outputs share the velocity's SystemTime, so consumers can
                        // match them up.
                        _cmgObservationDataSource.Publish(new HeadingObservation(
                            linearVelocity.SystemTime, linearVelocity.COG));
                        _sogObservationDataSource.Publish(new SpeedObservation(
                            linearVelocity.SystemTime, linearVelocity.SOG));
                    }
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception e)
            {
                // As in the elevation loop, an error is logged and processing resumes with the
                // next batch.
                Logger.LogError(e, "{Name} Track made good geographic2D calculation error",
                    _rigidBodyCalculation.Name);
            }
        }
    }
}
