/*
 * Records a logging session for one data source. While started, each observation is added to a
 * Fix, which supplies statistics over the selector's value, and is appended as a "time,value" line
 * to obs.txt. Each raw data sentence is written as ASCII to raw.txt. Start opens the files,
 * subscribes to the source and stamps the start time; Stop unsubscribes, stamps the end time and
 * closes the files. Changes in the Fix are re-raised to subscribers as DepthFixChanged.
 */
using ElleVo.Common;
using ElleVo.Common.Fixes;
using static ElleVo.Common.MathUtils;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace ElleVo.NavViewCore
{
    public class FixLogger<T> where T : Observation
    {
        private Fix<T> fix;
        private DataSource<T> dataSource;
        private TimeSpan? startTime;
        private TimeSpan? endTime;
        private StreamWriter dataSentenceWriter;
        private StreamWriter observationWriter;

        /// <summary>
        /// Maps an observation to the single number that the Fix aggregates and that each obs.txt
        /// line logs.
        /// </summary>
        private Func<T, double> selector;

        /// <summary>
        /// A null selector throws ArgumentNullException. The Fix is created here, so statistics are
        /// available before Start.
        /// </summary>
        public FixLogger(Func<T, double> selector, DataSource<T> dataSource)
        {
            if (selector == null)
            {
                throw new ArgumentNullException();
            }

            this.selector = selector;

            this.dataSource = dataSource;

            fix = new Fix<T>(selector);
            // Every change in the Fix is forwarded through NotifyFixChanged.
            fix.Changed += (o, e) => this.NotifyFixChanged();
        }

        public Fix<T> Fix
        {
            get { return fix; }
        }
        public TimeSpan? StartTime
        {
            get { return startTime; }
        }
        public TimeSpan? EndTime
        {
            get { return endTime; }
        }

        /// <summary>
        /// Returns the same value as AcceptedCount, or 0 when there is no Fix.
        /// </summary>
        public int SampleCount
        {
            get
            {
                if (this.fix == null)
                {
                    return 0;
                }

                return this.fix.AcceptedCount;
            }
        }

        /// <summary>
        /// After Stop, this is the fixed span from start to end. While running it is measured
        /// against the current system time; for example, a start at 10:00:00 read at 10:00:30 gives
        /// 30 s. Before Start, startTime is null, so the lifted subtraction yields null.
        /// </summary>
        public TimeSpan? ElapsedTime
        {
            get
            {
                if (endTime.HasValue)
                {
                    return endTime - startTime;
                }
                else
                {
                    return TimeController.SystemNow - startTime;
                }
            }
        }

        public int AcceptedCount
        {
            get
            {
                if (this.Fix != null)
                {
                    return this.Fix.AcceptedCount;
                }

                return 0;
            }
        }

        /// <summary>
        /// Each point's timestamp is converted from UTC to the display kind, and its value comes
        /// from the selector.
        /// </summary>
        public TimeSeriesData GetTimeSeries()
        {

            if (this.Fix != null)
            {
                return this.Fix.GetTimeSeries(o => new TimeSeriesItem
                {
                    TimeStamp = DateTimePreferences.ToDisplayKind(o.UtcTime),
                    Value = this.selector(o)
                });
            }

            return null;
        }

        public Histogram GetHistogram(int numBuckets)
        {
            if (this.Fix != null)
            {
                return this.Fix.GetHistogram(numBuckets);
            }

            return null;
        }

        public Type ObservationType
        {
            get { return this.dataSource.ObservationType; }
        }

        /// <summary>
        /// Returns 0 when there is no Fix; StdDev below does the same.
        /// </summary>
        public double Average
        {
            get
            {
                if (this.fix != null)
                {
                    return this.fix.Average();
                }

                return 0;
            }
        }

        public double StdDev
        {
            get
            {
                if (this.fix != null)
                {
                    return this.fix.StandardDeviation();
                }

                return 0;
            }
        }

        public bool IsStarted
        {
            get { return this.startTime.HasValue; }
        }

        public bool IsStopped
        {
            get { return this.endTime.HasValue; }
        }
        public string RelativeFilePath { get; set; }

        /// <summary>
        /// Writers are opened before subscribing, so they exist when the first event arrives. If
        /// opening fails, the error is only traced and logging still starts. The handlers then skip
        /// the missing writer while the Fix keeps accumulating.
        /// </summary>
        public void Start(string filePath, List<string> headerData = null)
        {
            OpenWriters(filePath, headerData);

            this.dataSource.NewObservation += this.OnNewObservation;
            this.dataSource.NewDataSentence += this.OnNewDataSentence;

            this.startTime = TimeController.SystemNow;
        }

        /// <summary>
        /// Unsubscribes before closing the writers, so no handler writes to a closed stream.
        /// </summary>
        public void Stop()
        {
            this.dataSource.NewObservation -= this.OnNewObservation;
            this.dataSource.NewDataSentence -= this.OnNewDataSentence;

            this.endTime = TimeController.SystemNow;

            CloseWriters();
        }

        private void OpenWriters(string filePath, List<string> headerData)
        {
            try
            {
                var utcNow = TimeController.UtcNow;

                var sensorId = this.dataSource.FullName;
                foreach (var invalidChar in Path.GetInvalidFileNameChars())
                {
                    sensorId = sensorId.Replace(invalidChar, '_');
                }

                // filePath names a directory, created if it is missing. raw.txt and obs.txt inside
                // it are created or overwritten.
                Directory.CreateDirectory(filePath);

                dataSentenceWriter = new StreamWriter(Path.Combine(filePath, "raw.txt"));
                observationWriter = new StreamWriter(Path.Combine(filePath, "obs.txt"));

                if (headerData != null)
                {
                    foreach (var s in headerData)
                    {
                        // Header lines are prefixed with an apostrophe to set them apart from the
                        // "time,value" data lines.
                        observationWriter.WriteLine("'" + s);
                    }
                }

                Trace.WriteLine(String.Format("Logging depth data to {0}", filePath));
            }
            catch (Exception e)
            {
                // Any failure here is only traced. A writer that was not created stays null.
                Trace.WriteLine(e.Message.ToString());
            }
        }

        private void CloseWriters()
        {
            try
            {
                this.dataSentenceWriter.Close();
                this.observationWriter.Close();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message.ToString());
            }
        }

        public event EventHandler<EventArgs> DepthFixChanged;

        /// <summary>
        /// Exceptions thrown by subscribers are swallowed, so they do not propagate back into the
        /// Fix's Changed event.
        /// </summary>
        public void NotifyFixChanged()
        {
            var handler = DepthFixChanged;
            if (handler != null)
            {
                try
                {
                    handler(this, EventArgs.Empty);
                }
                catch
                {
                }
            }
        }

        private void OnDepthFixChanged(object sender, EventArgs e)
        {
            this.NotifyFixChanged();
        }

        /// <summary>
        /// Null event args or a null observation are ignored. The observation reaches the Fix even
        /// when no file is being written. The time is written in invariant culture, and write
        /// errors are swallowed.
        /// </summary>
        private void OnNewObservation(object sender, ObservationEventArgs<T> e)
        {
            if (e != null && e.Observation != null)
            {
                this.fix.Add(e.Observation);

                if (this.observationWriter != null)
                {
                    try
                    {
                        this.observationWriter.WriteLine(string.Format("{0},{1}", e.Observation.UtcTime.ToString(CultureInfo.InvariantCulture), selector(e.Observation)));
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void OnNewDataSentence(object sender, DataSentenceEventArgs e)
        {
            if (this.dataSentenceWriter != null)
            {
                try
                {
                    // The whole packet is decoded as ASCII and written without an added separator,
                    // so raw.txt holds the sentences as received. Bytes outside ASCII become '?'.
                    var packetString = Encoding.ASCII.GetString(e.DataSentence.Data, 0, e.DataSentence.Data.Length);
                    this.dataSentenceWriter.Write(packetString);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same as Stop.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }
}
