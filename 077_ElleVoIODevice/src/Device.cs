/*
 * Base for a data device that owns its IO strategies, a DataSource, a DecodeStatus watchdog and a
 * bounded work queue drained by one background consumer. OnLoaded creates the queue and its
 * cancellation source, starts the consumer, then starts each strategy and subscribes to its raw
 * data. Incoming data is queued with TryAdd and dropped when the queue is full; the consumer hands
 * raw data to HandleReceivedDeviceData and any other queued item to HandleWork. Unload stops the
 * strategies and closes the queue to new items, and OnUnloaded cancels the consumer. Configuration
 * round-trips through ToXElement and FromXElement, with subclass settings in a Config child, and
 * status changes are passed to the application's dispatcher.
 */
using System.Xml.Linq;

using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Helpers;
using ElleVo.Common.Extensions;

using ElleVo.IODevice.IO;
using ElleVo.IODevice.Events;
using ElleVo.IODevice.ViewModels;

using ElleVo.NavViewCore.Observations;

using System;
using System.Collections.Generic;

using System.Windows;
using Application = System.Windows.Application;

using Trace = System.Diagnostics.Trace;

using Caliburn.Micro;
using System.Threading;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Diagnostics;
using ElleVo.Common.Time;
using ElleVo.Common.Threading;
using ElleVo.Common.Events;


namespace ElleVo.IODevice
{
    public abstract class Device : BindableObject, IDevice, ILoadable, IUniqueName, IDisposable, IHaveAlarms
    {
        public static bool RecordOnCreation = false;
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(2);

        /// <summary>
        /// Created lazily by SetPeriodicInterval and disposed on the first Unload.
        /// </summary>
        NonDriftingTimer periodicTimer;
        /// <summary>
        /// Counts consecutive failed enqueues. A successful add resets it to zero.
        /// </summary>
        int overflowCount = 0;
        /// <summary>
        /// Overflow counts 1 to 10 are each traced, then only 20, 30, 40 and so on.
        /// </summary>
        internal static int OverflowReportInterval = 10;

        public static Guid DeviceAlarmCategoryId => new Guid("FA9DD6E6-912C-421A-8179-88DCE8CF56D0");

        public virtual RawFileFormat SupportedRawFileFormats
        { get { return RawFileFormat.ASCII | RawFileFormat.Binary; } }

        #region Serialization

        public abstract XElement ConfigToXElement(XElement element);
        public abstract void ConfigFromXElement(XElement element);

        #endregion
        #region Resources

        public abstract ResourceDictionary Resources { get; }
        public abstract DeviceViewModel CreateViewModel();

        #endregion

        #region Constructors

        protected Device(Guid id)
        {
            Id = id;
            name = "--";
            DataSource = DataSourceFactory.Create(this);
#pragma warning disable 618
            DataSource.CreateConfigurationContext = CreateViewModel;
#pragma warning restore 618

            // A one-second watchdog whose status changes are forwarded through NotifyStatusChanged
            // to the dispatcher.
            DecodeStatus = new DecodeStatus(TimeSpan.FromSeconds(1));
            DecodeStatus.StatusChanged += (o, e) => NotifyStatusChanged(e);
        }

        #endregion

        /// <summary>
        /// Writes the Version and Name attributes, one child per IO strategy in enumeration order,
        /// the update interval and the subclass Config. If ConfigToXElement throws, the Config
        /// child is left out and the rest is still returned.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Name", this.Name));
            int i = 0;
            foreach (var s in IoStrategies)
            {
                element.Add(s.ToXElement(FormatIoStrategyXName(i)));
                ++i;
            }
            // A null interval writes an empty element, which FromXElement skips when reading.
            element.Add(new XElement("ExpectedUpdateInterval", ExpectedUpdateInterval));
            try
            {
                element.Add(ConfigToXElement(new XElement("Config")));
            }
            catch { }
            return element;
        }

        /// <summary>
        /// Index 0 maps to "IO" and index 2 to "IO2". FromXElement uses the same mapping, so the
        /// order of strategies must stay stable between save and load.
        /// </summary>
        string FormatIoStrategyXName(int index) { return (index == 0) ? "IO" : "IO" + index.ToString(); }

        public IoStrategy IoStrategy { get; protected set; }

        public virtual IEnumerable<IoStrategy> IoStrategies
        {
            get
            {
                if (IoStrategy != null)
                    yield return IoStrategy;
            }
        }

