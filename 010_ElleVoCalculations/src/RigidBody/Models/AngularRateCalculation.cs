/*
 * Background service that derives angular velocity from the heading and pitch/roll results of its
 * parent rigid body calculation. It reads those results through two EventHandlerChannel instances,
 * feeds them into an AngularRateAlgorithm built from the current config, and publishes each
 * non-null result to a child data source named "AngularVelocity" under "AngularRate". ExecuteAsync
 * consumes pitch/roll on a separate task and heading on its own loop. Both loops use the same
 * algorithm instance, read from the field for each item. A config change replaces that instance,
 * which discards filter state and previous samples.
 */
namespace ElleVo.Calculations.RigidBody.Models;

using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Common.Services;
using Common.Units;
using Microsoft.Extensions.Logging;
using NavViewCore.Observations;

public class AngularRateCalculation : BackgroundService
{
    private readonly RigidBodyCalculation _rigidBodyCalculation;
    private readonly EventHandlerChannel<HeadingObservation> _headingObservationChannel;
    private readonly EventHandlerChannel<PitchRollObservation> _pitchRollObservationChannel;
    private readonly DataSource<AngularVelocityObservation> _angularVelocityObservationDataSource;

    /// <summary>
    /// Replaced whenever a different config is applied; each loop picks up the new instance on its
    /// next item.
    /// </summary>
    private AngularRateAlgorithm _angularRateAlgorithm;

    public AngularRateCalculation(RigidBodyCalculation rigidBodyCalculation)
    {
        _rigidBodyCalculation = rigidBodyCalculation;
        // Config has to be set here because UpdateConfig compares against it; ApplyConfig below
        // builds the first algorithm.
        Config = rigidBodyCalculation.Config.AngularRateConfig;
        var dataSource = rigidBodyCalculation.DataSource.AddChild("AngularRate", "Angular rate");
        _angularVelocityObservationDataSource =
            dataSource.AddChild<AngularVelocityObservation>("AngularVelocity", "Angular velocity");

        _headingObservationChannel = new EventHandlerChannel<HeadingObservation>(
            rigidBodyCalculation.HeadingCalculation.ResultDataSource, 1000);
        _pitchRollObservationChannel = new EventHandlerChannel<PitchRollObservation>(
            rigidBodyCalculation.PitchRollCalculation.ResultDataSource, 1000);

        ApplyConfig(Config);
    }

    public AngularRateConfig Config { get; private set; }

    private Microsoft.Extensions.Logging.ILogger Logger
    {
        get => _rigidBodyCalculation.Logger;
    }

    /// <summary>
    /// An equal config returns early and keeps the running filters. A different config builds a
    /// fresh algorithm, so the next heading and the next pitch/roll sample each only seed a new
    /// previous sample.
    /// </summary>
    public void UpdateConfig(AngularRateConfig config)
    {
        if (Config.Equals(config))
        {
            return;
        }

        ApplyConfig(config);
        Config = config;
    }

    private void ApplyConfig(AngularRateConfig config)
    {
        _angularRateAlgorithm = new AngularRateAlgorithm(config);
    }

    protected override async Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
    {
        //Process pitch/roll observations that feed the angular rate result
        _ = Task.Run(async () =>
        {
            // Ends on cancellation, or when WaitToReadAsync returns false because the channel has
            // completed.
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    if (!await _pitchRollObservationChannel.Reader.WaitToReadAsync(stoppingToken)
                            .ConfigureAwait(false))
                    {
                        break;
                    }

                    // Drains everything buffered before waiting again, so bursts are processed in
                    // arrival order.
                    while (_pitchRollObservationChannel.Reader.TryRead(out var obs))
                    {
                        _angularRateAlgorithm.AddObservation(obs);
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and the loop keeps waiting for the next
                    // observation.
                    Logger.LogError(ex, "{Name} Track made good elevation calculation error", _rigidBodyCalculation.Name);
                }
            }
        }, stoppingToken);

        // Runs on the service's own task, so ExecuteAsync completes only when this heading loop
        // exits.
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                if (!await _headingObservationChannel.Reader.WaitToReadAsync(stoppingToken)
                        .ConfigureAwait(false))
                {
                    break;
                }

                while (_headingObservationChannel.Reader.TryRead(out var obs))
                {
                    // Null results are skipped, namely first samples, equal samples and zero time
                    // steps, so only computed rates are published.
                    if (_angularRateAlgorithm.AddObservation(obs) is { } calcResult)
                    {
                        _angularVelocityObservationDataSource.Publish(calcResult);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                // As in the pitch/roll loop, errors are logged and processing continues.
                Logger.LogError(ex, "{Name} Track made good geographic2D calculation error", _rigidBodyCalculation.Name);
            }
        }
    }
}
