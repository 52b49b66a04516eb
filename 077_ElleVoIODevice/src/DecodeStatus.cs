/*
 * Tracks how well an incoming data stream is decoding: running counts of sentences, errors and
 * exceptions, the last ten error and exception messages, and a watchdog that turns missing data
 * into a ValidityStatus. A one-shot timer fires after each expected update interval, increments a
 * no-data counter and re-arms itself while an interval is set, and the data path calls PetTheDog
 * to reset that counter. Five missed intervals give Warning and ten give Error. Each change of
 * status raises StatusChanged, on the timer thread when a tick caused it.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using ElleVo.Common.Time;
using ElleVo.Common.Events;
using ETime = ElleVo.Common.Time.TimeController;

namespace ElleVo.IODevice
{
    public class DecodeStatus : IDisposable
    {
        public DecodeStatus(TimeSpan? expectedUpdateInterval = null)
        {
            // The timer starts disarmed and first fires once ExpectedUpdateInterval is assigned
            // just below.
            timer = new Timer(OnTimerTick);
            ExpectedUpdateInterval = expectedUpdateInterval ?? DefaultExpectedUpdateInterval;
            Errors = 0;
            ErrorMessages = new List<string>();
            Exceptions = 0;
            ExceptionMessages = new List<string>();
            // Starting at the maximum means the first tick before any data yields Error (count
            // 11), not Ok.
            noDataCount = MaxNoDataCount;
            ValidityStatus = ValidityStatus.Ok;
        }

        public TimeSpan? ExpectedUpdateInterval
        {
            get { return expectedUpdateInterval; }
            set
            {
                expectedUpdateInterval = value;
                // Arms a single shot after the interval, and the period Never keeps it from
                // repeating, so OnTimerTick has to re-arm it. Null disarms with -1, the timer's
                // infinite value.
                if (expectedUpdateInterval != null)
                    timer.Change(expectedUpdateInterval.Value, Never);
                else
                    timer.Change(-1, -1);
            }
        }

        public int Sentences
        {
            get { return sentences; }
            set { sentences = value; }
        }

        public TimeSpan LastDecodeSysTime { get; set; }
        public DateTime LastDecodeUtcTime { get { return ETime.UtcFromSystem(LastDecodeSysTime); } }

        public int Errors { get; set; }
        public List<string> ErrorMessages { get; protected set; }
        public int Exceptions { get; set; }
        public List<string> ExceptionMessages { get; protected set; }

        public ValidityStatus ValidityStatus
        {
            get { return validityStatus; }
            set
            {
                if (validityStatus == value)
                    return;
                validityStatus = value;
                NotifyStatusChanged(validityStatus);
            }
        }

        /// <summary>
        /// The reset is atomic because the timer thread increments the same counter. The status
        /// itself changes only at the next tick, which then counts 1 and reports Ok.
        /// </summary>
        public void PetTheDog() { Interlocked.Exchange(ref noDataCount, 0); }

        /// <summary>
        /// Keeps at most ten messages by dropping the oldest first. The text is "time : message",
        /// followed by messageWithError in parentheses when it is not null.
        /// </summary>
        public void UpdateErrors(DateTime messageTime, string errorMessage, string messageWithError = null)
        {
            Errors++;
            while (ErrorMessages.Count >= ErrorMessageListLength)
                ErrorMessages.RemoveAt(0);
            ErrorMessages.Add(messageTime.ToString() + " : " + errorMessage + ((messageWithError != null) ? " (" + messageWithError + ")" : ""));
        }

        /// <summary>
        /// Uses the same bounded list, but stamps the entry with the current UTC time from the time
        /// controller.
        /// </summary>
        public void UpdateErrors(string errorMessage)
        {
            Errors++;
            while (ErrorMessages.Count >= ErrorMessageListLength)
                ErrorMessages.RemoveAt(0);
            ErrorMessages.Add(ETime.UtcNow.ToString() + " : " + errorMessage);
        }

        /// <summary>
        /// Mirrors UpdateErrors for exceptions, with the same ten-entry limit.
        /// </summary>
        public void UpdateExceptions(DateTime messageTime, string exceptionMessage, string messageWithException = null)
        {
            Exceptions++;
            while (ExceptionMessages.Count >= ErrorMessageListLength)
                ExceptionMessages.RemoveAt(0);
            ExceptionMessages.Add(messageTime.ToString() + " : " + exceptionMessage + ((messageWithException != null) ? " (" + messageWithException + ")" : ""));
        }

        public void UpdateExceptions(string exceptionMessage)
        {
            Exceptions++;
            while (ExceptionMessages.Count >= ErrorMessageListLength)
                ExceptionMessages.RemoveAt(0);
            ExceptionMessages.Add(ETime.UtcNow.ToString() + " : " + exceptionMessage);
        }

        #region Notifications

        public event EventHandler<EventArgs<ValidityStatus>> StatusChanged;

        void NotifyStatusChanged(ValidityStatus status)
        {
            var eh = StatusChanged;
            if (eh != null)
                eh(this, new EventArgs<ValidityStatus>(status));
        }

        #endregion

        /// <summary>
        /// With the default one-second interval and data stopping right after PetTheDog, ticks
        /// count 1 to 4 as Ok, 5 to 9 as Warning and 10 onward as Error.
        /// </summary>
        void OnTimerTick(object state)
        {
            // The empty catch below swallows exceptions from StatusChanged handlers, which keeps
            // the timer thread alive and lets the re-arm still run.
            try
            {
                var noData = Interlocked.Increment(ref noDataCount);
                if (noData >= MaxNoDataCount)
                    ValidityStatus = ValidityStatus.Error;
                else if (noData >= WarningNoDataCount)
                    ValidityStatus = ValidityStatus.Warning;
                else
                    ValidityStatus = ValidityStatus.Ok;
            }
            catch { }

            // The interval is read once into a local because Dispose may null the field between
            // the check and the use. A re-arm that races with Dispose surfaces as
            // ObjectDisposedException and is ignored.
            var interval = expectedUpdateInterval;
            if (interval != null)
            {
                try { timer.Change(interval.Value, Never); }
                catch (ObjectDisposedException) { }
            }
        }

        #region IDisposable

        /// <summary>
        /// Clearing the interval first stops a tick already in progress from re-arming the timer.
        /// </summary>
        public void Dispose()
        {
            expectedUpdateInterval = null;
            timer.Dispose();
        }

        #endregion

        const int WarningNoDataCount = 5;
        const int MaxNoDataCount = 10;
        const int ErrorMessageListLength = 10;
        static readonly TimeSpan DefaultExpectedUpdateInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// A period of -1 ms is the timer's infinite value, so every arm is a one-shot.
        /// </summary>
        static readonly TimeSpan Never = TimeSpan.FromTicks(-1 * TimeSpan.TicksPerMillisecond);

        ValidityStatus validityStatus;
        Timer timer;
        int noDataCount;
        TimeSpan? expectedUpdateInterval;
        int sentences;
    }
}
