/*
 * Routes NASNET sentences to per-station CRD reports and per-object POS reports, each keyed by its
 * descriptor string. Configuration is applied by full-outer-joining the live reports with the
 * configured ones on Id: unmatched config entries add a report, unmatched reports are removed, and
 * matched pairs are updated and re-keyed when renamed. With auto-detection on, an unknown id
 * becomes a new report on its second sighting, and a timer purges first sightings older than the
 * cleanup period. The report and candidate dictionaries are concurrent because the timer callback
 * runs alongside Decode.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Geodetics;
using ElleVo.IO.Nasnet.DataSentences;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ElleVo.IO.Nasnet.Models
{
    public class NasnetDecodeStrategy : IDisposable
    {
        /// <summary>
        /// This serves both as the timer interval and as the maximum candidate age. A candidate
        /// first seen at 10 s survives the tick at 60 s (age 50) and is removed at 120 s (age 110),
        /// so a candidate lives between 60 and 120 seconds.
        /// </summary>
        private static readonly TimeSpan CleanupPeriod = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Keys are report descriptors, which are matched against the StationId or TrackedObjectId
        /// of incoming sentences, not against the report Id.
        /// </summary>
        private readonly ConcurrentDictionary<string, CrdReceiveReport> crdReports;
        private readonly ConcurrentDictionary<string, PosReceiveReport> posReports;
        /// <summary>
        /// These map an unknown id to the system time it was first seen; a second sighting while
        /// the entry exists triggers auto-creation.
        /// </summary>
        private readonly ConcurrentDictionary<string, TimeSpan> potentialNewCrdItems;
        private readonly ConcurrentDictionary<string, TimeSpan> potentialNewPosItems;

        private readonly Timer cleanupTimer;
        /// <summary>
        /// The instrument CRS is replaced on every config update, and new and updated POS reports
        /// read it at that moment.
        /// </summary>
        private IGeographic2DCrs instrumentGeographic2DCrs;
        private readonly DataSource crdReportsDataSource;
        private readonly DataSource posReportsDataSource;

        public NasnetDecodeStrategy(IUniqueName parent, string category, NasnetConfig config)
        {
            // The data-source id is derived from the parent's Id and the category.
            var id = GuidUtility.Create(parent.Id, category);
            this.DataSource = DataSourceFactory.Create(new UniqueCategory(category, id));

            // Each report's own DataSource is attached under one of these two group nodes when it
            // is added, and detached when it is removed.
            this.crdReportsDataSource = this.DataSource.AddChild("Stations", "Stations");
            this.posReportsDataSource = this.DataSource.AddChild("TrackedObjects", "Tracked Objects");

            this.instrumentGeographic2DCrs = Geodesy.Instance.WGS84;
            this.crdReports = new ConcurrentDictionary<string, CrdReceiveReport>();
            this.posReports = new ConcurrentDictionary<string, PosReceiveReport>();
            this.potentialNewCrdItems = new ConcurrentDictionary<string, TimeSpan>();
            this.potentialNewPosItems = new ConcurrentDictionary<string, TimeSpan>();
            // The timer is created stopped and then started, with its first tick and each later
            // tick every 60 s. Its callback runs on a thread-pool thread.
            this.cleanupTimer = new Timer(this.OnCleanupTimerTick);
            this.cleanupTimer.Change(CleanupPeriod, CleanupPeriod);
            // This must come last, because applying the config fills the dictionaries and data
            // sources created above. Decode also reads Config, so it must not run before this.
            this.UpdateConfig(config);
        }

        public event EventHandler<EventArgs> ConfigChanged;
        public NasnetConfig Config { get; private set; }
        public DataSource DataSource { get; internal set; }
        public int CrdReportCount => this.crdReports.Count;
        public int PosReportCount => this.posReports.Count;
        /// <summary>
        /// These return sorted snapshots of the keys taken at call time.
        /// </summary>
        public List<string> GetCrdReportDescriptors() => this.crdReports.Keys.OrderBy(i => i).ToList();
        public List<string> GetPosReportDescriptors() => this.posReports.Keys.OrderBy(i => i).ToList();
        public IEnumerable<CrdReceiveReport> CrdReports => this.crdReports.Values.OrderBy(i => i.Descriptor);
        public IEnumerable<PosReceiveReport> PosReports => this.posReports.Values.OrderBy(i => i.Descriptor);

        /// <summary>
        /// Exceptions from subscribers are swallowed, so a failing handler cannot break the decode
        /// path that raises this event.
        /// </summary>
        public void NotifyConfigChanged()
        {
            var handler = this.ConfigChanged;
            try { handler?.Invoke(this, EventArgs.Empty); } catch {}
        }

        /// <summary>
        /// Only the ordinal prefix "$PNAS" is checked, so the sentence type and checksum are not
        /// examined here.
        /// </summary>
        public static bool IsANasnetMessage(string message)
        {
            if (string.IsNullOrWhiteSpace(message))
                return false;

            return message.StartsWith("$PNAS");
        }

        private static bool IsACrdMessage(string[] split)
        {
            // Six tokens are the minimum, since the data value sits at index 4 and the checksum or
            // roll at index 5.
            if (split.Length < 6)
                return false;

            return split[0].EndsWith("CRD");
        }

        private static bool IsAPosMessage(string[] split)
        {
            // Eleven tokens are needed because Gsup is read from index 10.
            if (split.Length < 11)
                return false;

            return split[0].EndsWith("POS");
        }

        /// <summary>
        /// The config is applied before it is stored, so Config is swapped to the new object only
        /// once the reports match it.
        /// </summary>
        public void UpdateConfig(NasnetConfig config)
        {
            this.ApplyConfig(config);
            this.Config = config;
        }

        private void ApplyConfig(NasnetConfig config)
        {
            // An unknown or missing CRS code falls back to WGS84. This runs before the report sync
            // so that added and updated POS reports receive the new CRS.
            this.instrumentGeographic2DCrs = Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.CrsCode == config.GeographicCrsCode) ?? Geodesy.Instance.WGS84;
            this.SyncPosReports(config);
            this.SyncCrdReports(config);
        }

        private void SyncPosReports(NasnetConfig config)
        {
            // Each pair holds a live report and its config with the same Id. A null report means a
            // config with no report yet; a null config means a report no longer configured. The
            // join is materialised before the loop because the loop changes the dictionary.
            var joinedList = this.posReports.Values.AsEnumerable().FullOuterJoin(config.PosReports, (i, o) => i.Id == o.Id).ToList();

            foreach (var item in joinedList)
            {
                var report = item.Item1;
                var reportConfig = item.Item2;

                if (report == null)
                {
                    this.AddPosReport(reportConfig);
                }
                else if (reportConfig == null)
                {
                    this.RemoveReport(report);
                }
                else
                {
                    // A renamed report keeps its object and data source but moves to its new
                    // descriptor key, so incoming sentences are matched under the new name.
                    if (reportConfig.Descriptor != report.Descriptor)
                    {
                        this.posReports.TryRemove(report.Descriptor, out _);
                        this.posReports.TryAdd(reportConfig.Descriptor, report);
                    }

                    report.UpdateConfig(reportConfig, this.instrumentGeographic2DCrs);
                }
            }
        }

        private void SyncCrdReports(NasnetConfig config)
        {
            // This mirrors SyncPosReports, except that CRD reports take no CRS.
            var joinedList = this.crdReports.Values.AsEnumerable().FullOuterJoin(config.CrdReports, (i, o) => i.Id == o.Id).ToList();

            foreach (var item in joinedList)
            {
                var report = item.Item1;
                var reportConfig = item.Item2;

                if (report == null)
                {
                    this.AddCrdReport(reportConfig);
                }
                else if (reportConfig == null)
                {
                    this.RemoveReport(report);
                }
                else
                {
                    if (reportConfig.Descriptor != report.Descriptor)
                    {
                        this.crdReports.TryRemove(report.Descriptor, out _);
                        this.crdReports.TryAdd(reportConfig.Descriptor, report);
                    }

                    report.UpdateConfig(reportConfig);
                }
            }
        }

        /// <summary>
        /// If another report already uses this descriptor, TryAdd fails, and the new report is
        /// neither stored nor attached to the data-source tree.
        /// </summary>
        private void AddCrdReport(ReceiveReportConfig config)
        {
            var report = new CrdReceiveReport(config);

            if (this.crdReports.TryAdd(report.Descriptor, report))
            {
                this.crdReportsDataSource.AddChild(report.DataSource);
            }
        }

        private void AddPosReport(ReceiveReportConfig config)
        {
            var report = new PosReceiveReport(config, this.instrumentGeographic2DCrs);

            if (this.posReports.TryAdd(report.Descriptor, report))
            {
                this.posReportsDataSource.AddChild(report.DataSource);
            }
        }

        /// <summary>
        /// Removal looks the report up by its current descriptor, so it must still be keyed under
        /// that name.
        /// </summary>
        private void RemoveReport(CrdReceiveReport report)
        {
            if (this.crdReports.TryRemove(report.Descriptor, out var crdReceiveReport))
            {
                this.crdReportsDataSource.RemoveChild(crdReceiveReport.DataSource);
            }
        }

        private void RemoveReport(PosReceiveReport report)
        {
            if (this.posReports.TryRemove(report.Descriptor, out var posReceiveReport))
            {
                this.posReportsDataSource.RemoveChild(posReceiveReport.DataSource);
            }
        }

        private void OnCleanupTimerTick(object state)
        {
            this.CleanupCrdItems();
            this.CleanupPosItems();
        }

        private void CleanupCrdItems()
        {
            var now = TimeController.SystemNow;

            // A ConcurrentDictionary can be enumerated while entries are removed, so pruning
            // inside the loop does not throw.
            foreach (var kvp in this.potentialNewCrdItems)
            {
                if (now - kvp.Value >= CleanupPeriod)
                {
                    this.potentialNewCrdItems.TryRemove(kvp.Key, out _);
                }
            }
        }

        private void CleanupPosItems()
        {
            var now = TimeController.SystemNow;

            foreach (var kvp in this.potentialNewPosItems)
            {
                if (now - kvp.Value >= CleanupPeriod)
                {
                    this.potentialNewPosItems.TryRemove(kvp.Key, out _);
                }
            }
        }

        /// <summary>
        /// The CRD test runs first, and POS is tried only when it fails. A sentence of neither kind
        /// returns false. Exceptions from the sentence constructors, such as an unknown CRD type
        /// code or an unparsable value, are not caught here.
        /// </summary>
        public bool Decode(TimeSpan systemTime, byte[] data, string message)
        {
            var commaStar = new[] { ',', '*' };

            var split = message.Split(commaStar);

            if (IsACrdMessage(split))
                return this.DecodeCrd(systemTime, split, data);

            return IsAPosMessage(split) && this.DecodePos(systemTime, split, data);
        }

        private bool DecodeCrd(TimeSpan systemTime, string[] split, byte[] data)
        {
            // Latency starts as the configured fixed value, and Data keeps the raw bytes with the
            // sentence.
            var crdSentence = new NasnetCrdDataSentence(systemTime, split) { Latency = this.Config.Latency, Data = data };
            var success = false;

            // Sentences whose MessageUtc is not after DateTime.MinValue are dropped and return
            // false.
            if (crdSentence.MessageUtc > DateTime.MinValue)
            {
                // With UseSentenceTime on, the fixed latency is replaced by one derived from the
                // message time and the system time.
                if (this.Config.UseSentenceTime)
                    crdSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, crdSentence.MessageUtc);

                if (this.crdReports.TryGetValue(crdSentence.StationId, out var report))
                {
                    report.Publish(crdSentence);
                    success = true;
                }
                else if (this.Config.AutoDetectMessages)
                {
                    // The first sighting only records a candidate; a second sighting within the
                    // candidate lifetime creates a config, appends it to Config, adds the report
                    // and raises ConfigChanged. The sentence that triggers creation is not
                    // published, and the candidate entry stays until the cleanup removes it. Both
                    // branches count as success.
                    if (this.potentialNewCrdItems.TryGetValue(crdSentence.StationId, out _))
                    {
                        var newReceiveReportConfig = ReceiveReportConfig.CreateForDescriptor(crdSentence.StationId);
                        this.Config.CrdReports.Add(newReceiveReportConfig);
                        this.AddCrdReport(newReceiveReportConfig);
                        this.NotifyConfigChanged();
                    }
                    else
                    {
                        this.potentialNewCrdItems.TryAdd(crdSentence.StationId, TimeController.SystemNow);
                    }

                    success = true;
                }
            }

            // False means the sentence was dropped by the time check, or the station is unknown
            // with auto-detection off.
            return success;
        }

        private bool DecodePos(TimeSpan systemTime, string[] split, byte[] data)
        {
            var posSentence = new NasnetPosDataSentence(systemTime, split, this.instrumentGeographic2DCrs) { Latency = this.Config.Latency, Data = data };
            var success = false;

            if (posSentence.MessageUtc > DateTime.MinValue)
            {
                if (this.Config.UseSentenceTime)
                    posSentence.Latency = NmeaSentence.LatencyFromMessageTime(systemTime, posSentence.MessageUtc);

                // This uses the same known, candidate and create flow as CRD, keyed by
                // TrackedObjectId.
                if (this.posReports.TryGetValue(posSentence.TrackedObjectId, out var report))
                {
                    report.Publish(posSentence);
                    success = true;
                }
                else if (this.Config.AutoDetectMessages)
                {
                    if (this.potentialNewPosItems.TryGetValue(posSentence.TrackedObjectId, out _))
                    {
                        var newReceiveReportConfig = ReceiveReportConfig.CreateForDescriptor(posSentence.TrackedObjectId);
                        this.Config.PosReports.Add(newReceiveReportConfig);
                        this.AddPosReport(newReceiveReportConfig);
                        this.NotifyConfigChanged();
                    }
                    else
                    {
                        this.potentialNewPosItems.TryAdd(posSentence.TrackedObjectId, TimeController.SystemNow);
                    }

                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Only the timer needs releasing; the dictionaries and data sources are left as they are.
        /// </summary>
        public void Dispose()
        {
            this.cleanupTimer?.Dispose();
        }
    }
}
