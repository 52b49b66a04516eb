/*
 * Periodically gathers the latest pose of each configured vessel source and PUTs them to a web
 * endpoint as one JSON array, then tells subscribed observers what was sent and what came back.
 * Settings load from disk in OnLoaded or arrive through UpdateConfig. Each time, ApplyConfig stops
 * the loop and disposes the old builders; when enabled, it builds new ones and restarts the loop,
 * which reads those builders, Config and the HTTP client.
 */
namespace ElleVo.NetworkService.Json.Models
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    using ElleVo.Common;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Time;
    using ElleVo.Common.Interfaces;

    using Newtonsoft.Json;

    internal class JsonPublisher : ILoadable, IObservable<PublishStatus>
    {
        /// <summary>
        /// Read on load and rewritten on each accepted UpdateConfig.
        /// </summary>
        private readonly string configFilePath = Path.Combine(ElleVo.Common.Config.LocalConfigProjectFolder, "NavViewSharedDataConfig.json");
        private readonly AsyncProcessingLoop publishingLoop;
        private readonly List<IObserver<PublishStatus>> observers = new List<IObserver<PublishStatus>>();
        private List<VesselReportBuilder> vesselReportBuilders;
        private HttpClient httpClient;

        public JsonPublisher()
        {
            this.Config = new JsonPublisherConfig();

            this.publishingLoop = new AsyncProcessingLoop();
        }

        public JsonPublisherConfig Config { get; private set; }

        public void Load()
        {
        }

        public void OnLoaded()
        {
            // A missing or unreadable settings source yields null, so the disabled defaults are
            // used instead.
            this.Config = JsonPublisherConfig.CreateFromFile(this.configFilePath) ?? new JsonPublisherConfig();
            this.ApplyConfig();
        }

        public void Unload()
        {
            this.CleanupReportBuilders();
        }

        private void CleanupReportBuilders()
        {
            if (this.vesselReportBuilders == null)
            {
                return;
            }

            this.vesselReportBuilders.ForEach(i => i.Dispose());
            this.vesselReportBuilders.Clear();
        }

        public void OnUnloaded()
        {
        }

        /// <summary>
        /// A null config, or one equal to the current one, is ignored, so nothing is restarted or
        /// saved. The argument is copied, so later edits by the caller do not reach the running
        /// publisher.
        /// </summary>
        public void UpdateConfig(JsonPublisherConfig config)
        {
            if (config == null || config.Equals(this.Config))
            {
                return;
            }

            this.Config = new JsonPublisherConfig(config);
            this.ApplyConfig();

            // Saved only after ApplyConfig returns; if applying throws, the stored settings stay
            // as they were.
            this.Config.SaveToFile(this.configFilePath);
        }

        private void ApplyConfig()
        {
            if (this.Config == null)
            {
                return;
            }

            // With the loop stopped and the old builders gone, a disabled config ends here with
            // nothing running; the HTTP client is kept.
            this.publishingLoop.Stop();
            this.CleanupReportBuilders();

            if (this.Config.Enabled)
            {
                this.vesselReportBuilders = this.Config.VesselReports.Select(i => new VesselReportBuilder(i)).ToList();

                this.publishingLoop.Interval = this.Config.PublishInterval;
                this.publishingLoop.Start(this.DoPeriodicAsync);

                // The client is kept while its base address matches the configured Url and is
                // replaced on first enable or when the Url changes. An invalid Url makes the Uri
                // constructor throw after the loop has started.
                if (this.httpClient == null || this.Config.Url != this.httpClient.BaseAddress.AbsoluteUri)
                {
                    this.httpClient = new HttpClient { BaseAddress = new Uri(this.Config.Url) };
                }
            }
        }

        private async Task DoPeriodicAsync()
        {
            try
            {
                // Sources with nothing fresh within MaxAge give null and are dropped. With no
                // reports at all, nothing is sent and no status is published.
                var reports = this.vesselReportBuilders
                    .Select(i => i.GetLatest(this.Config.MaxAge))
                    .Where(i => i != null);

                var list = reports.ToList();

                if (list.Any())
                {
                    var path = $"/api/vesselReportSet?group={this.Config.Group}&code={this.Config.ApiKey}";

                    // Every double in the reports, including the timestamp, is written with at
                    // most three decimals.
                    var json = JsonConvert.SerializeObject(list, new JsonConverter[] { new DoubleFormatConverter() });
                    var message = new StringContent(json, Encoding.UTF8, "application/json");
                    var response = await this.httpClient.PutAsync(path, message);

                    var _ = response.IsSuccessStatusCode;

                    this.Publish(new PublishStatus
                    {
                        Timestamp = new DateTimeOffset(TimeController.LocalNow),
                        Content = json,
                        Response = response.ToString()
                    });
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a network error, is only traced, and no status is published
                // for that tick.
                Trace.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Observers run synchronously on the calling thread, which for DoPeriodicAsync is
        /// whichever thread resumes after the await.
        /// </summary>
        public void Publish(PublishStatus args)
        {
            foreach (var observer in this.observers)
            {
                observer.OnNext(args);
            }
        }

        public void CleanupSubscribers()
        {
            foreach (var observer in this.observers)
            {
                observer.OnCompleted();
            }

            this.observers.Clear();
        }

        /// <summary>
        /// Adding the same observer twice is ignored. The returned object gets the shared list and
        /// this observer; the status view disposes it on close.
        /// </summary>
        public IDisposable Subscribe(IObserver<PublishStatus> observer)
        {
            lock (this.observers)
            {
                if (!this.observers.Contains(observer))
                {
                    this.observers.Add(observer);
                }
            }

            return new UnSubscriber<PublishStatus>(this.observers, observer);
        }
    }
}
