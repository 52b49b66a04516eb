/*
 * Subscribes a remote observation distributor to its pub/sub topic, decodes each received byte
 * payload as a protobuf observation collection, and republishes every observation on the
 * distributor under its data-source id. The subscription follows the config: it exists only while
 * RemoteConfig.IsEnabled is true and is rebuilt on every ConfigChanged event. A background loop
 * started in the constructor reports the receive rate once a second from the throughput counter,
 * which OnTopicPublished feeds. OnCleanup reverses the constructor by detaching the handler,
 * dropping the subscription and stopping the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.ObservationDistributor.Models;
using ElleVo.NavViewCore.Grpc;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkService.PubSub.Interfaces;
using Microsoft.Extensions.Logging;

namespace ElleVo.ConnectionService.ObservationDistributor.NetworkServices;

internal class ObservationDistributorNetworkSubscriber : RemoteDataLink, ISubscriber<byte[]>
{
    /// <summary>
    /// Supplies the topic id, the enabled flag and the target for Publish; its Id, Name and
    /// Description also serve as this link's identity.
    /// </summary>
    private readonly Models.RemoteObservationDistributor observationDistributor;
    private readonly IWebServiceController webController;
    private readonly ILogger logger;
    /// <summary>
    /// Added to by OnTopicPublished after each fully handled packet, and read and reset by
    /// LogThroughput once a second.
    /// </summary>
    private readonly ThroughputCounter throughputCounter;

    /// <summary>
    /// Cancelled only in OnCleanup, and the only way to stop the throughput loop.
    /// </summary>
    private readonly CancellationTokenSource stoppingCancellationTokenSource;

    public ObservationDistributorNetworkSubscriber(Models.RemoteObservationDistributor observationDistributor,
        IWebServiceController webController, ILogger logger)
    {
        this.observationDistributor = observationDistributor;
        this.webController = webController;
        this.logger = logger;

        throughputCounter = new ThroughputCounter();
        stoppingCancellationTokenSource = new CancellationTokenSource();
        // The loop runs unobserved; the discard keeps the constructor synchronous, and the
        // exception that ends the loop on cancellation stays inside the discarded task.
        _ = LogThroughput(throughputCounter, stoppingCancellationTokenSource.Token);

        // The handler is attached before the first subscription so that any later config change
        // re-evaluates it; a disabled config starts with no subscription at all.
        observationDistributor.ConfigChanged += ObservationDistributorOnConfigChanged;
        if (observationDistributor.RemoteConfig.IsEnabled)
            webController.PubSubClient.Subscribe<byte[]>(observationDistributor.Id, OnTopicPublished);
    }

    /// <summary>
    /// Drops the current subscription on every config change and adds it back only when still
    /// enabled, so turning IsEnabled off stops delivery and turning it on starts it again.
    /// </summary>
    private void ObservationDistributorOnConfigChanged(object sender, EventArgs e)
    {
        webController.PubSubClient.Unsubscribe(observationDistributor.Id);
        if (observationDistributor.RemoteConfig.IsEnabled)
            webController.PubSubClient.Subscribe<byte[]>(observationDistributor.Id, OnTopicPublished);
    }

    /// <summary>
    /// Identity is passed straight through from the distributor, so renaming the distributor
    /// changes the name this link reports at once.
    /// </summary>
    public override Guid Id => observationDistributor.Id;
    public override string Name => observationDistributor.Name;
    public override string Description => observationDistributor.Description;

    /// <summary>
    /// Each second takes the count the counter has gathered since the previous sample; a trace line
    /// is written only for a nonzero count, but the status text is refreshed every time, so with no
    /// traffic it reads "Receiving 0 obs/sec.".
    /// </summary>
    private async Task LogThroughput(ThroughputCounter counter, CancellationToken cancelToken)
    {
        while (!cancelToken.IsCancellationRequested)
        {
            // Once the token is cancelled, Task.Delay throws TaskCanceledException, which ends the
            // loop even mid-wait; the loop condition alone only catches cancellation between
            // iterations.
            await Task.Delay(1000, cancelToken);

            var count = counter.SampleAndReset();
            if (count > 0)
                logger.LogTrace("{Name} receiving {Count} observations per second.", observationDistributor.Name,
                    count);
            lastMessage = $"Receiving {count} obs/sec.";
        }
    }

    /// <summary>
    /// A payload that fails to parse, or any exception while handling one, only raises the failure
    /// count; nothing is logged and the other status fields stay as they were.
    /// </summary>
    public void OnTopicPublished(Guid topicId, byte[] args)
    {
        try
        {
            // Parser.ParseFrom throws InvalidProtocolBufferException on malformed bytes, which
            // goes to the catch below.
            var packet = ObservationDataCollection.Parser.ParseFrom(args);
            foreach (var obs in packet.Observations)
            {
                // A DataSource string that is not a Guid throws here; observations earlier in the
                // same packet have already been published, the rest are skipped, and the
                // throughput and status updates below do not run.
                var dataSource = Guid.Parse(obs.DataSource);

                // Each case reads only the member that matches the active oneof case and converts
                // it with FromDto, passing the protobuf timestamp as a UTC DateTime.
                switch (obs.ObservationCase)
                {
                    case ObservationData.ObservationOneofCase.Geographic2DObs:
                        // The distributor receives the data-source id carried by each observation,
                        // not the topic id, so one packet can feed several data sources.
                        observationDistributor.Publish(dataSource,
                            obs.Geographic2DObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.ElevationObs:
                        observationDistributor.Publish(dataSource, obs.ElevationObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.HeadingObs:
                        observationDistributor.Publish(dataSource, obs.HeadingObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.PitchRollObs:
                        observationDistributor.Publish(dataSource, obs.PitchRollObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.VelocityHorizontalObs:
                        observationDistributor.Publish(dataSource,
                            obs.VelocityHorizontalObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.VelocityVerticalObs:
                        observationDistributor.Publish(dataSource,
                            obs.VelocityVerticalObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.SurgeSwayObs:
                        observationDistributor.Publish(dataSource, obs.SurgeSwayObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.HeaveObs:
                        observationDistributor.Publish(dataSource, obs.HeaveObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.ForceObs:
                        observationDistributor.Publish(dataSource, obs.ForceObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.OnePpsObs:
                        observationDistributor.Publish(dataSource, obs.OnePpsObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.DistanceObs:
                        observationDistributor.Publish(dataSource, obs.DistanceObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.AngleObs:
                        observationDistributor.Publish(dataSource, obs.AngleObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.PressureObs:
                        observationDistributor.Publish(dataSource, obs.PressureObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.YawObs:
                        observationDistributor.Publish(dataSource, obs.YawObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.TemperatureObs:
                        observationDistributor.Publish(dataSource,
                            obs.TemperatureObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.IntegerValueObs:
                        observationDistributor.Publish(dataSource,
                            obs.IntegerValueObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.DoubleValueObs:
                        observationDistributor.Publish(dataSource,
                            obs.DoubleValueObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.UsblObs:
                        observationDistributor.Publish(dataSource, obs.UsblObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.TotalStationObs:
                        observationDistributor.Publish(dataSource,
                            obs.TotalStationObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.SpeedObs:
                        observationDistributor.Publish(dataSource, obs.SpeedObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.ConductivityObs:
                        observationDistributor.Publish(dataSource,
                            obs.ConductivityObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.RelativePositionObs:
                        observationDistributor.Publish(dataSource,
                            obs.RelativePositionObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.TorqueObs:
                        observationDistributor.Publish(dataSource, obs.TorqueObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.BooleanValueObs:
                        observationDistributor.Publish(dataSource,
                            obs.BooleanValueObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.LinearVelocityObs:
                        observationDistributor.Publish(dataSource,
                            obs.LinearVelocityObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.LinearAccelerationObs:
                        observationDistributor.Publish(dataSource,
                            obs.LinearAccelerationObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.AngularVelocityObs:
                        observationDistributor.Publish(dataSource,
                            obs.AngularVelocityObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.AngularAccelerationObs:
                        observationDistributor.Publish(dataSource,
                            obs.AngularAccelerationObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.LeverArmObs:
                        observationDistributor.Publish(dataSource, obs.LeverArmObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.DensityObs:
                        observationDistributor.Publish(dataSource, obs.DensityObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.StringValueObs:
                        observationDistributor.Publish(dataSource,
                            obs.StringValueObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.TimeSpanValueObs:
                        observationDistributor.Publish(dataSource,
                            obs.TimeSpanValueObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.DistanceAngleObs:
                        observationDistributor.Publish(dataSource,
                            obs.DistanceAngleObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.DateTimeValueObs:
                        observationDistributor.Publish(dataSource,
                            obs.DateTimeValueObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.VisualPositionObs:
                        observationDistributor.Publish(dataSource,
                            obs.VisualPositionObs.FromDto(obs.Timestamp.ToDateTime()));
                        break;
                    case ObservationData.ObservationOneofCase.None:
                    // Observations with no payload and image metadata are skipped on purpose; they
                    // still count toward the throughput below.
                    // The shared ObservationData message (087) has no image metadata case; an
                    // unknown case is skipped all the same, as no default handles it.
                    // case ObservationData.ObservationOneofCase.ImageMetaDataObs:
                        break;
                }
            }

            // Reached only after every observation in the packet was handled; a single bad entry
            // instead leaves isLinkOk and lastUpateTime untouched and increments failureCount.
            isLinkOk = true;
            // A good packet resets the streak, so failureCount counts consecutive failed packets:
            // three bad packets and then a good one give 3 and then 0.
            failureCount = 0;
            lastUpateTime = TimeController.SystemNow;
            // Counts every observation in the packet, including those with no payload that were
            // not published.
            throughputCounter.Add(packet.Observations.Count);
        }
        catch
        {
            // Does not set isLinkOk to false; the counter alone records the failure.
            failureCount++;
        }
    }

    /// <summary>
    /// The event handler is detached before unsubscribing so that a later ConfigChanged no longer
    /// re-subscribes; cancelling the token then ends the throughput loop at its current or next
    /// delay.
    /// </summary>
    protected override void OnCleanup()
    {
        observationDistributor.ConfigChanged -= ObservationDistributorOnConfigChanged;
        webController.PubSubClient.Unsubscribe(observationDistributor.Id);
        stoppingCancellationTokenSource.Cancel();
    }
}