        /// <summary>
        /// Reads back what ToXElement wrote. A missing Name attribute keeps the current name.
        /// </summary>
        public void FromXElement(XElement element)
        {
            Name = element.GetAttributeValue<string>("Name", Name);

            var index = 0;
            foreach (var strategy in IoStrategies)
            {
                var ioStrategyElement = element.Element(FormatIoStrategyXName(index));
                // Without a matching IO child, the whole device element is passed on, so a
                // strategy can still read settings stored directly under it.
                strategy.FromXElement(ioStrategyElement ?? element);
                index++;
            }
            var intervalElement = element.Element("ExpectedUpdateInterval");
            if (intervalElement != null && !string.IsNullOrEmpty(intervalElement.Value))
                ExpectedUpdateInterval = (TimeSpan?)intervalElement;
            var configElement = element.Element("Config");
            if (configElement != null)
            {
                try
                {
                    // Config errors are traced and swallowed, so the rest of the device stays
                    // loaded.
                    ConfigFromXElement(configElement);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(
                        string.Format("Failed to load configuration for device {0}: {1}", Name, ex.Message));
                }
            }
        }

        /// <summary>
        /// Only raises ConfigurationChanged; writing the configuration is left to its subscribers.
        /// </summary>
        public void Save() { NotifyConfigurationChanged(); }

        #region IDevice

        public string TypeName { get { return GetType().Name; } }
        public Guid Id { get; private set; }

        string name;
        public string Name { get { return name; } set { if (name != value) { name = value; RaisePropertyChanged("Name"); } } }
        public string Description { get; set; }

        public DataSource DataSource { get; private set; }
        public DecodeStatus DecodeStatus { get; protected set; }

        TimeSpan? expectedUpdateInterval;
        public TimeSpan? ExpectedUpdateInterval
        {
            get { return expectedUpdateInterval; }
            set
            {
                expectedUpdateInterval = value;
                // Keeps the watchdog in step: a new interval re-arms its timer and null disarms
                // it.
                DecodeStatus.ExpectedUpdateInterval = expectedUpdateInterval;
            }
        }

        public virtual ValidityStatus ValidityStatus { get { return DecodeStatus.ValidityStatus; } }
        /// <summary>True from OnLoaded until Unload: the device's IO strategies are started.</summary>
        public bool IsRunning { get; private set; }

        public virtual void Load() { }
        public virtual void OnLoaded()
        {
            // The queue and token must exist before the strategies subscribe below, because
            // OnDataReceived adds to the queue from the strategies' threads.
            cancelationTokenSource = new CancellationTokenSource();
            // Capacity is 100: once 100 items wait, TryAdd fails at once and the item is dropped.
            queue = new BlockingCollection<EventArgs>(new ConcurrentQueue<EventArgs>(), 100);
            // LongRunning gives the blocking consumer its own thread.
            Task.Factory.StartNew(RunConsumer, TaskCreationOptions.LongRunning);

            foreach (var strategy in IoStrategies)
            {
                strategy.Start();
                strategy.RawDataReceived += OnDataReceived;
            }
            IsRunning = true;
        }

        void RunConsumer()
        {
            try
            {
                // The enumeration ends once the queue is marked complete and drained, or throws
                // when the token is cancelled.
                foreach (var items in queue.GetConsumingEnumerable(cancelationTokenSource.Token))
                    // without using '.GetConsumingEnumerable' it would just abort on the first
                    // time it found that there was no data available in the queue...
                    ProcessInputData(items);
            }
            catch (OperationCanceledException)
            {
                // aborted by closing/unloading the device likely
            }
        }

        /// <summary>
        /// Strategies stop and unsubscribe before the queue is closed, so no new raw data arrives.
        /// The consumer still drains items already queued until OnUnloaded cancels it.
        /// </summary>
        public virtual void Unload()
        {
            IsRunning = false;
            foreach (var strategy in IoStrategies)
            {
                strategy.Stop();
                strategy.RawDataReceived -= OnDataReceived;
            }

            if (queue != null)
                queue.CompleteAdding();

            // The periodic timer is disposed only on the first Unload.
            if (Interlocked.Increment(ref cleanupCount) == 1)
            {
                if (periodicTimer != null)
                {
                    periodicTimer.Dispose();
                    periodicTimer = null;
                }
            }
        }

        public virtual void OnUnloaded()
        {
            if (cancelationTokenSource != null)
            {
                // kill the Task.Factory.StartNew(RunConsumer) task
                cancelationTokenSource.Cancel();
                cancelationTokenSource.Dispose();
            }
        }

        /// <summary>
        /// The first call creates the timer bound to OnPeriodicTick; later calls only change its
        /// interval.
        /// </summary>
        protected void SetPeriodicInterval(TimeSpan value)
        {
            if (periodicTimer == null)
                periodicTimer = new NonDriftingTimer { Callback = OnPeriodicTick };
            periodicTimer.Interval = value;
        }

        void OnPeriodicTick(object state) { OnPeriodic(); }

        /// <summary>
        /// Subclass hook, invoked from the periodic timer's callback.
        /// </summary>
        protected virtual void OnPeriodic() { }

        protected virtual void OnQueueOverflow(ProcessingQueueEventArgs<EventArgs> e)
        {
            // Saturates at int.MaxValue instead of wrapping to a negative count.
            overflowCount = overflowCount == int.MaxValue ? overflowCount : overflowCount + 1;
            Trace.Write(string.Format("{0} work queue overflow", Name));
        }

