/*
 * Holds a configurable data query that can be saved to and restored from XML, and the string table
 * its most recent run produced. A run first asks each Formatter to fetch its data. It then walks a
 * sequence of times: the key formatter's timestamps, manual timestamps, or a fixed OutputInterval
 * grid. At each time every formatter formats a value in parallel, and their
 * MostRecentFormattedObservation cells are joined in Formatters order into one row. Each run entry
 * point replaces queryResult before filling it, and AddToFormatters appends another result's rows
 * onto it.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.Framework;
using ElleVo.NavViewCore.Attributes.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// One object serves as both the saved query settings and the IDataQueryResults handed back by
    /// every run method, which all return this.
    /// </summary>
    public class DataQuery : IUniqueName, IDataQueryResults
    {
        private const string DefaultName = "Query";

        /// <summary>
        /// Backing field for OutputInterval, so every assignment goes through the clamp in the
        /// property setter.
        /// </summary>
        private TimeSpan outputInterval;

        /// <summary>
        /// Rows of the last run. Each row holds a time string, then an optional session name or
        /// attribute cells, then each formatter's cells. Every run method replaces this list.
        /// </summary>
        private List<List<string>> queryResult;

        /// <summary>
        /// Default construct
        /// </summary>
        public DataQuery()
        {
            // A new query gets a fresh Id. FromXElement and CopyFrom overwrite it.
            Id = Guid.NewGuid();
            Name = DefaultName;
            Description = string.Empty;
            Formatters = new List<Formatter>();
            KeyId = Guid.Empty;
            // Passes through the clamp, so the default grid step is one second.
            OutputInterval = TimeSpan.FromSeconds(1);
            TimestampKind = DateTimePreferences.DateTimeKindDisplay;
            TimestampFormat = DateTimePreferences.DisplayDateTimeFormat;
            ManualTimes = new ManualTimes();
            OutputType = OutputType.TimeSeries;
        }

        /// <summary>
        /// Construct from XElement
        /// </summary>
        /// <param name="element">Saved XML</param>
        public DataQuery(XElement element) : this() => FromXElement(element);

        /// <summary>
        /// Copy properties from an existing query
        /// </summary>
        /// <param name="query">Query to copy</param>
        public void CopyFrom(DataQuery query)
        {
            // Id is copied as well, so after this call both queries carry the same identity.
            Name = query.Name;
            Id = query.Id;
            Description = query.Description;
            Method = query.Method;
            KeyId = query.KeyId;
            OutputInterval = query.OutputInterval;
            // Clears and refills the existing list instead of assigning query.Formatters, so the
            // two queries do not share one list. The Formatter objects in it are the same
            // instances, though.
            Formatters.Clear();
            Formatters.AddRange(query.Formatters);
            OutputType = query.OutputType;
            TimestampFormat = query.TimestampFormat;
            TimestampKind = query.TimestampKind;
            // ManualTimes, unlike Formatters, is rebuilt through its copy constructor rather than
            // shared.
            ManualTimes = new ManualTimes(query.ManualTimes);
        }

        public void ValidateDataSources()
        {
            // Asks each formatter in turn to check its own data source. Whatever a check does on
            // failure is up to Formatter.
            foreach (var formatter in Formatters)
            {
                formatter.ValidateDataSource();
            }
        }

        /// <summary>
        /// XElement representation of current settings for persisted storage
        /// </summary>
        /// <param name="name">Name of created element</param>
        public XElement ToXElement(XName name)
        {
            // OutputInterval is written as a tick count, and FromXElement reads it back with
            // TimeSpan.FromTicks. Name, Description and OutputType are child elements, and the
            // rest are attributes.
            var element = new XElement(
                name,
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XAttribute("KeyId", KeyId),
                new XAttribute("OutputInterval", OutputInterval.Ticks),
                new XAttribute(nameof(Method), Method),
                new XAttribute(nameof(TimestampKind), TimestampKind),
                new XAttribute(nameof(TimestampFormat), TimestampFormat),
                new XElement(nameof(OutputType), OutputType),
                ManualTimes.ToXElement(nameof(ManualTimes)));
            // The Formatters container is written only when the list is non-empty. FromXElement
            // treats a missing container as no formatters.
            if (Formatters.Any())
            {
                var formatterElement = new XElement("Formatters");
                foreach (var formatter in Formatters)
                {
                    formatterElement.Add(formatter.ToXElement("Formatter"));
                }

                element.Add(formatterElement);
            }

            return element;
        }

        /// <summary>
        /// A null element leaves the defaults set by the constructor untouched.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            // The explicit Guid conversion needs the Id attribute to be present and to parse.
            // Every other field falls back to a default.
            Id = (Guid)element.Attribute("Id");
            // Name falls back to its current value, which is DefaultName when this runs from the
            // XML constructor.
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? string.Empty;
            Method = element.GetAttributeValue<QueryMethod>(nameof(Method), QueryMethod.KeyedByDataSource);

            KeyId = (Guid?)element.Attribute("KeyId") ?? KeyId;
            // The fallback of 1000 ticks is 0.1 ms. The OutputInterval setter then raises it to
            // the 0.1 s minimum.
            OutputInterval = TimeSpan.FromTicks(element.GetAttributeValue("OutputInterval", 1000L));
            var formatterContainer = element.Element("Formatters");
            if (formatterContainer != null)
            {
                // Formatters are appended to the current list. When called through the XML
                // constructor that list starts empty, but on an existing query the loaded
                // formatters are added after the ones already there.
                foreach (XElement formatterElement in formatterContainer.Elements("Formatter"))
                {
                    Formatters.Add(FormatterFactory.Create(formatterElement));
                }
            }
            TimestampKind = element.GetAttributeValue(nameof(TimestampKind), DateTimePreferences.DateTimeKindDisplay);
            TimestampFormat = element.GetAttributeValue(nameof(TimestampFormat), DateTimePreferences.DisplayDateTimeFormat);
            ManualTimes = new ManualTimes(element.Element(nameof(ManualTimes)));
            OutputType = element.GetElementValue(nameof(OutputType), OutputType.TimeSeries);
        }

        /// <summary>
        /// Id of query
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Name of query
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Optional description
        /// </summary>
        public string Description { get; set; }

        public QueryMethod Method { get; set; }

        /// <summary>
        /// DataSource Id of the key sensor
        /// </summary>
        public Guid KeyId { get; set; }

        /// <summary>
        /// Assigned values are clamped into the range 0.1 s to 1 day. For example, assigning 50 ms
        /// stores 0.1 s.
        /// </summary>
        public TimeSpan OutputInterval
        {
            get => outputInterval;

            set => outputInterval = value.Clamp(
                min: TimeSpan.FromSeconds(0.1),
                max: TimeSpan.FromDays(1.0));
        }

        public ManualTimes ManualTimes { get; set; }

        public OutputType OutputType { get; set; }

        public DateTimeKind TimestampKind { get; set; }
        public string TimestampFormat { get; set; }

        /// <summary>
        /// Collection of Formatters for processing data
        /// </summary>
        public List<Formatter> Formatters { get; set; }

        /// <summary>
        /// Set only by FormatFirstItem from the attributeHeaders it receives, and null when none
        /// were given.
        /// </summary>
        public List<string> AttributeHeaders { get; private set; }

        public void RemoveColumn(Formatter item)
        {
            if (Formatters.Contains(item))
            {
                Formatters.Remove(item);
            }
        }

        public void AddColumn(Formatter item)
        {
            Formatters.Add(item);
        }

        /// <summary>
        /// Read-only view of the rows from the last run. It is null until a run method has been
        /// called.
        /// </summary>
        public List<List<string>> QueryResult => queryResult;

        /// <summary>
        /// The two keyed methods can run only when KeyId is set and some formatter has that Id,
        /// since the key formatter supplies the row times. Every other method needs just one
        /// formatter.
        /// </summary>
        public bool CanRun()
        {
            if (Method == QueryMethod.KeyedByDataSource || Method == QueryMethod.MinInterval)
            {
                if (KeyId == Guid.Empty)
                {
                    return false;
                }

                if (Formatters.Any(s => s.Id == KeyId))
                {
                    return true;
                }

                return false;
            }

            return Formatters.Any();
        }

        /// <summary>
        /// Perform a query using the specified config
        /// </summary>
        /// <param name="archiveService">Data service for accessing values</param>
        /// <param name="startTimeUtc">Start time in UTC</param>
        /// <param name="endTimeUtc">End time in UTC</param>
        /// <param name="progress">Progress description for updating status</param>
        /// <param name="cancellationToken">Token to cancel task</param>
        /// <param name="sessions">Optional list of sessions to inject names from</param>
        public async Task<IDataQueryResults> RunQueryAsync(IQueryableDatabaseService archiveService, DateTime startTimeUtc, DateTime endTimeUtc,
            IProgress<string> progress, CancellationToken cancellationToken, IEnumerable<Session> sessions = null)
        {
            // The result is reset first, so a cancelled call returns an empty table rather than
            // rows from the previous run.
            queryResult = new List<List<string>>();
            if (cancellationToken.IsCancellationRequested)
            {
                progress.Report("Operation has been cancelled");
                return this;
            }

            // The span is taken before the manual-times branch widens the start and end. Progress
            // percentages are therefore measured against the requested period.
            var totalTime = endTimeUtc - startTimeUtc;

            // Only MinInterval passes OutputInterval down to PerformQuery as a minimum spacing.
            // The other methods pass null.
            var minIntervalToQuery = Method == QueryMethod.MinInterval ? OutputInterval : (TimeSpan?)null;
            if (Method == QueryMethod.KeyedByDataSource || Method == QueryMethod.MinInterval || Method == QueryMethod.ManualTimes)
            {
                progress.Report($"Query key data for times");
                List<TimeSpan> keyTimes;
                if (Method == QueryMethod.KeyedByDataSource || Method == QueryMethod.MinInterval)
                {
                    var keyFormatter = Formatters.FirstOrDefault(s => s.Id == KeyId);
                    // The key formatter must be queried first, because its TimeStamps become the
                    // row times for the whole run. A false result aborts the run with an
                    // exception.
                    if (await keyFormatter.PerformQuery(archiveService, startTimeUtc, endTimeUtc, minIntervalToQuery, progress, cancellationToken))
                    {
                        keyTimes = keyFormatter.TimeStamps;
                    }
                    else
                    {
                        throw new Exception("No Data for key data set");
                    }
                }
                else
                {
                    keyTimes = GetKeyTimesFromFile();
                    // Set start and end times to allow short time buffer around manual timestamps.
                    startTimeUtc = keyTimes.Min().UtcFromSystem() - TimeSpan.FromSeconds(60);
                    endTimeUtc = keyTimes.Max().UtcFromSystem() + TimeSpan.FromSeconds(60);
                }

                progress.Report($"Finished querying key dataset");

                // Guid.Empty means no formatter is skipped here, because in manual mode none of
                // them already holds its data.
                var keyToUse = Method == QueryMethod.ManualTimes ? Guid.Empty : KeyId;
                // The remaining formatters fetch concurrently, and all of them finish before
                // interpolation starts.
                await Task.WhenAll(Formatters.Where(f => f.Id != keyToUse).Select(s =>
                    s.PerformQuery(archiveService, startTimeUtc, endTimeUtc, minIntervalToQuery, progress, cancellationToken)));
                foreach (var keyTime in keyTimes)
                {
                    var utcTime = keyTime.UtcFromSystem();
                    var timeString = GetTimeString(utcTime);

                    // Example: a 100 s span with a row 25 s after the start gives 25, printed as
                    // "25" by the 00 format. A zero span prints 0 instead of dividing by zero.
                    var completePercent = totalTime > TimeSpan.Zero ? (utcTime - startTimeUtc).TotalSeconds / totalTime.TotalSeconds * 100 : 0;
                    progress.Report($"Interpolating at time {timeString}" +
                                    $"\nPeriod: {startTimeUtc.ToUserString()} - {endTimeUtc.ToUserString()} @{OutputInterval.ToAgeSecondsString()}." +
                                    $"\n{completePercent:00}% complete");
                    // Cancellation is checked after the progress report. Rows built so far stay in
                    // queryResult, and the method still returns normally.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // Formatters compute their values at this time concurrently. The sequential
                    // loop below then reads them back in list order, so the column order stays the
                    // same on every row.
                    Parallel.ForEach(Formatters, f => f.FormatDataAtTime(keyTime));

                    var result = new List<string>();
                    result.Add(timeString);
                    Session session = null;
                    if (sessions != null)
                    {
                        // Adds a session-name column only when a session ends at or after this
                        // time. Rows can therefore differ in width when sessions do not cover the
                        // whole period.
                        session = GetSessionAtTime(sessions, keyTime.UtcFromSystem());
                    }
                    if (session != null)
                    {
                        result.Add(session.Name);
                    }

                    foreach (var formatter in Formatters)
                    {
                        result.AddRange(formatter.MostRecentFormattedObservation);
                    }
                    queryResult.Add(result);
                }
            }
            else
            {
                // Without a key, every formatter is fetched concurrently and rows come from a
                // fixed grid instead of data timestamps.
                await Task.WhenAll(Formatters.Select(s =>
                    s.PerformQuery(archiveService, startTimeUtc, endTimeUtc, minIntervalToQuery, progress, cancellationToken)));

                //printing time series at output interval
                var time = startTimeUtc.SystemFromUtc();
                // The end point is inclusive. Example: from 10:00:00 to 10:00:02 at 1 s gives
                // three rows, at :00, :01 and :02.
                while (time <= endTimeUtc.SystemFromUtc())
                {
                    var utcTime = time.UtcFromSystem();
                    var timeString = GetTimeString(utcTime);

                    var completePercent = totalTime > TimeSpan.Zero ? (utcTime - startTimeUtc).TotalSeconds / totalTime.TotalSeconds * 100 : 0;
                    progress.Report($"Interpolating at time {timeString}" +
                                    $"\nPeriod: {startTimeUtc.ToUserString()} - {endTimeUtc.ToUserString()} @{OutputInterval.ToAgeSecondsString()}." +
                                    $"\n{completePercent:00}% complete");

                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    Parallel.ForEach(Formatters, f => f.FormatDataAtTime(time));

                    var result = new List<string>
                    {
                        timeString,
                    };
                    foreach (var formatter in Formatters)
                    {
                        result.AddRange(formatter.MostRecentFormattedObservation);
                    }
                    queryResult.Add(result);

                    time += OutputInterval; // record data at desired output interval
                }
            }

            return this;
        }

         /// <summary>
         /// Builds a single summary row for the whole period. Each formatter runs its statistics
         /// query, and the row is stamped with the start time.
         /// </summary>
         public async Task<IDataQueryResults> RunRollUpQueryAsync(IQueryableDatabaseService archiveService, DateTime startTimeUtc, DateTime endTimeUtc,
            IProgress<string> progress, CancellationToken cancellationToken, IEnumerable<Session> sessions = null)
        {
            queryResult = new List<List<string>>();
            if (cancellationToken.IsCancellationRequested)
            {
                progress.Report("Operation has been cancelled");
                return this;
            }
            // Statistics for all formatters are fetched concurrently and must all finish before
            // any of them is formatted.
            await Task.WhenAll(Formatters.Select(s => s.PerformStatQuery(archiveService, startTimeUtc, endTimeUtc, progress, cancellationToken)));
            Parallel.ForEach(Formatters, f => f.FormatStatObservations());
            var timeString = GetTimeString(startTimeUtc);
            var result = new List<string> { timeString };
            Session session = null;
            if (sessions != null)
            {
                // The session chosen is the first one, in the given order, whose end is not before
                // the start time.
                session = GetSessionAtTime(sessions, startTimeUtc);
            }
            if (session != null)
            {
                result.Add(session.Name);
            }

            foreach (var formatter in Formatters)
            {
                result.AddRange(formatter.MostRecentFormattedObservation);
            }
            queryResult.Add(result);
            return this;
        }

        /// <summary>
        /// Converts each manual timestamp to UTC, then to the system-time TimeSpan that the
        /// formatters take, keeping the order of ManualTimes.TimeStamps. A timestamp whose Kind is
        /// not Utc goes through ToUniversalTime, which treats Unspecified as local time.
        /// </summary>
        private List<TimeSpan> GetKeyTimesFromFile()
        {
            var keyTimes = new List<TimeSpan>();
            foreach (var manualTime in ManualTimes.TimeStamps)
            {
                DateTime utcTimeValue = (manualTime.Kind == DateTimeKind.Utc) ? manualTime : manualTime.ToUniversalTime();
                keyTimes.Add(TimeController.SystemFromUtc(utcTimeValue));
            }

            return keyTimes;
        }

        /// <summary>
        /// Get appropriate time format from query config representing <paramref name="utcTime"/>.
        /// </summary>
        /// <param name="utcTime">Time to return as string</param>
        /// <returns></returns>
        private string GetTimeString(DateTime utcTime)
        {
            // "POSIX" is a special format value. It prints seconds since the Unix epoch with one
            // decimal in invariant culture, so a time 1.5 s after the epoch gives "1.5", and
            // TimestampKind is ignored.
            if (TimestampFormat == "POSIX")
            {
                return utcTime.ToUnixTime().TotalSeconds.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
            }
            // For Local, the UTC value is converted before formatting. Any other kind formats the
            // UTC value as it is.
            if (TimestampKind == DateTimeKind.Local)
            {
                return utcTime.ToKindLocal().ToString(TimestampFormat, System.Globalization.CultureInfo.InvariantCulture);
            }

            return utcTime.ToString(TimestampFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A variant that runs against one session's data instead of a time window. In the keyed
        /// branch, row times come from ToUserString rather than GetTimeString, so TimestampFormat
        /// does not apply there.
        /// </summary>
        public async Task<IDataQueryResults> RunQueryAsync(IQueryableDataService dataService, Session session,
            IProgress<string> progress, CancellationToken cancellationToken, IEnumerable<string> attributeHeaders = null)
        {
            queryResult = new List<List<string>>();
            if (cancellationToken.IsCancellationRequested)
            {
                progress.Report("Operation has been cancelled");
                return this;
            }

            if (Method == QueryMethod.KeyedByDataSource || Method == QueryMethod.MinInterval)
            {
                progress.Report($"Query key data for times");

                var keyFormatter = Formatters.FirstOrDefault(s => s.Id == KeyId);
                if (await keyFormatter.PerformQuery(dataService, session, progress, cancellationToken))
                {
                    var keyTimes = keyFormatter.TimeStamps;

                    progress.Report($"Finished querying key dataset");
                    // Unlike the archive overload, the other formatters here are queried one after
                    // another, each awaited in turn.
                    foreach (var formatter in Formatters.Where(f => f.Id != KeyId))
                    {
                        await formatter.PerformQuery(dataService, session, progress, cancellationToken);
                    }
                    // Formatters that returned no data are dropped before rows are built, which
                    // also removes their columns. This can include the key formatter itself.
                    RemoveFormattersWithNoObservations();
                    foreach (var keyTime in keyTimes)
                    {
                        var timeString = TimeController.UtcFromSystem(keyTime).ToUserString();

                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                        Parallel.ForEach(Formatters, f => f.FormatDataAtTime(keyTime));

                        var result = new List<string> { timeString };
                        // The session name becomes a column only when it is not blank. The same
                        // holds for every row of this run.
                        if (!string.IsNullOrWhiteSpace(session?.Name))
                        {
                            result.Add(session.Name);
                        }
                        foreach (var formatter in Formatters)
                        {
                            result.AddRange(formatter.MostRecentFormattedObservation);
                        }
                        queryResult.Add(result);
                    }
                }
                else
                {
                    throw new Exception("No Data for key data set");
                }
            }
            else
            {
                foreach (var formatter in Formatters)
                {
                    await formatter.PerformQuery(dataService, session, progress, cancellationToken);
                }

                // AllDataFromSession yields one row from each formatter's first observation. Every
                // other non-keyed method yields a grid over the session's span.
                if (Method == QueryMethod.AllDataFromSession)
                {
                    await FormatFirstItem(session, progress, cancellationToken, attributeHeaders);
                }
                else
                {
                    await FormatDataAtTime(session, progress, cancellationToken);
                }
            }

            return this;
        }

        private async Task FormatFirstItem(Session session, IProgress<string> progress, CancellationToken cancellationToken, IEnumerable<string> attributeHeaders = null)
        {
            // Stores the headers so the caller can label the attribute columns that follow the
            // session name.
            AttributeHeaders = attributeHeaders?.ToList();
            Parallel.ForEach(Formatters, f => f.FormatFirstObservation());
            var result = new List<string>();
            // The single row is stamped with the session end time, marked as UTC so GetTimeString
            // converts it correctly.
            var timeString = GetTimeString(DateTime.SpecifyKind(session.UtcEndTime, DateTimeKind.Utc));
            result.Add(timeString);
            if (!string.IsNullOrWhiteSpace(session?.Name))
            {
                result.Add(session.Name);
            }

            if (attributeHeaders != null && attributeHeaders.Any())
            {
                try
                {
                    // Attribute values are parsed from the session Description, giving one cell
                    // per requested header in header order. A header with no match gets an empty
                    // cell.
                    var fixAttributes = FixAttributeHelpers.FromDbToFixAttribute(session.Description);
                    foreach (var attributeHeader in attributeHeaders)
                    {
                        var matchingAttribute = fixAttributes.FirstOrDefault(s => s.Header == attributeHeader);
                        if (matchingAttribute != null)
                        {
                            result.Add(matchingAttribute.Value);
                        }
                        else
                        {
                            result.Add(string.Empty);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // If parsing fails, an empty cell is appended for each header, and the
                    // exception message goes to Trace instead of stopping the export.
                    foreach (var attributeHeader in attributeHeaders)
                    {
                        result.Add(string.Empty);
                    }
                    Trace.WriteLine(exception.Message);
                }
            }

            foreach (var formatter in Formatters)
            {
                result.AddRange(formatter.MostRecentFormattedObservation);
            }
            queryResult.Add(result);
        }
        /// <summary>
        /// Runs synchronously and returns a completed task. The grid runs from the session's UTC
        /// start to its end inclusive at OutputInterval, in the same way as the non-keyed archive
        /// branch.
        /// </summary>
        private Task FormatDataAtTime(Session session, IProgress<string> progress, CancellationToken cancellationToken)
        {
            var currentTime = session.UtcStartTime;
            var endTime = session.UtcEndTime;
            var totalTime = endTime - currentTime;

            //printing time series at output interval
            var time = currentTime.SystemFromUtc();
            while (time <= endTime.SystemFromUtc())
            {
                var utcTime = time.UtcFromSystem();
                var timeString = GetTimeString(utcTime);

                var completePercent = totalTime > TimeSpan.Zero ? (utcTime - currentTime).TotalSeconds / totalTime.TotalSeconds * 100 : 0;
                progress.Report($"Interpolating at time {timeString}" +
                                $"\nPeriod: {currentTime.ToUserString()} - {endTime.ToUserString()} @{OutputInterval.ToAgeSecondsString()}." +
                                $"\n{completePercent:00}% complete");

                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                Parallel.ForEach(Formatters, f => f.FormatDataAtTime(time));

                var result = new List<string> { timeString };
                if (!string.IsNullOrWhiteSpace(session?.Name))
                {
                    result.Add(session.Name);
                }
                foreach (var formatter in Formatters)
                {
                    result.AddRange(formatter.MostRecentFormattedObservation);
                }
                queryResult.Add(result);
                time += OutputInterval; // record data at desired output interval
            }

            return Task.CompletedTask;
        }

        private void RemoveFormattersWithNoObservations()
        {
            // Removes one formatter at a time until none lacks observations, keeping the remaining
            // ones in their original order.
            while (Formatters.Any(s => !s.HasObservations))
            {
                var formatterToRemove = Formatters.First(s => !s.HasObservations);
                Formatters.Remove(formatterToRemove);
            }
        }

        private Session GetSessionAtTime(IEnumerable<Session> sessions, DateTime time)
        {
            // Returns the first session, in the order given, whose end is at or after the time.
            // The result depends on the caller's ordering, and it is null when every session ends
            // earlier.
            return sessions.FirstOrDefault(s => s.UtcEndTime >= time);
        }

        public void SetFormatters(IEnumerable<Formatter> formatters)
        {
            Formatters.Clear();
            foreach (var formatter in formatters)
            {
                // Each formatter is rebuilt from its XML form through FormatterFactory, rather
                // than adding the given instance to this list.
                Formatters.Add(FormatterFactory.Create(formatter.ToXElement("Formatter")));
            }
        }

        public event EventHandler<EventArgs> Changed;

        public void NotifyChanged()
        {
            // Copying the handler to a local first means a subscriber removed at the same moment
            // cannot leave a null to invoke.
            EventHandler<EventArgs> handler = Changed;
            handler?.Invoke(this, EventArgs.Empty);
        }

        public void ExportCsv(List<string> data, string fileName)
        {
            // The write runs on a thread-pool task that is not awaited, so this returns at once.
            // An error is reported only through the message box.
            Task.Run(() =>
            {
                try
                {
                    File.WriteAllLines(fileName, data);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                }
            });
        }

        public async Task ExportCsvAsync(List<string> data, string fileName)
        {
            await Task.Run(() =>
            {
                // File.CreateText creates or overwrites the file. Exceptions reach the awaiting
                // caller rather than being shown here.
                using (StreamWriter writer = File.CreateText(fileName))
                {
                    foreach (var line in data)
                    {
                        writer.WriteLine(line);
                    }
                }
            });
        }

        public void AddToFormatters(IDataQueryResults other)
        {
            // Rows from the other result are appended after this query's rows, in their existing
            // order.
            QueryResult.AddRange(other.QueryResult);
            // Observations are merged only when both formatter lists are equal element by element,
            // as Formatter defines equality. They are then paired by index.
            var listsEqual = Formatters.SequenceEqual(other.Formatters);
            if (listsEqual)
            {
                for (int i = 0; i < Formatters.Count; i++)
                {
                    Formatters[i].AddObservations(other.Formatters[i]);
                }
            }
        }
    }
}
