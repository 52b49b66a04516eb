/*
 * Estimates the offset between system time and UTC from time samples supplied by a pluggable sync
 * strategy, and pushes that estimate into TimeController and, if configured, into the PC clock. A
 * strategy calls AddSample, which fills a bounded concurrent queue, pets a stale monitor and
 * raises an interlocked flag. The processing loop's DoWorkAsync clears that flag, trims outliers
 * from a snapshot of the queue, averages the rest and records the result. Configuration is read
 * from XML, then applied: leap seconds, recording strategy, sync strategy and SNTP server. Copies
 * passed to UpdateConfig are also saved and announced through ConfigChanged. Load reads the
 * config, OnLoaded applies it and starts the loop, and Unload and OnUnloaded stop and release them
 * in that order.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.TimeSync.Models.SntpServer;
using ElleVo.TimeSync.NetworkService;

namespace ElleVo.TimeSync.Models
{
    [Export]
    internal class UtcTimeSync : ILoadable, IDisposable
    {
        /// <summary>
        /// Passed to the stale monitor's timer at construction until SetExpectedUpdateInterval
        /// supplies another value.
        /// </summary>
        private static double DefaultExpectedUpdateFrequency = 1d;
        private static readonly TimeSpan SampleInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// The TimeController offset is resynced only when the new estimate differs by more than
        /// this.
        /// </summary>
        private static readonly TimeSpan SystemTimeSyncTolerance = TimeSpan.FromMilliseconds(1);
        /// <summary>
        /// The PC clock is set only when it is off from the corrected system time by more than
        /// this.
        /// </summary>
        private static readonly TimeSpan PcTimeSyncTolerance = TimeSpan.FromMilliseconds(100);
        private const int MaxSampleSize = 60;

        internal const string ConfigFilename = "TimeSync.xml";

        /// <summary>
        /// Shared between AddSample and DoWorkAsync; AddSample trims it to the most recent
        /// MaxSampleSize entries.
        /// </summary>
        private readonly ConcurrentQueue<UtcTimeSample> samples = new ConcurrentQueue<UtcTimeSample>();
        private ITimeSyncRecordingStrategy recordingStrategy;
        private StaleMonitor staleTimeSyncMonitor;
        private readonly AsyncProcessingLoop asyncProcessingLoop;
        private UtcTimeSyncStrategy syncStrategy;
        private SntpServerBackgroundService sntpServer;
        /// <summary>
        /// 0/1 flag set by AddSample and cleared by DoWorkAsync through Interlocked.Exchange, so
        /// each batch of new samples is processed once.
        /// </summary>
        private int hasNewObs;
        /// <summary>
        /// Counts failed PC clock updates to throttle logging; ApplyConfig resets it.
        /// </summary>
        private int errorCount;

        public UtcTimeSync()
        {
            // Defaults give ApplyConfig a strategy to compare with and unload before any
            // configuration exists.
            Config = new TimeSyncConfig();
            recordingStrategy = RecordingStrategyFactory.Create(RecordingType.None);
            syncStrategy = new UtcTimeSyncNone(this);

            Jitter = null;

            staleTimeSyncMonitor = new StaleMonitor();
            staleTimeSyncMonitor.StaleStateChanged += OnIsStaleChanged;
            staleTimeSyncMonitor.StartTimer(DefaultExpectedUpdateFrequency);

            // Built here but started only in OnLoaded.
            asyncProcessingLoop = new AsyncProcessingLoop() { Interval = SampleInterval };
        }

        private string WorkingFilePath
        {
            get { return Path.Combine(Common.Config.LocalConfigProjectFolder, ConfigFilename); }
        }

        public void LoadConfig(string filePath = null)
        {
            // A null path falls back to the project config folder.
            filePath = filePath ?? WorkingFilePath;

            // A missing file leaves the current Config untouched.
            if (!File.Exists(filePath))
            {
                return;
            }

            try
            {
                var doc = XDocument.Load(filePath);
                // Without a TimeSync root element the file is ignored and Config keeps its values.
                var xTimeSync = doc.Element("TimeSync");
                if (xTimeSync != null)
                {
                    Config.FromXElement(xTimeSync);
                }
            }
            catch (Exception e)
            {
                // Load errors are only traced, so a corrupt file leaves defaults or earlier values
                // in place.
                Trace.WriteLine("Failed to load time sync configuration: " + e.Message);
            }
        }

        public void SaveConfig()
        {
            var filePath = WorkingFilePath;
            try
            {
                var dir = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrWhiteSpace(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                var doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("4D Nav TimeSync Configuration"));
                doc.Add(Config.ToXElement("TimeSync"));
                // Writing to a .tmp file first means the existing config is replaced only after a
                // complete write.
                doc.Save(filePath + ".tmp");
                if (File.Exists(filePath)) File.Replace(filePath + ".tmp", filePath, null); else File.Move(filePath + ".tmp", filePath);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to save time sync configuration: " + e.Message);
            }
        }

        public TimeSyncConfig Config { get; private set; }

        public TimeSpan SystemToUtcOffset { get; private set; }
        public bool TimeSyncSourceIsAlive { get; private set; }
        public string TimeSyncSourceStatus
        {
            get
            {
                if (TimeSyncSourceIsAlive)
                {
                    return "Time sync source is active";
                }

                // Tells an unconfigured source (no strategy, or the None strategy) apart from a
                // configured one that has gone stale.
                return syncStrategy is UtcTimeSyncNone || syncStrategy == null
                    ? "Time sync source is not configured"
                    : "Time sync source is NOT active";
            }
        }

        public TimeSpan? Jitter { get; private set; }

        /// <summary>
        /// Derived from the runtime type of the current recording strategy; any other type reports
        /// None.
        /// </summary>
        internal RecordingType RecordingType
        {
            get
            {
                switch (recordingStrategy)
                {
                    case AsciiRecordingStrategy _:
                        return RecordingType.Ascii;
                    case BinaryRecordingStrategy _:
                        return RecordingType.Binary;
                    default:
                        return RecordingType.None;
                }
            }
        }

        public void UpdateConfig(TimeSyncConfig config)
        {
            // Take a copy to avoid it being modified from the UI when we are applying the settings.
            Config = new TimeSyncConfig(config);

            // Apply before saving so the running state matches what is written, then tell
            // listeners.
            ApplyConfig();
            SaveConfig();
            NotifyConfigChanged();
        }

        private void ApplyConfig()
        {
            errorCount = 0;

            UpdateLeapSeconds();
            UpdateRecordingStrategy();

            // Computed before the old strategy is torn down. When the method changes, the queued
            // samples came from the old source and are discarded.
            var methodChanged = Config.Method != syncStrategy.UtcSyncMethod;
            syncStrategy?.Unload();
            syncStrategy?.OnUnloaded();
            syncStrategy?.Dispose();

            if (methodChanged)
            {
                ClearSamplesQueue();
            }

            // The new strategy is loaded after the old one is unloaded, disposed and replaced, so
            // only one strategy is ever active.
            syncStrategy = CreateStrategy(Config, this);
            syncStrategy.Load();
            syncStrategy.OnLoaded();

            UpdateSntpServer();
        }

        private void UpdateSntpServer()
        {
            // An unchanged SNTP configuration keeps the running server; any difference stops it
            // and starts a new one if enabled.
            if (sntpServer != null && sntpServer.Config.Equals(Config.SntpServerConfig))
            {
                return;
            }

            // Stop and start are not awaited; the start runs on the thread pool.
            sntpServer?.StopAsync(CancellationToken.None);
            sntpServer = null;
            if (!Config.SntpServerConfig.IsEnabled)
            {
                return;
            }

            sntpServer = new SntpServerBackgroundService(Config.SntpServerConfig);
            Task.Run(() => sntpServer.StartAsync(CancellationToken.None));
        }

        private static UtcTimeSyncStrategy CreateStrategy(TimeSyncConfig config, UtcTimeSync utcTimeSync)
        {
            switch (config.Method)
            {
                case UtcSyncMethod.None:
                    return new UtcTimeSyncNone(utcTimeSync);
                case UtcSyncMethod.Local:
                    return new UtcTimeSyncLocal(utcTimeSync);
                case UtcSyncMethod.OnePps:
                    // The 1PPS and message strategies get their data sources looked up by the IDs
                    // stored in the config.
                    return new UtcTimeSyncOnePps(utcTimeSync)
                    {
                        OnePpsDataSource = TimeSyncConfig.FindOnePpsDataSource(config.OnePpsDataSourceId),
                    };
                case UtcSyncMethod.Message:
                    return new UtcTimeSyncMessage(utcTimeSync)
                    {
                        DataSource = TimeSyncConfig.FindMessageTimeDataSource(config.MessageDataSourceId),
                        MessageLatency = config.MessageLatency
                    };
                case UtcSyncMethod.Network:
                    return new NetworkTimeSyncStrategy(utcTimeSync)
                    {
                        MessageLatency = config.MessageLatency,
                    };
                default:
                    // An unknown method throws out of ApplyConfig before the SNTP server is
                    // updated.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void UpdateLeapSeconds()
        {
            // Update relevant time controllers with any changes to leap seconds
            GpsTime.LeapSeconds = Config.GpsLeapSeconds;
            GalileoTime.LeapSeconds = Config.GalileoLeapSeconds;
            BeiDouTime.LeapSeconds = Config.BeiDouLeapSeconds;
        }

        private void ClearSamplesQueue()
        {
            // Dequeues until empty, since this queue type is cleared here by dequeuing.
            while (samples.Count > 0)
            {
                samples.TryDequeue(out _);
            }
        }

        private void UpdateRecordingStrategy()
        {
            // An unchanged type keeps the existing recorder instead of recreating it.
            if (RecordingType == Config.RecordingType)
            {
                return;
            }

            recordingStrategy?.Dispose();
            recordingStrategy = RecordingStrategyFactory.Create(Config.RecordingType);
        }

        public void SetExpectedUpdateInterval(TimeSpan updateInterval)
        {
            // Holds seconds per update; its reciprocal is passed on, so an interval of 0.5 s
            // starts the timer with 2. Zero or negative intervals are ignored and the previous
            // timer stays.
            var frequency = updateInterval.TotalSeconds;
            if (frequency <= 0)
            {
                return;
            }

            staleTimeSyncMonitor.StartTimer(1.0 / frequency);
        }

        internal void SetNetworkTimeMessage(NetworkMessageUtc networkTimeMessage)
        {
            if (networkTimeMessage == null)
            {
                return;
            }

            (syncStrategy as NetworkTimeSyncStrategy)?.SetTimeMessage(networkTimeMessage);
        }

        internal void AddSample(UtcTimeSample sample)
        {
            samples.Enqueue(sample);

            // Only keep the most recent 60;
            while (samples.Count > MaxSampleSize)
            {
                samples.TryDequeue(out _);
            }

            // Resets the stale timer, which keeps TimeSyncSourceIsAlive true while samples arrive.
            staleTimeSyncMonitor.PetTheDog();

            Interlocked.Exchange(ref hasNewObs, 1);
        }

        private Task DoWorkAsync()
        {
            if (Interlocked.Exchange(ref hasNewObs, 0) != 1)
            {
                return Task.CompletedTask;
            }

            // A snapshot, so samples added during processing wait for the next pass.
            var localSamples = samples.ToList();
            var count = localSamples.Count;
            // With no active strategy or no samples, nothing is computed, but Updated still fires.
            if (syncStrategy != null && !(syncStrategy is UtcTimeSyncNone) && count > 0)
            {
                // Taken before sorting, because sorting reorders the list; its SystemTime stamps
                // the recorded entry.
                var latestSample = localSamples.Last();
                // Sort by time
                localSamples.Sort((x, y) => x.SystemToUtcOffset.CompareTo(y.SystemToUtcOffset));

                // Poorly named variables. a = first non-outlier, b = last non-outlier
                var indexOuterA = 0;
                // Exclusive end index, so the window is [indexOuterA, indexOuterB).
                var indexOuterB = count;

                // Get window size. We are going to trim off the top/bottom 20%
                var windowSize = count - count * 4 / 10;

                // Each pass drops one end, so the loop stops with exactly windowSize samples left.
                while (indexOuterB - indexOuterA > windowSize)
                {
                    // Compute median
                    var median = localSamples[(indexOuterB + indexOuterA) / 2].SystemToUtcOffset;

                    // Remove lowest or highest, whichever is furthest away from the median.
                    var topAwayBy = localSamples[indexOuterB - 1].SystemToUtcOffset - median;
                    var bottomAwayBy = median - localSamples[indexOuterA].SystemToUtcOffset;
                    // On a tie the top sample is dropped.
                    if (topAwayBy >= bottomAwayBy)
                    {
                        indexOuterB--;
                    }
                    else
                    {
                        indexOuterA++;
                    }
                }

                // Find offset
                double sum = 0;
                double sumOfDeltas2 = 0;
                for (var i = indexOuterA; i < indexOuterB; i++)
                {
                    var offsetSample = localSamples[i].SystemToUtcOffset;
                    sum += offsetSample.Ticks;

                    // Also find the total delta^2
                    if (i > indexOuterA)
                    {
                        var deltaTicks = offsetSample.Ticks - localSamples[i - 1].SystemToUtcOffset.Ticks;
                        sumOfDeltas2 += deltaTicks * deltaTicks;
                    }
                }

                // The window now holds exactly windowSize samples, so this is their mean offset in
                // ticks.
                var offset = sum / windowSize;
                // The root of the summed squared gaps between neighbouring sorted offsets, divided
                // by windowSize. For offsets 10, 12 and 15 ticks the gaps 2 and 3 give sqrt(13/3),
                // about 2.08 ticks.
                var jitter = Math.Sqrt(sumOfDeltas2 / windowSize);

                SystemToUtcOffset = TimeSpan.FromTicks((long)offset);
                Jitter = TimeSpan.FromTicks((long)jitter);

                // Check to see what the system clock would be set to after we adjust.
                var newSystemToUtcOffset = new DateTime((long)offset, DateTimeKind.Utc);

                if ((newSystemToUtcOffset - TimeController.SystemToUtcOffset).Duration() > SystemTimeSyncTolerance)
                {
                    TimeController.SyncSysToUtc(newSystemToUtcOffset);
                }

                // Update PC
                if (Config.SyncPcTime)
                {
                    var adjustmentTicks = (long)offset;
                    // The PC clock should read system time plus the offset; only a gap larger than
                    // PcTimeSyncTolerance triggers a set.
                    var expectedPcTicks = adjustmentTicks + TimeController.SystemNow.Ticks;
                    var tolerance = Math.Abs(DateTime.UtcNow.Ticks - expectedPcTicks);
                    if (tolerance > PcTimeSyncTolerance.Ticks)
                    {
                        try
                        {
                            var currentTime = DateTime.UtcNow;
                            var newTime = new DateTime(adjustmentTicks + TimeController.SystemNow.Ticks, DateTimeKind.Utc);
                            Win32SystemTime.SetClock(newTime);
                            Trace.WriteLine($"Adjust PC clock by {newTime - currentTime:G} to {newTime:O}");
                        }
                        catch (Exception e)
                        {
                            // Logs the first failure and every 120th after it; the message shows
                            // the count after incrementing, so the first log says 1.
                            if (errorCount++ % 120 == 0)
                            {
                                Trace.WriteLine($"Error: Failed to update PC time {errorCount} times: {e.Message}");
                            }
                        }
                    }
                }

                // Jitter was assigned just above, so Value is non-null here.
                recordingStrategy.Write(latestSample.SystemTime, newSystemToUtcOffset, Jitter.Value);
            }

            // Raised directly, without the try/catch that NotifyUpdated wraps around handlers.
            Updated?.Invoke(this, EventArgs.Empty);

            return Task.CompletedTask;
        }

        public void Load()
        {
            LoadConfig(filePath: null);
        }

        public void OnLoaded()
        {
            // Applying first ensures a strategy and recorder exist before the loop's first pass.
            ApplyConfig();

            asyncProcessingLoop.Start(DoWorkAsync, CancellationToken.None);
        }

        public void Unload()
        {
            // The loop stops before the strategy unloads, so no pass runs against a strategy being
            // torn down.
            asyncProcessingLoop.Stop();

            syncStrategy?.Unload();
        }

        public void OnUnloaded()
        {
            syncStrategy?.OnUnloaded();
            recordingStrategy.Dispose();
        }

        public event EventHandler<EventArgs> ConfigChanged;
        public void NotifyConfigChanged()
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot cause
            // a null invocation.
            var handler = ConfigChanged;
            if (handler == null)
            {
                return;
            }

            // Handler exceptions are swallowed so a failing listener cannot abort UpdateConfig.
            try
            {
                // Notify clients that the Settings have been changed
                handler(this, EventArgs.Empty);
            }
            catch
            {
                // no-op
            }
        }

        public event EventHandler<EventArgs> Updated;
        public void NotifyUpdated()
        {
            var handler = Updated;
            if (handler == null)
            {
                return;
            }

            try
            {
                handler(this, EventArgs.Empty);
            }
            catch
            {
                // no-op
            }
        }

        protected void OnIsStaleChanged(object sender, EventArgs<bool> e)
        {
            // Alive is the inverse of the monitor's stale state.
            TimeSyncSourceIsAlive = !e.Value;
        }

        public void Dispose()
        {
            try
            {
                // Unsubscribed before disposal so no stale-state callback reaches this instance
                // afterwards.
                staleTimeSyncMonitor.StaleStateChanged -= OnIsStaleChanged;
                staleTimeSyncMonitor.Dispose();
                staleTimeSyncMonitor = null;
                syncStrategy?.Dispose();
            }
            catch
            {
            }
        }
    }
}
