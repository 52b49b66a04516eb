/*
 * QueryScheduleConfig holds one schedule's settings, writes them to XML and reads them back, and
 * compares all fields for equality. QuerySchedule owns a config and runs a background loop. Start
 * cancels any earlier loop and starts a new one. RunLoop waits for each cron occurrence, then
 * calls RunAsync, which imports the query file, runs it over the period ending at that occurrence
 * and writes a CSV. The cancellation source is the shared state that Start and Stop replace.
 * LastRunUtc and LastResult record the outcome for callers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cronos;
using ElleVo.Common.Extensions;
using ElleVo.DataArchive.Interfaces;
using ElleVo.DataArchive.Query.Persistence;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// Settings of one scheduled query: the exported query file to run, when (a cron expression in
    /// UTC), over how long a period before the run time, at which output interval, and where the
    /// results are written.
    /// </summary>
    internal class QueryScheduleConfig : IEquatable<QueryScheduleConfig>
    {
        /// <summary>
        /// Five-field cron for minute 0 of hour 0 every day, that is a daily run at midnight UTC.
        /// </summary>
        public const string DefaultCronExpression = "0 0 * * *";

        public QueryScheduleConfig()
        {
        }

        public QueryScheduleConfig(QueryScheduleConfig other)
        {
            UpdateFrom(other);
        }

        public QueryScheduleConfig(XElement element)
        {
            // Missing elements fall back to defaults. A missing Id gets a new Guid, so each load
            // of such an element yields a distinct schedule.
            Id = element.GetElementValue("Id", Guid.NewGuid());
            Name = element.GetElementValue("Name", string.Empty);
            QueryPath = element.GetElementValue("QueryPath", string.Empty);
            CronExpression = element.GetElementValue("CronExpression", DefaultCronExpression);
            OutputPath = element.GetElementValue("OutputPath", string.Empty);
            QueryDuration = element.GetElementValue("QueryDuration", TimeSpan.FromDays(1));
            QueryInterval = element.GetElementValue("QueryInterval", TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// A new schedule queries one day of data at one-second rows, run daily at midnight.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = "New Schedule";
        public string QueryPath { get; set; } = string.Empty;
        public string CronExpression { get; set; } = DefaultCronExpression;
        public string OutputPath { get; set; } = string.Empty;
        public TimeSpan QueryDuration { get; set; } = TimeSpan.FromDays(1);
        public TimeSpan QueryInterval { get; set; } = TimeSpan.FromSeconds(1);

        public void UpdateFrom(QueryScheduleConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            QueryPath = other.QueryPath;
            CronExpression = other.CronExpression;
            OutputPath = other.OutputPath;
            QueryDuration = other.QueryDuration;
            QueryInterval = other.QueryInterval;
        }

        /// <summary>
        /// The element names match those read by the XElement constructor, so a config survives a
        /// round trip.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("QueryPath", QueryPath),
                new XElement("CronExpression", CronExpression),
                new XElement("OutputPath", OutputPath),
                new XElement("QueryDuration", QueryDuration),
                new XElement("QueryInterval", QueryInterval));
        }

        public bool Equals(QueryScheduleConfig other)
        {
            // All seven settings take part, so a copy made by UpdateFrom compares equal.
            return other != null && Id == other.Id && Name == other.Name && QueryPath == other.QueryPath &&
                   CronExpression == other.CronExpression && OutputPath == other.OutputPath &&
                   QueryDuration == other.QueryDuration && QueryInterval == other.QueryInterval;
        }

        public override bool Equals(object obj) => Equals(obj as QueryScheduleConfig);

        /// <summary>
        /// Hashing by Id alone stays consistent with Equals, because equal configs always share an
        /// Id.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();
    }

    /// <summary>
    /// One scheduled query: waits for each occurrence of its cron expression, then runs the query
    /// over the period that ends then and writes the rows to a CSV file in the output folder.
    /// </summary>
    internal class QuerySchedule : ISaveConfig, IDisposable
    {
        private readonly IQueryableDatabaseService databaseService;
        private readonly ISaveConfig owner;
        /// <summary>
        /// Replaced by each Start and null after Stop; the running loop keeps only its token.
        /// </summary>
        private CancellationTokenSource cancellation;

        public QuerySchedule(IQueryableDatabaseService databaseService, ISaveConfig owner, QueryScheduleConfig config)
        {
            this.databaseService = databaseService;
            this.owner = owner;
            Config = config;
        }

        public QueryScheduleConfig Config { get; }

        public string Name => Config.Name;

        public DateTime? LastRunUtc { get; private set; }

        public string LastResult { get; private set; }

        public void UpdateConfig(QueryScheduleConfig config)
        {
            // Values are copied into the existing Config object so holders of that instance see
            // the change. Start then restarts the loop so a new cron expression takes effect.
            if (!ReferenceEquals(config, Config))
                Config.UpdateFrom(config);
            Start();
        }

        public void SaveConfig()
        {
            // With no owner, nothing is saved.
            owner?.SaveConfig();
        }

        /// <summary>The next run time after the given UTC time, or null when the expression has none.</summary>
        public DateTime? GetNextOccurrence(DateTime fromUtc)
        {
            // SpecifyKind marks the value as UTC without converting it, because the cron times are
            // in UTC. Parse throws CronFormatException for a bad expression, which RunLoop
            // catches.
            return Cronos.CronExpression.Parse(Config.CronExpression).GetNextOccurrence(DateTime.SpecifyKind(fromUtc, DateTimeKind.Utc));
        }

        /// <summary>(Re)starts waiting for the next occurrence; an invalid expression stops the schedule.</summary>
        public void Start()
        {
            // Cancels and discards any earlier loop before starting a new one.
            Stop();
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            Task.Run(() => RunLoop(token));
        }

        public void Stop()
        {
            cancellation?.Cancel();
            // Disposing right after Cancel is possible because the loop holds only the token
            // copied at start.
            cancellation?.Dispose();
            cancellation = null;
        }

        private async Task RunLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                DateTime? next;
                try
                {
                    next = GetNextOccurrence(DateTime.UtcNow);
                }
                catch (CronFormatException e)
                {
                    // An invalid expression ends the loop and records the reason; the schedule
                    // stays stopped until Start is called again.
                    LastResult = "Invalid cron expression: " + e.Message;
                    return;
                }
                // Null means the expression has no later occurrence, so the loop ends.
                if (next == null)
                    return;
                var wait = next.Value - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                    await Task.Delay(wait, token).ContinueWith(t => { });
                if (token.IsCancellationRequested)
                    return;
                // The scheduled time, not the actual wake-up time, is used as the period end, so
                // periods line up with the cron times.
                await RunAsync(next.Value, token);
            }
        }

        /// <summary>Runs the query over the period ending at the given time and writes its CSV; returns the file written.</summary>
        public async Task<string> RunAsync(DateTime endTimeUtc, CancellationToken token)
        {
            try
            {
                // A missing file is thrown into the catch below, so it is reported through
                // LastResult like any other failure.
                if (!File.Exists(Config.QueryPath))
                    throw new FileNotFoundException("No query file " + Config.QueryPath);
                var query = DataQueryPersistence.Import(Config.QueryPath);
                query.OutputInterval = Config.QueryInterval;
                // With the default one-day duration and a midnight run, the period runs from the
                // previous midnight to this one.
                var startTimeUtc = endTimeUtc - Config.QueryDuration;
                var results = await query.RunQueryAsync(databaseService, startTimeUtc, endTimeUtc, new Progress<string>(), token);
                // Each row's values are joined with commas as they are.
                var lines = results.QueryResult.Select(row => string.Join(",", row)).ToList();
                // The file is named after the schedule and its end time (yyyyMMdd_HHmmss), so runs
                // with different end times write different files.
                var fileName = Path.Combine(Config.OutputPath, $"{Config.Name}_{endTimeUtc:yyyyMMdd_HHmmss}.csv");
                await results.ExportCsvAsync(lines, fileName);
                LastRunUtc = endTimeUtc;
                LastResult = $"{lines.Count} rows written to {fileName}";
                return fileName;
            }
            catch (Exception e)
            {
                // Any failure, including cancellation, is recorded here and gives null. LastRunUtc
                // keeps the time of the last successful run.
                LastResult = "Query failed: " + e.Message;
                Trace.WriteLine($"Scheduled query {Config.Name} failed: {e.Message}");
                return null;
            }
        }

        public void Dispose()
        {
            // Cancels the background loop.
            Stop();
        }
    }
}
