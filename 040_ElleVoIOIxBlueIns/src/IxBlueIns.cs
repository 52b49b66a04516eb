/*
 * Drives an inertial navigation unit over two connections: a serial ASCII line channel that
 * carries both streamed sentences and configuration commands, and a TCP channel for the IxSea AUV
 * protocol. Decoding and output are handled by child strategy objects whose data sources hang
 * under this device. Configuration commands are wrapped in unstarted tasks and pushed onto a queue
 * that one background loop runs in order, so only one request is outstanding at a time. A request
 * publishes the query and the expected reply prefix in shared fields, then blocks on an event that
 * the receive path sets when a matching decoded sentence arrives. On top of this sit ribbon and
 * dashboard UI hooks, XML persistence, and a depth-driven switch between GPS and USBL position
 * aiding.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Rotations;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Framework;
using ElleVo.Framework.LocalizedResources;
using Strings = ElleVo.IO.IxBlueIns.LocalizedResources.Strings;
using ElleVo.Framework.Results;
using ElleVo.Framework.Services;
using ElleVo.IO.IxBlueIns.DataSentences;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.IO.IxBlueIns.ViewModels;
using ElleVo.IO.IxBlueIns.Views;
using ElleVo.IODevice;
using Device = ElleVo.IODevice.Device;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.ResourceLibrary.Fonts;
using ElleVo.ResourceLibrary.Icons;

namespace ElleVo.IO.IxBlueIns
{
    /// <summary>
    /// The host calls Load, then OnLoaded (which creates the command queue and its worker), and
    /// later Unload and OnUnloaded; the command methods depend on OnLoaded having run.
    /// </summary>
    public class IxBlueIns : Device, ILayoutItemFactory, IHaveUI, IIxBlueRequester, IHaveInsState
    {

        #region Data Members

        /// <summary>
        /// Work queue for device commands, created in OnLoaded and drained by ProcessTaskQueue, so
        /// a command issued before OnLoaded has no queue to add to.
        /// </summary>
        private BlockingCollection<Task> taskQueue;

        /// <summary>
        /// Handshake between the command worker, which resets and waits on it in
        /// RequestConfigState, and the receive path, which sets it in Decode once the awaited reply
        /// is decoded; auto-reset means each Set releases one wait.
        /// </summary>
        private readonly AutoResetEvent waitHandle;

        /// <summary>
        /// Non-null only while RequestConfigState is waiting; Decode uses it as the sign that a
        /// reply is wanted, and both send paths refuse to run while it is set.
        /// </summary>
        private string currentRequest;
        /// <summary>
        /// Prefix that the reply field must start with to count as the answer to currentRequest.
        /// </summary>
        private string expectedResponseSequence;
        /// <summary>
        /// Reply handed from the receive thread to the waiting worker; cleared after each request.
        /// </summary>
        private ConfigSentence currentResponse;
        /// <summary>
        /// Static, so one dictionary is shared by every instance and built lazily on the first
        /// access of Resources.
        /// </summary>
        private static ResourceDictionary resources;

        private GroupData settingsGroup;
        private ButtonData dashboardButton;
        
        /// <summary>
        /// 0 when idle, 1 while an automatic position switch is running; changed only through
        /// Interlocked, so concurrent callers cannot both enter.
        /// </summary>
        private int isUpdatingThreshold;

        #endregion

        #region Constructor

        public IxBlueIns(Guid id)
            : base(id)
        {
            Name = "IXBLUE INS";
            Config = new IxBlueInsConfig();
            waitHandle = new AutoResetEvent(false);
            // The control channel is serial and split into sentences on '\n', and raw data is
            // logged as comma separated text; its id is derived from the device id with the name
            // "IO".
            IoStrategy = new IoStrategy(GuidUtility.Create(id, "IO"), () => Name,
                () => new SerialIOChannel(), io => new AsciiDataTransport(io.StreamResource, '\n'),
                RawFileFormat.COMMA_SEPARATED);

            // The second channel is a TCP client using the IxSea AUV framing, with its own id
            // derived using "AUV" and its own raw file format.
            IxSeaAuvStrategy = new IoStrategy(GuidUtility.Create(id, "AUV"), () => "IxSea AUV",
                () => new TcpClientIOChannel(), io => new IxSeaAuvDataTransport(io.StreamResource),
                RawFileFormat.IXSEA_AUV);
            // The decode strategy receives this device so it can reach the channel and
            // configuration; its real-time data source becomes a child of the device's data
            // source, and the AUV output is attached the same way.
            IxBlueInsDecodeStrategy = new IxBlueInsDecodeStrategy(this);
            DataSource.AddChild(IxBlueInsDecodeStrategy.RealTimeData.DataSource);

            IxSeaAuvOutput = new IxSeaAuvOutput(this);
            DataSource.AddChild(IxSeaAuvOutput.DataSource);
        }

        #endregion
        
        #region Serialisation

        public IxBlueInsConfig Config { get; private set; }
        
        /// <summary>
        /// Stores a copy of the given configuration rather than the caller's object, so later edits
        /// to that object do not leak in. The geodetic CRS is compared before the swap, and the
        /// reprojectors in both children are rebuilt only when it differs; notifyOfChanges false
        /// suppresses the change notification, as OnLoaded uses it.
        /// </summary>
        public void UpdateConfig(IxBlueInsConfig config, bool notifyOfChanges = true)
        {
            bool crsChanged = Config.Geodetic2dCRS != config.Geodetic2dCRS;
            Config = new IxBlueInsConfig(config);
            if (crsChanged)
            {
                IxSeaAuvOutput.UpdateReprojector(config);
                IxBlueInsDecodeStrategy.UpdateReprojector(config);
            }
            if (notifyOfChanges)
                NotifyConfigurationChanged();
        }

        /// <summary>
        /// Timeout for configuration commands, read live from the current configuration.
        /// </summary>
        public TimeSpan DefaultSetMessageTimeout
        {
            get
            {
                return Config.ConfigMessageTimeout;
            }
        }

        public IoStrategy IxSeaAuvStrategy { get; protected set; }

        /// <summary>
        /// Both channels are exposed so the framework can open, close and configure each of them.
        /// </summary>
        public override IEnumerable<IoStrategy> IoStrategies
        {
            get
            {
                yield return IoStrategy;
                yield return IxSeaAuvStrategy;
            }
        }

        public IxSeaAuvOutput IxSeaAuvOutput { get; private set; }
        public IxBlueInsDecodeStrategy IxBlueInsDecodeStrategy { get; private set; }
        public InsState State
        {
            get { return IxBlueInsDecodeStrategy.InsState; }
        }

        /// <summary>
        /// Writes a "Version" attribute of "1.1", then the decode strategy, the AUV output and the
        /// settings as child elements named "Strategy", "IxSeaAuvOutput" and "Settings";
        /// ConfigFromXElement reads these same names back.
        /// </summary>
        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "1.1"));
            config.Add(IxBlueInsDecodeStrategy.ToXElement("Strategy"));
            config.Add(IxSeaAuvOutput.ToXElement("IxSeaAuvOutput"));
            config.Add(Config.ToXElement("Settings"));
            return config;
        }

        /// <summary>
        /// A null element leaves everything as it is. Settings are applied first; separate
        /// "AutoMode" and "WarningLevels" elements, when present, are then fed to the same
        /// Config.FromXElement, so anything they set is applied after Settings.
        /// </summary>
        public override void ConfigFromXElement(XElement config)
        {
            if (config != null)
            {
                var settings = config.Element("Settings");
                if (settings != null)
                {
                    Config.FromXElement(settings);
                }

                // The child elements are passed on even when absent, in which case the children
                // receive null.
                this.IxBlueInsDecodeStrategy.FromXElement(config.Element("Strategy"));
                IxSeaAuvOutput.FromXElement(config.Element("IxSeaAuvOutput"));

                var autoMode = config.Element("AutoMode");
                if (autoMode != null)
                    Config.FromXElement(autoMode);

                var warningLevels = config.Element("WarningLevels");
                if (warningLevels != null)
                    Config.FromXElement(warningLevels);
            }
        }

        #endregion

        #region Load/Unload 

        /// <summary>
        /// Children are loaded before the base device, and the same child-first order is used in
        /// the other three lifecycle methods.
        /// </summary>
        public override void Load()
        {
            IxSeaAuvOutput.Load();
            IxBlueInsDecodeStrategy.Load();
            base.Load();
        }

        public override void OnLoaded()
        {
            // A fresh queue is built on every load, before the worker starts, so the worker always
            // consumes the queue that the command methods add to.
            taskQueue = new BlockingCollection<Task>();
            IxSeaAuvOutput.OnLoaded();
            IxBlueInsDecodeStrategy.OnLoaded();
            // Re-applies the loaded configuration without raising a change notification.
            UpdateConfig(Config, false);
            // Starts the single consumer; because it is the only one, queued commands run strictly
            // in the order they were added.
            Task.Run(() => ProcessTaskQueue());
            base.OnLoaded();
        }

        public override void Unload()
        {
            IxSeaAuvOutput.Unload();
            IxBlueInsDecodeStrategy.Unload();
            base.Unload();
        }

        public override void OnUnloaded()
        {
            IxSeaAuvOutput.OnUnloaded();
            IxBlueInsDecodeStrategy.OnUnloaded();
            base.OnUnloaded();
        }

        #endregion

        #region IoDevice

        /// <summary>
        /// Runs each queued task on this worker thread and blocks while the queue is empty.
        /// Exceptions thrown inside a task are stored in that task by RunSynchronously and surface
        /// to whoever awaits it, so a failed or timed out command does not stop the loop.
        /// </summary>
        private void ProcessTaskQueue()
        {
            foreach (var task in taskQueue.GetConsumingEnumerable())
                task.RunSynchronously();
        }

        /// <summary>
        /// Queues the set message and then the query as two tasks back to back; only the query task
        /// is returned, so a failure of the set step is not seen by the caller. For example,
        /// timeoutMs 1000 gives a one second wait for the reply.
        /// </summary>
        public Task<ConfigSentence> SendConfigMessageAndGetReplyAsync(string setMessage, string queryMessage,
            string responseSequence, double timeoutMs)
        {
            TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMs);
            // Tasks are created unstarted and only the worker starts them, so awaiting the
            // returned task waits until the worker reaches it.
            Task t1 = new Task(() => SendConfigMessageNoReply(setMessage));
            taskQueue.Add(t1);
            Task<ConfigSentence> t2 = new Task<ConfigSentence>(() => RequestConfigState(queryMessage, responseSequence, timeout));
            taskQueue.Add(t2);
            return t2;
        }

        /// <summary>
        /// Queues just the query; the result is the decoded sentence whose matched field started
        /// with responseSequence.
        /// </summary>
        public Task<ConfigSentence> RequestStateAndGetReplyAsync(string queryMessage, string responseSequence,
            double timeoutMs)
        {
            TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMs);
            Task<ConfigSentence> t = new Task<ConfigSentence>(() => RequestConfigState(queryMessage, responseSequence, timeout));
            taskQueue.Add(t);
            return t;
        }

        /// <summary>
        /// Queues a write with no reply; the returned task completes after the write and the pause
        /// that follows it.
        /// </summary>
        public Task SendConfigMessageNoReplyAsync(string setMessage)
        {
            Task t = new Task(() => SendConfigMessageNoReply(setMessage));
            taskQueue.Add(t);
            return t;
        }

        /// <summary>
        /// Writes the message as ASCII on the control channel without waiting for an answer. It
        /// throws when there is no transport, when a request is still waiting, or when the port is
        /// closed.
        /// </summary>
        private void SendConfigMessageNoReply(string message)
        {
            if (IoStrategy.DataTransport == null)
            {
                throw new InsCommandFailedException("No data transport");
            }

            if (currentRequest != null)
            {
                throw new InvalidOperationException("Existing Command in progress");
            }

            if (!IsControlPortOpen())
            {
                throw new InsCommandFailedException(string.Format("{0}: Control Port not open", Name));
            }

            var setMessageFinal = message;

            var out1Bytes = Encoding.ASCII.GetBytes(setMessageFinal);
            IoStrategy.WriteData(out1Bytes, 0, out1Bytes.Length);
            // Keeps the worker busy for 200 ms after the write, so the next queued command is not
            // sent before that pause has passed.
            Thread.Sleep(200);
        }

        /// <summary>
        /// Sends a query and blocks the worker until Decode reports a matching reply or the timeout
        /// passes. A timeout marks the decode status Warning and throws TimeoutException; a reply
        /// marks it Good, which IsControlPortOk relies on.
        /// </summary>
        private ConfigSentence RequestConfigState(string queryMessage, string responseSequence, TimeSpan timeout)
        {
            if (IoStrategy.DataTransport == null)
            {
                throw new InsCommandFailedException("No data transport");
            }

            // Optimise condition, but account that port might close between check and 
            // reception of confirmation/response
            if (!IsControlPortOpen())
            {
                throw new InsCommandFailedException(string.Format("{0}: Control Port not open", Name));
            }

            if (currentRequest != null)
            {
                throw new InvalidOperationException("Existing Command in progress");
            }

            try // finally
            {
                // Resetting before the request is published clears any leftover signal, so the
                // wait cannot be released by something that arrived earlier.
                waitHandle.Reset();
                // From here on Decode treats incoming sentences as possible replies.
                currentRequest = queryMessage;
                expectedResponseSequence = responseSequence;

                var queryMessageFinal = queryMessage;

                var out1Bytes = Encoding.ASCII.GetBytes(queryMessageFinal);
                IoStrategy.WriteData(out1Bytes, 0, out1Bytes.Length);

                // False only when no matching reply set the handle within the timeout.
                if (!waitHandle.WaitOne(timeout))
                {
                    DecodeStatus.ValidityStatus = ValidityStatus.Warning;
                    throw new TimeoutException();
                }
                DecodeStatus.ValidityStatus = ValidityStatus.Good;
                // The return value is read before the finally block clears the field, so the
                // caller still gets the reply.
                return currentResponse;

            }
            catch
            {
                currentRequest = null;
                currentResponse = null;
                throw;
            }
            finally
            {
                // Clearing the request on every exit lets the next queued command pass the
                // in-progress check and stops Decode from matching further sentences.
                currentRequest = null;
                currentResponse = null;
            }
        }

        /// <summary>
        /// The warning thresholds and auto mode settings below are read through to the current
        /// Config on each access, so they follow UpdateConfig at once.
        /// </summary>
        public Speed VelocityWarningLevel
        {
            get { return Config.VelocityWarningLevel; }
        }
        public Length DepthWarningLevel
        {
            get { return Config.DepthWarningLevel; }
        }

        public Length PositionWarningLevel
        {
            get { return Config.PositionWarningLevel; }
        }

        public Angle HeadingWarningLevel
        {
            get { return Config.HeadingWarningLevel; }
        }

        public Angle AttitudeWarningLevel
        {
            get { return Config.AttitudeWarningLevel; }
        }

        public bool AutoModeEnabled
        {
            get { return Config.AutoModeEnabled; }
        }

        public Length AutoPositionSwitchDepthThreshold
        {
            get { return Config.AutoPositionSwitchDepthThreshold; }
        }

        /// <summary>
        /// Converts one received line to text, drops trailing CR and LF, and rejects it with an
        /// error entry if it holds invalid bytes. The checksum is checked only when the sentence
        /// carries one, so sentences without a checksum go straight to Decode; rejected lines never
        /// reach the decoder or the reply matching.
        /// </summary>
        protected override void HandleReceivedDeviceData(RawDataReceivedEventArgs e)
        {
            string message = Encoding.ASCII.GetString(e.Data, 0, e.Data.Length);
            // Remove additional newline characters
            message = message.TrimEnd(new[] { '\r', '\n' });
            // Check for any invalid characters in the nmea sentence.
            if (!NmeaSentence.CheckForInvalidBytes(message))
            {
                //Log the invalid bytes
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime),
                    Name + " - Invalid bytes detected in message", e.ToString());
                return;
            }
            if (NmeaSentence.HasChecksum(message) && !NmeaSentence.IsChecksumValid(message))
            {
                //Log the failed checksum
                DecodeStatus.UpdateErrors(TimeController.UtcFromSystem(e.SysTime),
                    Name + " - Checksum for OCTANS message failed", e.ToString());
                return;
            }
            this.Decode(e.SysTime, e.Data, message);
        }

        /// <summary>
        /// Splits on both ',' and '*', so a checksum becomes the last field; for example
        /// "$A,B,C*hh" gives "$A", "B", "C" and "hh".
        /// </summary>
        private void Decode(TimeSpan systemTime, byte[] data, string message)
        {
            char[] delimiter = new char[] { ',', '*' };
            var split = message.Split(delimiter);
            if (this.IxBlueInsDecodeStrategy != null)
            {
                try
                {
                    // Every sentence goes through the decode strategy; only a non-null result can
                    // be matched as a reply.
                    var response = IxBlueInsDecodeStrategy.Decode(systemTime, split, data);

                    // Copied once, so the check uses a single read of a field the worker may clear
                    // at any moment.
                    string requestCopy = currentRequest;
                    if (response != null && requestCopy != null)
                    {
                        // Port configuration sentences are matched on field 1 and all others on
                        // field 2 against the expected prefix; on a match the reply is stored
                        // before the handle is set, so the waiting worker reads it. While a
                        // request waits, a non-port sentence with fewer than three fields makes
                        // split[2] throw, and the catch below counts that as a decode exception.
                        if ((ConfigSentence.IsPortConfig(split) && split[1].StartsWith(expectedResponseSequence))
                            || (split[2] != null && split[2].StartsWith(expectedResponseSequence)))
                        {
                            currentResponse = response;
                            waitHandle.Set();
                        }
                    }

                    // Counters and the watchdog are updated for every sentence that decodes
                    // without an exception, whether or not it answered a request.
                    DecodeStatus.Sentences++;
                    DecodeStatus.LastDecodeSysTime = systemTime;
                    DecodeStatus.PetTheDog();
                }
                catch (Exception e)
                {
                    // The full message is traced only in debug mode; the exception text is always
                    // recorded.
                    if(Config.DebugMode)
                    {
                        Trace.WriteLine("Error decoding IxBlue INS data Message: (" + e.Message + "). Message: " + message);
                    }
                    
                    DecodeStatus.UpdateExceptions(Name + " - " + e.Message);
                }
            }
            else
            {
                DecodeStatus.UpdateErrors(Name + " - Message unable to be decoded");
            }
        }
        #endregion

        #region ILayoutItemFactory Members

        /// <summary>
        /// Ribbon entries follow the workspace: added when it loads, removed when it unloads.
        /// </summary>
        public override void LoadWorkspace(bool loadingProject)
        {
            LoadUI(IoC.Get<IRibbon>());
        }

        public override void UnloadWorkspace(bool unloadingProject)
        {
            UnloadUI(IoC.Get<IRibbon>());
        }

        /// <summary>
        /// Brings up this device's dashboard: an open one whose DeviceId matches is shown again,
        /// otherwise a new one is made through CreateLayoutItem with the device id as content id.
        /// </summary>
        private IEnumerable<IResult> AddDashboardView()
        {
            DashboardViewModel dashboardViewModel = IoC.Get<IShell>().ActiveItem.Tools.OfType<DashboardViewModel>().FirstOrDefault(i => i.DeviceId == Id);
            if (dashboardViewModel != null)
            {
                yield return Show.Tool<DashboardViewModel>(dashboardViewModel);
            }
            else
            {
                yield return Show.Tool(CreateLayoutItem(typeof(DashboardViewModel), Id.ToString()) as Tool);
            }
        }

        /// <summary>
        /// Only the dashboard type is supported, bound to this device; any other type throws
        /// NotSupportedException.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if (type == typeof(DashboardViewModel))
            {
                return new DashboardViewModel()
                {
                    InsDevice = this,
                };
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Closes the first open tool that is a dashboard for this device id; nothing happens
        /// without a shell or an active item.
        /// </summary>
        public void RemoveGpsStatusView()
        {
            var shell = IoC.Get<IShell>();
            if (shell != null && shell.ActiveItem != null)
            {
                var existingComp = shell.ActiveItem.Tools.FirstOrDefault(i =>
                    (i is DashboardViewModel viewModel && viewModel.DeviceId == Id));
                if (existingComp != null)
                {
                    existingComp.TryClose();
                }
            }
        }
        #endregion

        public override ResourceDictionary Resources => IxBlueIns.resources ?? (IxBlueIns.resources = new Dictionary());
        /// <summary>
        /// Each call returns a new view model bound to this device.
        /// </summary>
        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        public void LoadUI(IRibbon ribbon)
        {
            settingsGroup = ribbon.FindOrCreateGroup(Strings.View, ElleVo.IO.IxBlueIns.LocalizedResources.Strings.DeviceSettingsGroup, 0);
            // The button is created once per loaded group. On later loads only the label is refreshed,
            // so a renamed device shows its new name.
            if (dashboardButton == null)
            {
                settingsGroup.ControlDataCollection.Add(dashboardButton = new ButtonData()
                {
                    Label = this.Name + " " + ElleVo.IO.IxBlueIns.LocalizedResources.Strings.Dashboard,
                    Command = new DelegateResultCommand(this.AddDashboardView),
                    SmallImageSource = new IconRotate3Axes().GetImageSource(),
                    LargeImageSource = new IconRotate3Axes().GetImageSource(),
                    ToolTipTitle = ElleVo.IO.IxBlueIns.LocalizedResources.Strings.AddInsDashboardLabel,
                    ToolTipDescription = ElleVo.IO.IxBlueIns.LocalizedResources.Strings.AddInsDashboardToolTip,
                    ToolTipImageSource = new IconGraph().GetImageSource(),
                    Id = Id + ElleVo.IO.IxBlueIns.LocalizedResources.Strings.DashboardButton,
                });
            }
            else if (!this.dashboardButton.Label.Equals(Name + " " + ElleVo.IO.IxBlueIns.LocalizedResources.Strings.Dashboard))
            {
                this.dashboardButton.Label = Name + " " + ElleVo.IO.IxBlueIns.LocalizedResources.Strings.Dashboard;
            }
            // Each LoadUI adds one handler and each UnloadUI removes one, so the two must be
            // paired, or a label update would run once per extra subscription.
            ConfigurationChanged += OnConfigurationChanged;
        }

        /// <summary>
        /// The group and button are dropped only when the View tab is found; clearing the button
        /// makes the next LoadUI build a new one.
        /// </summary>
        public void UnloadUI(IRibbon ribbon)
        {
            ConfigurationChanged -= OnConfigurationChanged;
            var viewTab = ribbon.FindTab(Strings.View);
            if (viewTab != null)
            {
                viewTab.Remove(settingsGroup);
                dashboardButton = null;
            }
        }

        /// <summary>
        /// Keeps the dashboard button label in step with the device name after configuration
        /// changes.
        /// </summary>
        private void OnConfigurationChanged(object sender, EventArgs e)
        {
            if (dashboardButton != null)
                dashboardButton.Label = Name + " " + ElleVo.IO.IxBlueIns.LocalizedResources.Strings.Dashboard;
        }

        #region INS Commands
        
        /// <summary>
        /// True only when the control port is open and the last request did not time out, since
        /// RequestConfigState sets Good on a reply and Warning on a timeout.
        /// </summary>
        internal bool IsControlPortOk()
        {
            return IsControlPortOpen() && DecodeStatus.ValidityStatus == ValidityStatus.Good;
        }
        
        internal bool IsControlPortOpen()
        {
            return IoStrategy.IOChannel.IsOpen;
        }
        
        /// <summary>
        /// Unlike the control check, this only looks at whether the AUV channel is open.
        /// </summary>
        internal bool IsIxSeaAuvPortOk()
        {
            return IxSeaAuvStrategy.IOChannel.IsOpen;
        }

        public async Task RebootAsync()
        {
            await SoftwareSystemReboot.SendCommandAsync(this);
        }

        /// <summary>
        /// Rebooting needs both supervisor rights and an open control port.
        /// </summary>
        public bool CanReboot()
        {
            return ElleVo.Common.Security.IsSupervisor && IsControlPortOpen();
        }

        /// <summary>
        /// Saves the device first, then asks the state object to save the changes on the unit.
        /// </summary>
        public async Task SaveChangesAsync()
        {
            Save();
            await State.SaveChangesAsync();
        }
        
        /// <summary>
        /// Every state call in this region passes 1000 and true, and calls are awaited one after
        /// another, so they queue and run in this order. GPS mode applies the filter to GPS and
        /// turns off the watched USBL beacon's filter; any other source turns GPS off, reads back
        /// which beacon is watched and applies the filter to it.
        /// </summary>
        public async Task SetPositionSourceAsync(PositionSource positionSource, Filter filter)
        {
            if (positionSource == PositionSource.GPS)
            {
                await State.SetGpsFilterAsync(filter, 1000, true);
                await State.SetUsblFilterAsync(State.WatchedUsblBeacon(), Filter.Off, 1000, true);
            }
            else
            {
                await State.SetGpsFilterAsync(Filter.Off, 1000, true);
                // Reading the watch first makes WatchedUsblBeacon below return the beacon the unit
                // currently reports.
                await State.GetUsblBeaconWatchAsync(1000, true);
                await State.SetUsblFilterAsync(State.WatchedUsblBeacon(), filter, 1000, true);
            }
        }

        /// <summary>
        /// Refreshes the GPS filter and the filters of all three USBL beacons, which also fills the
        /// state that the automatic switch checks.
        /// </summary>
        public async Task GetPositionFilterAsync()
        {
            await State.GetGpsFilterAsync(1000, true);
            await State.GetUsblFilterAsync(UsblBeacon.USBL1, 1000, true);
            await State.GetUsblFilterAsync(UsblBeacon.USBL2, 1000, true);
            await State.GetUsblFilterAsync(UsblBeacon.USBL3, 1000, true);
        }

        /// <summary>
        /// Applies the filter to whichever source the state currently reports, reading the watched
        /// beacon first in USBL mode.
        /// </summary>
        public async Task SetPositionFilterAsync(Filter filter)
        {
            if (IxBlueInsDecodeStrategy.InsState.GetPositionSource() == PositionSource.GPS)
            {
                await State.SetGpsFilterAsync(filter, 1000, true);
            }
            else
            {
                await State.GetUsblBeaconWatchAsync(1000, true);
                await State.SetUsblFilterAsync(State.WatchedUsblBeacon(), filter, 1000, true);
            }
        }

        public async Task SetGpsOffsetAsync(Engineering3D offset)
        {
            await State.SetGpsLeverArmAsync(offset, 1000, true);
        }

        public async Task SetUsblOffsetAsync(Engineering3D offset, UsblBeacon usblBeacon)
        {
            await State.SetUsblLeverArmAsync(usblBeacon, offset, 1000, true);
        }

        /// <summary>
        /// The altitude calculation mode is set before the depth sensor filter.
        /// </summary>
        public async Task SetAltitudeModeAsync(AltitudeMode altitudeMode, Filter filter)
        {
            await State.SetAltitudeCalculationModeAsync(altitudeMode, 1000, true);
            await State.SetDepthSensorFilterAsync(filter, 1000, true);
        }

        public async Task GetAltitudeModeAsync()
        {
            await State.GetAltitudeCalculationModeAsync(1000, true);
            await State.GetDepthSensorFilterAsync(1000, true);
        }

        public async Task SetDepthFilterAsync(Filter filter)
        {
            await State.SetDepthSensorFilterAsync(filter, 1000, true);
        }

        public async Task SetDepthOffsetAsync(Engineering3D offset)
        {
            await State.SetDepthLeverArmAsync(offset, 1000, true);
        }

        /// <summary>
        /// Any DVL source other than Bottom is treated as water track.
        /// </summary>
        public async Task SetDvlFilterAsync(Filter filter)
        {
            if (IxBlueInsDecodeStrategy.InsState.GetDvlSource() == DvlSource.Bottom)
            {
                await State.SetBottomTrackFilterAsync(filter, 1000, true);
            }
            else
            {
                await State.SetWaterTrackFilterAsync(filter, 1000, true);
            }
        }

        public async Task GetDvlSourceAsync()
        {
            await State.GetWaterTrackFilterAsync(1000, true);
            await State.GetBottomTrackFilterAsync(1000, true);
        }

        /// <summary>
        /// The chosen track gets the filter and the other is turned off; a source other than Bottom
        /// or WaterColumn changes nothing.
        /// </summary>
        public async Task SetDvlSourceAsync(DvlSource dvlSource, Filter filter)
        {
            if (dvlSource == DvlSource.Bottom)
            {
                await State.SetBottomTrackFilterAsync(filter, 1000, true);
                await State.SetWaterTrackFilterAsync(Filter.Off, 1000, true);
            }
            else if (dvlSource == DvlSource.WaterColumn)
            {
                await State.SetBottomTrackFilterAsync(Filter.Off, 1000, true);
                await State.SetWaterTrackFilterAsync(filter, 1000, true);
            }
        }

        public async Task SetDvlOffsetAsync(Engineering3D offset)
        {
            await State.SetDvlLeverArmAsync(offset, 1000, true);
        }

        public async Task SetDvlMountingAnglesAsync(Rotation3D mountingAngle, double scaleFactor)
        {
            await State.SetDvlMountingAngleAsync(mountingAngle, scaleFactor, 1000, true);
        }

        /// <summary>
        /// The start configuration is sent before the initial position and depth.
        /// </summary>
        public async Task SetStartParameterAsync(StartConfig startConfig, Geographic2D startPosition, Length startDepth)
        {
            await State.SetStartConfigAsync(startConfig, 1000, true);
            await State.SetInitialPositionAsync(startPosition, startDepth, 1000, true);
        }

        public async Task GetStartParametersAsync()
        {
            await State.GetStartConfigAsync(1000, true);
            await State.GetInitialPositionAsync(1000, true);
        }

        /// <summary>
        /// These checks read the protocol stored in the decoded state, so they reflect what was
        /// last received from the unit.
        /// </summary>
        public bool IsGps1OnIxSeaAuv()
        {
            return State.GpsProtocol() == Protocol.IXSEA_AUV;
        }
        public bool IsGps2OnIxSeaAuv()
        {
            return State.Gps2Protocol() == Protocol.IXSEA_AUV;
        }

        public bool IsDepthOnIxSeaAuv()
        {
            return State.DepthProtocol() == Protocol.IXSEA_AUV;
        }

        public bool IsUsblOnIxSeaAuv(UsblBeacon beacon)
        {
            return State.UsblProtocol(beacon) == Protocol.IXSEA_AUV;
        }

        public async Task SetZuptModeAsync(PhinsZuptMode zuptMode)
        {
            await State.SetPhinsZeroVelocityUpdateAsync(zuptMode, 1000, true);
        }
        #endregion

        #region AutoModeSwitching
        /// <summary>
        /// Switches position aiding by depth, with a dead band of tolerance on each side of the
        /// threshold. With a 10 m threshold and 1 m tolerance, depths below 9 m select GPS, 11 m
        /// and deeper select USBL, and between 9 and 11 m the current source is kept. Exceptions
        /// are caught inside and only traced.
        /// </summary>
        public async void UpdatePositionSourceFromThresholdAsync(Length depth, Length tolerance)
        {
            if (!Config.AutoModeEnabled)
                return;
            // An invalid tolerance falls back to 1 m.
            if (tolerance.IsInvalid)
            {   
                tolerance = Length.FromMetres(1);
            }

            // When the filter state is already known and the source already suits the depth, this
            // returns before taking the flag, so no command traffic is made.
            if (State.GpsFilterSentence != null && State.UsblFilterSentences.Any())
            {
                if (State.GetPositionSource() == PositionSource.GPS && depth < (Config.AutoPositionSwitchDepthThreshold - tolerance) )
                    return;
                 if (State.GetPositionSource() == PositionSource.USBL && depth >= (Config.AutoPositionSwitchDepthThreshold + tolerance) )
                        return;
            }

            // Only the caller that changes the flag from 0 to 1 goes on; calls arriving while an
            // update runs are dropped, not queued.
            if (Interlocked.CompareExchange(ref isUpdatingThreshold, 1, 0) == 0)
            {
                try
                {

                    // Auto mode is checked again because it may have been turned off since the
                    // first check.
                    if (!Config.AutoModeEnabled)
                        return;

                    // Without known filter state the current source cannot be judged, so it is
                    // read from the unit first.
                    if (State.GpsFilterSentence == null || !State.UsblFilterSentences.Any())
                    {
                        await GetPositionFilterAsync();
                    }

                    // Commands are sent only for a change of source; a depth inside the dead band
                    // matches neither branch.
                    if (depth < Config.AutoPositionSwitchDepthThreshold - tolerance && State.GetPositionSource() != PositionSource.GPS)
                    {
                        await SetPositionSourceAsync(PositionSource.GPS, Filter.On);
                        Trace.WriteLine($"{Name} depth shallower than auto position threshold of {Config.AutoPositionSwitchDepthThreshold.ToDisplayElevationString()} - switched to GPS Mode");
                    }
                    else if (depth >= Config.AutoPositionSwitchDepthThreshold + tolerance && State.GetPositionSource() != PositionSource.USBL)
                    {
                        await SetPositionSourceAsync(PositionSource.USBL, Filter.On);
                        Trace.WriteLine($"{Name} depth deeper than auto position threshold of {Config.AutoPositionSwitchDepthThreshold.ToDisplayElevationString()} - switched to USBL Mode");
                    }

                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
                finally
                {
                    // Released in finally, so a failed or timed out command does not block later
                    // updates.
                    Interlocked.Exchange(ref isUpdatingThreshold, 0);
                } 
            }
        }
        #endregion
    }
}
