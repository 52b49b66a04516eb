/*
 * Publishes a local distributor's observations through the pub/sub client in batches. The
 * constructor starts a loop that groups the distributor's observation channel into 100 ms batches.
 * Each batch is converted to an ObservationDataCollection and its bytes are published under the
 * distributor's Id. A second loop logs a per-second count kept by a ThroughputCounter. Link status
 * is set up after each pass and down after a failure. Canceling stoppingCts, through StopAsync or
 * OnCleanup, ends both loops.
 */
using Caliburn.Micro;
using ElleVo.Common.Time;
using ElleVo.ConnectionService.ObservationDistributor.Models;
using ElleVo.NavViewCore.Grpc;
using ElleVo.NetworkService;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace ElleVo.ConnectionService.ObservationDistributor.NetworkServices
{
    internal class ObservationDistributorNetworkPublisher: MasterDataLink
    {
        private readonly IWebServiceController webController;
        private readonly LocalObservationDistributor observationDistributor;
        private readonly ILogger logger;
        private Task executingTask;
        private readonly CancellationTokenSource stoppingCts = new CancellationTokenSource();

        public ObservationDistributorNetworkPublisher(LocalObservationDistributor observationDistributor, IWebServiceController webController, ILogger logger) : base(webController.JobRunner)
        {
            this.webController = webController;
            this.logger = logger;
            this.observationDistributor = observationDistributor;
            lastUpdateTime = TimeSpan.Zero;

            // Run on the thread pool from the constructor, so publishing begins as soon as the
            // object exists; the returned task is discarded.
            _ = Task.Run(StartAsync);
        }

        public override Guid Id => observationDistributor.Id;

        public override string Name => observationDistributor.Name;

        public override string Description => observationDistributor.Description;

        /// <summary>
        /// Wakes once a second and takes and resets the counter, so each reading covers roughly the
        /// last second. The delay throws when the token cancels, which ends the loop.
        /// </summary>
        private async Task LogThroughput(ThroughputCounter counter, CancellationToken cancelToken)
        {
            while (!cancelToken.IsCancellationRequested)
            {
                await Task.Delay(1000, cancelToken);
                var current = counter.SampleAndReset();
                if (current > 0)
                    logger.LogTrace("{Name} sending {Count} observations per second.", observationDistributor.Name, current);
                // Overwritten every second, including with a count of zero, so a failure message
                // set by the publish loop stays visible for at most a second.
                lastMessage = $"Published {current} obs/sec.";
            }
        }

        protected async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Each array read from this reader holds whatever arrived during one 100 ms tick and
            // may be empty.
            var batches = observationDistributor.PublishingService.ObservationChannelReader.BatchByPeriod(TimeSpan.FromMilliseconds(100));

            var throughput = new ThroughputCounter();
            _= LogThroughput(throughput, stoppingToken);

            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // While disabled, the loop polls once a second without reading. Batches then
                    // collect in the bounded channel, which drops its oldest ones once ten are
                    // waiting.
                    if (!IsEnabled)
                    {
                        await Task.Delay(1000, stoppingToken);
                        continue;
                    }

                    var batch = await batches.ReadAsync(stoppingToken).ConfigureAwait(false);
                    if (batch.Length > 0)
                    {
                        var obsDataCollection = new ObservationDataCollection();
                        // Converts each pair's first item using its second and skips null results,
                        // so the published count can be lower than batch.Length.
                        obsDataCollection.Observations.AddRange(batch.Select(item => item.Item1.ToObservationData(item.Item2)).Where(i=>i!=null));

                        await webController.PubSubClient.PublishAsync(observationDistributor.Id, obsDataCollection.ToByteArray());
                        throughput.Add(obsDataCollection.Observations.Count);

                        lastUpdateTime = TimeController.SystemNow;
                    }

                    // Reports the link as up even for an empty batch, because reaching this point
                    // means the read and any publish finished without throwing.
                    SetLinkStatusAndReportIfChanged(true);

                    await Task.Delay(50, stoppingToken);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Any failure other than cancellation becomes the link's message, marks the
                    // link down and waits a second before the next try.
                    lastMessage = ex.Message;
                    SetLinkStatusAndReportIfChanged(false);
                    await Task.Delay(1000, stoppingToken);
                }
            }
        }

        public Task StartAsync()
        {
            // Store the task we're executing
            executingTask = ExecuteAsync(stoppingCts.Token);

            // If the task is completed then return it, this will bubble cancellation and failure to the caller
            if (executingTask.IsCompleted)
            {
                return executingTask;
            }

            // Otherwise it's running
            return Task.CompletedTask;
        }

        /// <summary>
        /// Waits until the loop ends or cancellationToken fires, whichever comes first. WhenAny
        /// only completes, so the token firing doesn't throw here.
        /// </summary>
        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // Stop called without start
            if (executingTask == null)
            {
                return;
            }

            try
            {
                // Signal cancellation to the executing method
                stoppingCts.Cancel();
            }
            finally
            {
                // Wait until the task completes or the stop token triggers
                await Task.WhenAny(executingTask, Task.Delay(Timeout.Infinite, cancellationToken));
            }
        }


        protected override void OnCleanup()
        {
            // Cancels the same source that StopAsync uses, ending both the publishing and
            // throughput loops without waiting for them.
            stoppingCts.Cancel();
        }
    }

    /// <summary>
    /// Counts items added on one thread and sampled on another, using Interlocked so no addition is
    /// lost between a read and its reset.
    /// </summary>
    public class ThroughputCounter
    {
        private long _deltaCount = 0;

        public void Add(long value) {
            Interlocked.Add(ref _deltaCount, value);
        }

        public long SampleAndReset()
        {
            // Returns the total since the previous call and sets it to zero in one atomic step.
            return Interlocked.Exchange(ref _deltaCount, 0);
        }
    }
}