        /// <summary>
        /// Runs on the strategy's receive thread. TryAdd is used without a timeout, so this call
        /// does not wait, and data beyond the queue's capacity is dropped.
        /// </summary>
        void OnDataReceived(object sender, IO.RawDataReceivedEventArgs e)
        {
            if (!queue.TryAdd(e))
            {
                overflowCount = overflowCount == int.MaxValue ? overflowCount : overflowCount + 1;

                // Mitigate flood of 'Work queue overflow' messags to Output pane
                if (overflowCount < OverflowReportInterval || overflowCount % OverflowReportInterval == 0)
                    Trace.WriteLine(string.Format("{0} - Overflow (Count{1})", Name, overflowCount));

                return;
            }
            // A successful add ends the overflow run, so the next overflow is traced again
            // starting from 1.
            overflowCount = 0;
        }
        public void OnRawDataRead(IO.RawDataReceivedEventArgs e)
        { }

        /// <summary>
        /// Lets subclasses push their own items, which reach HandleWork. Returns false when the
        /// queue is full, and the queue exists only after OnLoaded.
        /// </summary>
        protected bool QueueWork(EventArgs e) { return queue.TryAdd(e); }
        protected virtual void HandleWork(EventArgs e) { }

        /// <summary>
        /// Runs on the consumer thread, one item at a time. If HandleReceivedDeviceData throws,
        /// only DecodeStatus.Exceptions is incremented (no message is recorded) and processing
        /// continues. HandleWork is called without a guard, so an exception from it leaves
        /// RunConsumer and ends the consumer.
        /// </summary>
        void ProcessInputData(EventArgs args)
        {
            {
                if (args is RawDataReceivedEventArgs e)
                {
                    try
                    {
                        HandleReceivedDeviceData(e);
                    }
                    catch (Exception)
                    {
                        DecodeStatus.Exceptions++;
                    }
                }
                else
                    HandleWork(args);
            }
        }

        /// <summary>
        /// Subclass decode hook. Calls never overlap, because a single consumer runs them in queue
        /// order.
        /// </summary>
        protected virtual void HandleReceivedDeviceData(RawDataReceivedEventArgs e) { }

        #endregion
        #region Notifications

        public event EventHandler ConfigurationChanged;

        public void NotifyConfigurationChanged()
        {
            var eh = ConfigurationChanged;
            if (eh != null)
                eh(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> Removed;

        /// <summary>
        /// Handler exceptions are swallowed, so removal goes on regardless of subscribers.
        /// </summary>
        public void NotifyRemoved()
        {
            var eh = Removed;
            if (eh != null)
            {
                try
                { eh(this, EventArgs.Empty); }
                catch
                { }
            }
        }

        public event EventHandler<DataSentenceEventArgs> DataSentenceReceived;

        protected void NotifyDataSentenceReceived(DataSentence dataSentence)
        {
            var eh = DataSentenceReceived;
            if (eh != null)
                eh(this, new DataSentenceEventArgs(dataSentence));
        }

        public event EventHandler<EventArgs<ValidityStatus>> DecodeStatusChanged;
        /// <summary>
        /// Passes the handler call to the application's dispatcher; exceptions thrown by the
        /// handler are swallowed inside the dispatched call.
        /// </summary>
        void NotifyStatusChanged(EventArgs<ValidityStatus> status)
        {
            var eh = DecodeStatusChanged;
            if (eh != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(
                    () =>
                    {
                        try { eh(this, status); } catch { }
                    }
                    );
            }
        }

        public event EventHandler<EventArgs> IOConnectedStateChanged;

        void NotifyIOConnectedStateChanged()
        {
            var eh = IOConnectedStateChanged;
            if (eh != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(
                    () =>
                    {
                        try { eh(this, EventArgs.Empty); } catch { }
                    }
                    );
            }
        }

        #endregion Notifications

        #region Cleanup

        public virtual void LoadWorkspace(bool loadingProject) { }
        public virtual void UnloadWorkspace(bool unloadingProject) { }

        #endregion Cleanup


        /// <summary>
        /// Counts Unload calls, so that only the first one disposes the periodic timer.
        /// </summary>
        int cleanupCount = 0;
        /// <summary>
        /// Stops the DecodeStatus watchdog timer before the subclass cleanup hook runs.
        /// </summary>
        public void Dispose() { DecodeStatus.Dispose(); OnDispose(); }
        protected virtual void OnDispose() { }

        protected ICommonAlarmService alarms;
        public virtual void AddAlarms(ICommonAlarmService service)
        {
            // Kept for subclasses to raise or clear alarms.
            alarms = service;
        }

        public virtual void RemoveAlarms(ICommonAlarmService service)
        {
           
        }

        private BlockingCollection<EventArgs> queue;
        private CancellationTokenSource cancelationTokenSource;
    }
}
