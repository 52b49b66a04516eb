/*
 * Sends operator-defined text strings out over a serial channel, either on a fixed interval or
 * whenever a chosen real-time observation arrives. Trigger callbacks (OnPeriodic,
 * OnTriggerObservation) only enqueue broadcast work items through Write. A single background loop
 * started in OnLoaded takes them through ReadAsync, encodes every output string and writes it to
 * the IO strategy. The queue and semaphore are shared between producers and that loop. ApplyConfig
 * picks the trigger mode after the loop is running, and the settings round-trip through
 * ConfigToXElement and ConfigFromXElement.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IO.ConfigurableOutput.Models;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;
using MathHelpers = ElleVo.Common.Helpers.MathHelpers;

namespace ElleVo.IO.ConfigurableOutput
{
    public class ConfigurableOutput : Device
    {
        /// <summary>
        /// Bounds for the OutputInterval setter's clamp: 50 ms becomes 100 ms, and 2 hours becomes
        /// 1 hour.
        /// </summary>
        internal static TimeSpan MinInterval = TimeSpan.FromMilliseconds(100);
        internal static TimeSpan MaxInterval = TimeSpan.FromHours(1);
        /// <summary>
        /// Static, so all instances share one dictionary, created on first use by Resources.
        /// </summary>
        private static ResourceDictionary? resources = null!;

        public ConfigurableOutput(Guid id)
            : base(id)
        {
            _queue = new ConcurrentQueue<WorkItem>();
            // Starts at zero so the reader waits until the first Write releases a count.
            _semaphore = new SemaphoreSlim(0);

            Name = "Configurable Output";
            // The IO id is derived from the device id. The IO uses a serial channel with an ASCII
            // transport split on '\n'. GetName is passed as a delegate, so the IO side reads the
            // current Name rather than a copy.
            IoStrategy = new IoStrategy(
                GuidUtility.Create(id, "IO"),
                GetName,
                () => new SerialIOChannel(),
                io => new AsciiDataTransport(io.StreamResource, '\n'),
                RawFileFormat.RawAscii);

            OutputTrigger = OutputTrigger.Periodic;
            OutputInterval = TimeSpan.FromSeconds(1);
            Encoding = Encoding.ASCII;
            ObservationTriggerId = Guid.Empty;
        }

        private readonly ConcurrentQueue<WorkItem> _queue;
        private readonly SemaphoreSlim _semaphore;
        /// <summary>
        /// Enqueues before releasing, so by the time a waiter wakes the item is already in the
        /// queue.
        /// </summary>
        private void Write(WorkItem value)
        {
            _queue.Enqueue(value);
            _semaphore.Release();
        }

        /// <summary>
        /// Each Release matches exactly one Enqueue, so a completed wait always has an item to
        /// dequeue. Cancelling the token ends the wait with an exception that SendMessageAsync
        /// catches.
        /// </summary>
        private async ValueTask<WorkItem> ReadAsync(CancellationToken cancellationToken = default)
        {
            await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            _queue.TryDequeue(out var i);
            return i!;
        }

        private string GetName()
        {
            return Name;
        }

        /// <summary>
        /// Writes the raw outputInterval field and adds a Strings element only when a list exists.
        /// </summary>
        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.0"));
            config.Add(new XElement("OutputTrigger", OutputTrigger));
            config.Add(new XElement("OutputInterval", outputInterval));
            config.Add(new XElement("ObservationTriggerId", ObservationTriggerId));
            config.Add(new XElement("Encoding", encodingOption));
            config.Add(new XElement(nameof(OverrideInactiveStation), OverrideInactiveStation));
            if (OutputStrings != null)
            {
                var elem = new XElement("Strings");
                foreach (var outputString in OutputStrings)
                {
                    elem.Add(outputString.ToXElement("String"));
                }
                config.Add(elem);
            }
            return config;
        }

        public override void ConfigFromXElement(XElement config)
        {
            // A missing OutputTrigger element keeps the current value, and ObservationTriggerId is
            // changed only when present.
            OutputTrigger = config.GetElementValue("OutputTrigger", OutputTrigger);
            if (config.Element("ObservationTriggerId") is { } m)
                ObservationTriggerId = (Guid)m;
            // The OutputInterval element is required here. It is cast straight into the field, so
            // the setter's clamp is not applied on load.
            outputInterval = (TimeSpan)config.Element("OutputInterval")!;
            EncodingOption = config.GetElementValue("Encoding", encodingOption);
            OverrideInactiveStation = config.GetElementValue(nameof(OverrideInactiveStation), false);
            // A device-level AppendChecksum element, when present, overrides the AppendChecksum of
            // every loaded string.
            bool? appendChecksumLegacy = null;
            if (config.Element("AppendChecksum") != null)
            {
                appendChecksumLegacy = config.GetElementValue("AppendChecksum", false);
            }
            var strElem = config.Element("Strings");
            if (strElem != null)
            {
                var outputStrings = new List<OutputString>();
                foreach (var outputString in strElem.Elements("String"))
                {
                    try
                    {
                        // A string that fails to load is traced and skipped, and the others still
                        // load.
                        var o = new OutputString(this);
                        o.FromXElement(outputString);
                        if (appendChecksumLegacy.HasValue)
                            o.AppendChecksum = appendChecksumLegacy.Value;
                        outputStrings.Add(o);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"Failed to load configuration output string: {ex.Message}");
                    }
                }

                // The list is replaced only when a Strings element exists; otherwise the previous
                // list stays.
                this.outputStrings = outputStrings;
            }
        }

        /// <summary>
        /// Order matters: the strings are loaded first, then a fresh token source and consumer loop
        /// are created. ApplyConfig runs last, so triggers only start producing once something is
        /// reading.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            if (outputStrings != null)
            {
                foreach (var str in outputStrings)
                {
                    str.OnLoaded();
                }
            }

            cts = new CancellationTokenSource();
            // The task is discarded because the loop handles its own exceptions.
            _ = Task.Run(() => SendMessageAsync(cts.Token));
            ApplyConfig();
        }

        /// <summary>
        /// Stops the consumer loop, drops the observation subscription, then unloads the base
        /// device and the strings.
        /// </summary>
        public override void OnUnloaded()
        {
            cts.Cancel();
            observationTrigger?.Dispose();
            observationTrigger = null;
            base.OnUnloaded();
            if (outputStrings != null)
            {
                foreach (var str in outputStrings)
                {
                    str.OnUnloaded();
                }
            }
        }

        /// <summary>
        /// Every branch first disposes any existing observation trigger. None and Observation set
        /// the periodic interval to Never, so only the observation trigger fires, or nothing does.
        /// </summary>
        public void ApplyConfig()
        {
            switch (OutputTrigger)
            {
                case OutputTrigger.None:
                    SetPeriodicInterval(Common.Time.Constants.Never);
                    observationTrigger?.Dispose();
                    break;

                case OutputTrigger.Periodic:
                    SetPeriodicInterval(outputInterval);
                    observationTrigger?.Dispose();
                    break;

                case OutputTrigger.Observation:
                    SetPeriodicInterval(Common.Time.Constants.Never);
                    observationTrigger?.Dispose();
                    try
                    {
                        // An unknown or empty ObservationTriggerId falls back to DataSource.Empty,
                        // and the trigger is still created.
                        var dataSource = RealTimeObservationService.Instance.AllDataSources.FirstOrDefault(i => i.Id == ObservationTriggerId) ?? DataSource.Empty;
                        observationTrigger = ObservationTrigger.MakeForGeneric(dataSource);
                        observationTrigger.ObservationReceived += OnTriggerObservation;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine($"Failed to update {Name} observation trigger: {ex.Message}");
                    }
                    break;
            }
        }

        public override ResourceDictionary Resources => resources ??= new Views.Dictionary();

        public override DeviceViewModel CreateViewModel()
        {
            return new ViewModels.MainViewModel(this);
        }

        public bool OverrideInactiveStation { get; set; }
        public OutputTrigger OutputTrigger { get; set; }
        public Guid ObservationTriggerId { get; set; }

        /// <summary>
        /// The comparison uses the unclamped value, then stores the clamped one: setting 0 stores
        /// 100 ms.
        /// </summary>
        public TimeSpan OutputInterval
        {
            get => outputInterval;
            set
            {
                if (outputInterval != value)
                {
                    outputInterval = MathHelpers.Clamp(value, MinInterval, MaxInterval);
                }
            }
        }

        /// <summary>
        /// Also swaps the Encoding used by the send loop, so the next broadcast uses the new
        /// encoding.
        /// </summary>
        public EncodingOption EncodingOption
        {
            get => encodingOption;
            set
            {
                encodingOption = value;
                Encoding = GetEncoding(encodingOption);
            }
        }

        private Encoding Encoding { get; set; }

        private ObservationTrigger? observationTrigger;
        private CancellationTokenSource cts;
        private TimeSpan outputInterval;
        private EncodingOption encodingOption;
        private IList<OutputString>? outputStrings;

        public IList<OutputString>? OutputStrings
        {
            get => outputStrings;
            set
            {
                if (outputStrings != value)
                {
                    outputStrings = value;
                }
            }
        }

        /// <summary>
        /// Invoked by the base device on each periodic interval; only enqueues, so the timer is not
        /// held up by IO.
        /// </summary>
        protected override void OnPeriodic()
        {
            Write(WorkItem.CreateBroadcast());
        }

        private void OnTriggerObservation(object? sender, ObservationEventArgs<Observation> e)
        {
            Write(WorkItem.CreateBroadcast());
        }

        /// <summary>
        /// The single consumer. Each broadcast writes every output string in list order, one write
        /// per string, and each write raises the Sentences count and feeds the watchdog.
        /// Cancellation exceptions are swallowed and the loop exits at the next check. Any other
        /// exception raises Exceptions and the loop continues with the next item, skipping the rest
        /// of that broadcast's strings.
        /// </summary>
        private async Task SendMessageAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    var workItem = await ReadAsync(stoppingToken);
                    // Re-checked after waking, so nothing is sent once cancellation has been
                    // requested.
                    if (stoppingToken.IsCancellationRequested)
                        break;

                    switch (workItem.Action)
                    {
                        case WorkAction.Broadcast:
                            if (outputStrings != null)
                            {
                                foreach (var str in outputStrings)
                                {
                                    var text = str.ToFormattedString();
                                    byte[] bytes = Encoding.GetBytes(text);
                                    IoStrategy.WriteData(bytes, 0, bytes.Length, OverrideInactiveStation);
                                    DecodeStatus.Sentences++;
                                    DecodeStatus.PetTheDog();
                                }
                            }
                            break;

                        default:
                            // Any other action lands in the general catch and is counted as an
                            // exception.
                            throw new ArgumentOutOfRangeException();
                    }
                }
                catch (TaskCanceledException)
                {
                    // ignore
                }
                catch
                {
                    DecodeStatus.Exceptions++;
                }
            }
        }

        /// <summary>
        /// Maps the persisted option to a .NET Encoding; a value with no case throws.
        /// </summary>
        private static Encoding GetEncoding(EncodingOption encodingOption)
        {
            switch (encodingOption)
            {
                case EncodingOption.ASCII:
                    return Encoding.ASCII;
                case EncodingOption.UTF7:
                    return Encoding.UTF7;
                case EncodingOption.UTF8:
                    return Encoding.UTF8;
                case EncodingOption.UTF32:
                    return Encoding.UTF32;
                case EncodingOption.Unicode:
                    return Encoding.Unicode;
                case EncodingOption.Default:
                    return Encoding.Default;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
