/*
 * Drives one laser through its SickLaser link. Each Get or Set method builds a request, awaits the
 * matching reply through SickLaser with a five second default timeout, parses the payload, and
 * stores the result in a property whose setter raises a change event on the application
 * dispatcher. InitializeAsync reads the whole configuration in a fixed order and then starts a two
 * second timer. On each tick, UpdateData refreshes the device state and status and starts
 * streaming when measurement is active. Stream telegrams arrive through HandleUnsolicitedMessage,
 * which publishes DIST1 observations and resets the watchdog count that UpdateData raises. Cleanup
 * stops the timer.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Xml.Linq;

    using ElleVo.BigTextView.Models;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Interfaces;
    using ElleVo.Framework;
    using ElleVo.IO.Sick.Core;
    using ElleVo.IO.Sick.LMS1xx.Events;
    using ElleVo.IODevice.IO;
    using ElleVo.NavViewCore.Observations;

    using MessageBox = ElleVo.Framework.MessageBox;
    using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
    using MessageBoxImage = ElleVo.Framework.MessageBoxImage;

    /// <summary>
    /// Several paths share isStreaming, the counters and the cached configuration objects: the
    /// timer callback, the unsolicited-message path and callers of the async methods. Only
    /// inTimerCallback, streamingWatchdog and timer are accessed through Interlocked.
    /// </summary>
    internal class SickLMS1xx : ISickLaserSpecialization, IUniqueName
    {
        /// <summary>
        /// Every request goes through this link via SendMessageAndGetReplyAsync. It is assigned
        /// only in the constructor, after the null check.
        /// </summary>
        private SickLaser sickLaser;
        /// <summary>
        /// Becomes true only when every read in InitializeAsync succeeded. While it is false,
        /// UpdateData returns early and SetScanFreqAndResAsync throws.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Set true when StartStreamingAsync gets a confirmed reply or when any stream telegram
        /// arrives, and set false by StopStreamingAsync. UpdateData starts streaming when this is
        /// false and the device is measuring.
        /// </summary>
        private bool isStreaming;
        /// <summary>
        /// Created by InitializeAsync and swapped to null by Cleanup, so it is null before
        /// initialization and after cleanup.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Exposed through DataSource so consumers reach the DIST1 and DIST2 children through one
        /// parent.
        /// </summary>
        private DataSource dataSource;
        /// <summary>
        /// Receives one observation for each DIST1 channel found in a stream telegram, published by
        /// HandleUnsolicitedMessage.
        /// </summary>
        private DataSource<ScanDataObservation> dist1DataSource;
        private DataSource<ScanDataObservation> dist2DataSource;
        private TextItem textItem;

        /// <summary>
        /// Used whenever a request is sent without an explicit timeout.
        /// </summary>
        private static TimeSpan DefaultMessageTimeout = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Serves as both the first delay and the period of the timer, so the first UpdateData runs
        /// two seconds after InitializeAsync finishes its reads.
        /// </summary>
        private static readonly TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(2000);

        /// <summary>
        /// The constructor gives each of these cached objects except deviceState a default
        /// instance, so their getters return non-null values before any device reply. The Get and
        /// Set methods later replace them through the matching properties.
        /// </summary>
        private ScanConfig scanConfig;
        private ScanOutputRange scanOutputRange;
        private ScanOutputDataFormat scanOutputDataFormat;
        private DeviceStatusInfo deviceStatus;
        private DeviceState deviceState;
        private ParticleFilterConfig particleFilterConfig;
        private MeanFilterConfig meanFilterConfig;
        private Nto1FilterConfig nTo1FilterConfig;
        private FogFilterConfig fogFilterConfig;

        /// <summary>
        /// Throws when sickLaser is null. Otherwise it builds the default cached objects, the data
        /// source tree and the text item, and sends nothing to the device.
        /// </summary>
        public SickLMS1xx(SickLaser sickLaser)
        {
            if (sickLaser == null)
            {
                throw new ArgumentNullException();
            }

            this.sickLaser = sickLaser;

            this.scanConfig = new ScanConfig();
            this.scanOutputRange = new ScanOutputRange();
            this.scanOutputDataFormat = new ScanOutputDataFormat();
            this.deviceStatus = new DeviceStatusInfo();
            this.particleFilterConfig = new ParticleFilterConfig();
            this.meanFilterConfig = new MeanFilterConfig();
            this.nTo1FilterConfig = new Nto1FilterConfig();
            this.fogFilterConfig = new FogFilterConfig();

            // The DIST1 and DIST2 sources are children of the laser's data source and are named
            // from the laser's Id, so each laser gets its own sources.
            this.dataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(sickLaser.Id, "LMS1xx"));
            this.dist1DataSource = new DataSource<ScanDataObservation>(UniqueName.CreateForNamespace(sickLaser.Id, "DIST1"));
            this.dataSource.AddChild(this.dist1DataSource);
            this.dist2DataSource = new DataSource<ScanDataObservation>(UniqueName.CreateForNamespace(sickLaser.Id, "DIST2"));
            this.dataSource.AddChild(this.dist2DataSource);
            // Created last, once every other field is assigned, because it receives this instance.
            this.textItem = new LMS1xxTextItem(this);
        }

        /// <summary>
        /// Returns an element with the given name and no attributes or children, so none of the
        /// cached settings are written into it.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name);
        }

        public void FromXElement()
        {
        }

        public Guid Id { get; private set; }

        /// <summary>
        /// Name and Version are set by GetDeviceIdentityAsync from the device reply, and changing
        /// them raises no event.
        /// </summary>
        public string Name { get; private set; }

        public string Description { get; private set; }

        public string Version { get; private set; }

        public DataSource DataSource => this.dataSource;

        public TextItem TextItem => this.textItem;

        /// <summary>
        /// True only after InitializeAsync completed all eight reads without an exception.
        /// </summary>
        public bool IsInitailized => this.isInitialized;

        /// <summary>
        /// Each cached-configuration property follows the same pattern: the setter stores the value
        /// and raises its change event only when != reports a difference. Assigning a value that
        /// compares equal is therefore silent.
        /// </summary>
        public ScanConfig ScanConfig 
        { 
            get => scanConfig; 
            set
            {
                if (scanConfig != value)
                {
                    scanConfig = value;

                    NotifyScanConfigChanged(value);
                }
            }
        }

        public ScanOutputRange ScanOutputRange
        {
            get => scanOutputRange;
            set
            {
                if (scanOutputRange != value)
                {
                    scanOutputRange = value;

                    NotifyScanOutputRangeChanged(value);
                }
            }
        }

        public ScanOutputDataFormat ScanOutputDataFormat
        {
            get => scanOutputDataFormat;
            set
            { 
                if (scanOutputDataFormat != value)
                {
                    scanOutputDataFormat = value;

                    NotifyScanOutputDataFormatChanged(value);
                }
            }
        }

        /// <summary>
        /// Assigned on every timer tick from GetTimeAndStatusAsync, which builds a new
        /// DeviceStatusInfo each time. UpdateData reads it back right after the assignment to
        /// decide about streaming.
        /// </summary>
        public DeviceStatusInfo DeviceStatus
        {
            get => deviceStatus;
            set
            {
                if (deviceStatus != value)
                {
                    deviceStatus = value;

                    NotifyDeviceStatusChanged(value);
                }
            }
        }

        /// <summary>
        /// Assigned on every timer tick by UpdateData, so DeviceStateChanged can fire every two
        /// seconds whenever the state differs from the last stored value.
        /// </summary>
        public DeviceState DeviceState
        {
            get => deviceState;
            set
            {
                if (deviceState != value)
                { 
                    deviceState = value;

                    NotifyDeviceStateChanged(value);
                }
            }
        }

        public ParticleFilterConfig ParticleFilterConfig
        {
            get => particleFilterConfig;
            set 
            { 
                if (particleFilterConfig != value)
                {
                    particleFilterConfig = value;

                    NotifyParticleFilterConfigChanged(value);
                }
            }
        }

        public MeanFilterConfig MeanFilterConfig
        {
            get => meanFilterConfig;
            set
            {
                if (meanFilterConfig != value)
                {
                    meanFilterConfig = value;

                    NotifyMeanFilterConfigChanged(value);
                }
            }
        }

        public Nto1FilterConfig Nto1FilterConfig
        {
            get => nTo1FilterConfig;
            set
            {
                if (nTo1FilterConfig != value)
                {
                    nTo1FilterConfig = value;

                    NotifyNto1FilterConfigChanged(value);
                }
            }
        }

        public FogFilterConfig FogFilterConfig
        {
            get => fogFilterConfig;
            set
            {
                if (fogFilterConfig != value)
                {
                    fogFilterConfig = value;

                    NotifyFogFilterConfigChanged(value);
                }
            }
        }

        /// <summary>
        /// Copied from each stream telegram by HandleUnsolicitedMessage, with no change event.
        /// </summary>
        public ushort ScanCounter { get; set; }

        public ushort TelegramCounter { get; set; }

        public event EventHandler ConfigurationChanged;

        private void NotifyConfigurationChanged()
        {
            // The handler is copied to a local before the null check, so a subscriber removed on
            // another thread in between cannot cause a NullReferenceException at the call.
            EventHandler handler = this.ConfigurationChanged;
            if (handler != null)
            {
                // Handlers run on the dispatcher of Application.Current, which must be non-null
                // here, so subscribers can touch objects owned by that dispatcher's thread.
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    handler(this, EventArgs.Empty);
                });
            }
        }

        public event EventHandler<EventArgs> InitializedStateChanged;

        private void NotifyInitializedStateChangedChanged()
        {
            EventHandler<EventArgs> handler = this.InitializedStateChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    handler(this, EventArgs.Empty);
                });
            }
        }

        public event EventHandler<DeviceStateEventArgs> DeviceStateChanged;

        private void NotifyDeviceStateChanged(DeviceState value)
        {
            EventHandler<DeviceStateEventArgs> handler = this.DeviceStateChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    // The value is passed where DeviceStateEventArgs is expected, which compiles
                    // only through an implicit conversion from DeviceState. Each typed notifier in
                    // this class relies on the same kind of conversion. The lambda captures value
                    // rather than the property, so a handler that runs later still sees the value
                    // that triggered it.
                    handler(this, value);
                });
            }
        }

        public event EventHandler<DeviceStatusEventArgs> DeviceStatusChanged;

        private void NotifyDeviceStatusChanged(DeviceStatusInfo value)
        {
            EventHandler<DeviceStatusEventArgs> handler = this.DeviceStatusChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    handler(this, value);
                });
            }
        }

        public event EventHandler<ScanConfigEventArgs> ScanConfigChanged;
        

        private void NotifyScanConfigChanged(ScanConfig value)
        {
            EventHandler<ScanConfigEventArgs> handler = this.ScanConfigChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    handler(this, value);
                });
            }
        }

        public event EventHandler<ScanOutputRangeEventArgs> ScanOutputRangeChanged;

        private void NotifyScanOutputRangeChanged(ScanOutputRange value)
        {
            EventHandler<ScanOutputRangeEventArgs> handler = this.ScanOutputRangeChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    handler(this, value);
                });
            }
        }

        public event EventHandler<ScanOutputDataFormatEventArgs> ScanOutputDataFormatChanged;

        private void NotifyScanOutputDataFormatChanged(ScanOutputDataFormat value)
        {
            EventHandler<ScanOutputDataFormatEventArgs> handler = this.ScanOutputDataFormatChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    handler(this, value);
                });
            }
        }

        public event EventHandler<ParticleFilterConfigEventArgs> ParticleFilterConfigChanged;

        private void NotifyParticleFilterConfigChanged(ParticleFilterConfig value)
        {
            EventHandler<ParticleFilterConfigEventArgs> handler = this.ParticleFilterConfigChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    handler(this, value);
                });
            }
        }

        public event EventHandler<MeanFilterConfigEventArgs> MeanFilterConfigChanged;

        private void NotifyMeanFilterConfigChanged(MeanFilterConfig value)
        {
            EventHandler<MeanFilterConfigEventArgs> handler = this.MeanFilterConfigChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    handler(this, value);
                });
            }
        }

        public event EventHandler<Nto1FilterConfigEventArgs> Nto1FilterConfigChanged;
        private void NotifyNto1FilterConfigChanged(Nto1FilterConfig value)
        {
            EventHandler<Nto1FilterConfigEventArgs> handler = this.Nto1FilterConfigChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    handler(this, value);
                });
            }
        }

        public event EventHandler<FogFilterConfigEventArgs> FogFilterConfigChanged;
        private void NotifyFogFilterConfigChanged(FogFilterConfig value)
        {
            EventHandler<FogFilterConfigEventArgs> handler = this.FogFilterConfigChanged;
            if (handler != null)
            {
                Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                {
                    handler(this, value);
                });
            }
        }

        /// <summary>
        /// Returns a SickBinaryDataTransport over the given resource, so this laser's traffic uses
        /// that transport type.
        /// </summary>
        public StreamDataTransport CreateTransport(StreamResource streamResource)
        {
            return new SickBinaryDataTransport(streamResource);
        }

        /// <summary>
        /// Turns one received buffer into an LMS1xxMessage. HandleUnsolicitedMessage acts only on
        /// messages of that type.
        /// </summary>
        public SickMessage ParseMessage(Byte[] messageBuffer)
        {
            LMS1xxMessage message = new LMS1xxMessage();
            message.ParseMessage(messageBuffer);
            return message;
        }

        /// <summary>
        /// Every request method awaits this wrapper. A null timeout becomes DefaultMessageTimeout,
        /// and the reply is whatever SickLaser matches against responseSequence.
        /// </summary>
        private Task<SickMessage> SendMessageAndGetReplyAsync(LMS1xxMessage message, Byte[] responseSequence, TimeSpan? timeout = default(TimeSpan?))
        {
            return this.sickLaser.SendMessageAndGetReplyAsync(message, responseSequence, timeout ?? DefaultMessageTimeout);
        }

        /// <summary>
        /// Writes one CSV per 16-bit channel into the current working directory. Each file is named
        /// from the channel content and the local time to a tenth of a second, for example
        /// DIST1-142305.7.csv, and StreamWriter overwrites any existing file with that name.
        /// </summary>
        internal static void SaveScanToFile(ScanData scanData)
        {
            foreach (var d16Bit in scanData.ChannelData16Bit)
            {
                var path = $"{d16Bit.Content}-{DateTime.Now.ToString("HHmmss.f")}.csv";
                if (d16Bit.Content == OutputChannelContent.DIST1 || d16Bit.Content == OutputChannelContent.DIST2)
                {
                    using (var writer = new StreamWriter(path))
                    {
                        // Both StartAngle and Steps are divided by 10000, and the angle grows by
                        // one step per sample. For example, StartAngle -450000 and Steps 5000 give
                        // rows at -45, -44.5, -44 and so on.
                        var angle = d16Bit.StartAngle / 10000d;
                        foreach (var dist in d16Bit.Data)
                        {
                            // The distance is divided by 1000 before the polar conversion, so a
                            // raw 1500 becomes 1.5 and X and Y are in that scaled unit. The first
                            // column keeps the raw value.
                            var p = SickUtilities.PolarToCartesian(dist / 1000d, angle);
                            writer.WriteLine($"{dist},{angle},{p.X},{p.Y}");
                            angle += d16Bit.Steps / 10000d;
                        }
                    }
                }
                else
                {
                    // Channels other than DIST1 and DIST2 get only the raw value and its angle on
                    // each row.
                    using (var writer = new StreamWriter(path))
                    {
                        var angle = d16Bit.StartAngle / 10000d;
                        foreach (var data in d16Bit.Data)
                        {
                            writer.WriteLine($"{data},{angle}");
                            angle += d16Bit.Steps / 10000d;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for an error response, after tracing it and showing a message box.
        /// Scan telegrams are processed but still return false, as do messages that are not
        /// LMS1xxMessage or match neither case.
        /// </summary>
        public bool HandleUnsolicitedMessage(SickMessage message)
        {
            LMS1xxMessage lms1xxMessage = message as LMS1xxMessage;
            if (lms1xxMessage != null)
            {
                // A message with the scan-data command but any command type other than
                // CommandTypeStream is not treated as a telegram here.
                if (lms1xxMessage.Command == ScanData.Command &&
                    lms1xxMessage.CommandType == ScanData.CommandTypeStream)
                {
                    // Resetting the count on every telegram keeps UpdateData from reaching its
                    // threshold of 10 while data is flowing.
                    Interlocked.Exchange(ref this.streamingWatchdog, 0);

                    ScanData scanData = new ScanData();
                    using (Stream stream = message.GetPayloadStream())
                    {
                        scanData.FromStream(stream);
                    }

                    // Streaming is marked even when the device began sending without
                    // StartStreamingAsync, so UpdateData does not send another start request.
                    this.isStreaming = true;
                    this.TelegramCounter = scanData.TelegramCounter;
                    this.ScanCounter = scanData.ScanCounter;

                    // Only channels whose content is DIST1 are published, each stamped with the
                    // message's SystemTime and this telegram's scan counter. Other channels are
                    // parsed and then dropped.
                    foreach (var ch in scanData.ChannelData16Bit)
                    {
                        if (ch.Content == OutputChannelContent.DIST1)
                        { 
                            this.dist1DataSource.Publish(ch.CreateObservation(message.SystemTime, scanData.ScanCounter));
                        }
                    }
                }
                else if (lms1xxMessage.CommandType == ErrorResponse.CommandType)
                { 
                    // Any LMS1xxMessage with the error command type reaches this branch, whatever
                    // its command. The payload is decoded only to read the error code.
                    ErrorResponse errorResponse = new ErrorResponse();
                    using (Stream stream = message.GetPayloadStream())
                    {
                        errorResponse.FromStream(stream);
                    }

                    Trace.WriteLine($"Error: {errorResponse.ErrorCode}");

                    // The box is shown through the application dispatcher rather than on the
                    // thread that received the message.
                    Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
                    {
                        MessageBox.Show(errorResponse.ErrorCode.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    });
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the device configuration one request at a time, each awaiting its reply before the
        /// next. A failure therefore stops at that step: the exception is traced, the later reads
        /// are skipped, and isInitialized stays false.
        /// </summary>
        public async Task InitializeAsync()
        {
            try
            {
                await this.GetScanConfigAsync();
                await this.GetOutputRangeAsync();
                await this.GetScanDataFormatAsync();
                await this.GetDeviceIdentityAsync();
                await this.GetParticleFilterAsync();
                await this.GetMeanFilterAsync();
                await this.GetNto1FilterAsync();
                await this.GetFogFilterAsync();

                isInitialized = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Error initializing Laser: {ex.GetBaseException().Message}");
            }


            // The timer is created even when a read failed. Its ticks then return early in
            // UpdateData because isInitialized is false.
            this.timer = new Timer(s => 
            {
                this.UpdateData();
            }, null, UpdateInterval, UpdateInterval);
        }

        /// <summary>
        /// Holds 1 while an UpdateData run is in progress. The timer fires every two seconds
        /// whether or not the previous async run has finished, so this flag makes overlapping ticks
        /// return at once.
        /// </summary>
        private int inTimerCallback;
        /// <summary>
        /// Counts timer ticks with the device in MeasurementActive since the last stream telegram.
        /// HandleUnsolicitedMessage resets it to 0.
        /// </summary>
        private int streamingWatchdog;

        /// <summary>
        /// Declared async void because a timer callback calls it. Each run refreshes DeviceState
        /// and DeviceStatus and keeps streaming alive, and a failure only ends the current run, so
        /// the next tick tries again.
        /// </summary>
        private async void UpdateData()
        {
            // Exchange returns the previous flag, so a non-zero result means another tick is still
            // awaiting device replies.
            if (Interlocked.Exchange(ref this.inTimerCallback, 1) != 0)
            { 
                return;
            }

            try
            {
                if (!this.isInitialized)
                    return;

                // State is read before status. Both are assigned through the properties, so their
                // change events fire on the dispatcher.
                this.DeviceState = await this.GetDeviceStateAsync();
                this.DeviceStatus = await this.GetTimeAndStatusAsync();

                // Streaming is started or restarted only while the status is MeasurementActive. In
                // any other status the watchdog count is left as it is.
                if (this.DeviceStatus.DeviceStatus == LMS1xx.DeviceStatus.MeasurementActive)
                {
                    // Covers the first tick after initialization and any time StopStreamingAsync
                    // or a failed start left isStreaming false. A failed start throws into the
                    // catch and is tried again on the next tick.
                    if (!this.isStreaming)
                    { 
                        await this.StartStreamingAsync();
                    }

                    // Ten counted ticks of two seconds with no telegram, about 20 seconds, send
                    // the start request again. The equality test fires when the count reaches
                    // exactly 10, and only an arriving telegram sets it back to 0.
                    if (Interlocked.Increment(ref this.streamingWatchdog) == 10)
                    {
                        await this.StartStreamingAsync();
                    }
                }
            }
            catch
            { 
                // We don't want this to blow up with unhandled exceptions.
            }
            finally
            {
                // The flag is cleared in finally, so both the early return for an uninitialized
                // device and any exception release it.
                Interlocked.Exchange(ref this.inTimerCallback, 0);
            }                
        }

        #region SickLaserSpecialization

        /// <summary>
        /// Requests the client access level and throws SickErrorException when the reply says the
        /// level did not change.
        /// </summary>
        public async Task SetAuthorizedClientAccessModeAsync()
        {
            SetAccessMode request = new SetAccessMode().WithClient();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            SetAccessModeResponse response = new SetAccessModeResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            if (!response.LevelChanged)
            {
                throw new SickErrorException("SetAuthorizedClientAccessMode: Setting Access Mode Failed");
            }
        }

        /// <summary>
        /// Returns the decoded state without storing it; UpdateData assigns it to DeviceState.
        /// </summary>
        public async Task<DeviceState> GetDeviceStateAsync()
        {
            GetDeviceState request = new GetDeviceState();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            GetDeviceStateResponse response = new GetDeviceStateResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            return response.DeviceState;
        }

        /// <summary>
        /// Replaces ScanConfig with the frequency and resolution read from the device.
        /// SetScanOutputRangeAsync later sends that resolution.
        /// </summary>
        public async Task GetScanConfigAsync()
        {
            GetScanConfig request = new GetScanConfig();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            GetScanConfigResponse response = new GetScanConfigResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.ScanConfig = new ScanConfig() { ScanFrequency = response.ScanFreq, ScanResolution = response.ScanRes };
        }

        /// <summary>
        /// Device angles are converted with SickUtilities.FromSickAngle before caching, so
        /// ScanOutputRange holds values in the same units that SetScanOutputRangeAsync takes and
        /// stores.
        /// </summary>
        public async Task GetOutputRangeAsync()
        {
            GetOutputRange request = new GetOutputRange();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            GetOutputRangeResponse response = new GetOutputRangeResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.ScanOutputRange = new ScanOutputRange() { StartAngle = SickUtilities.FromSickAngle(response.StartAngle), StopAngle = SickUtilities.FromSickAngle(response.StopAngle) };
        }

        /// <summary>
        /// Throws SickIOException before initialization. If streaming is active it is stopped first
        /// and not restarted here; the next timer tick starts it again if the device reports
        /// measurement active.
        /// </summary>
        public async Task SetScanFreqAndResAsync(ScanFreq scanFreq, ScanRes scanRes)
        {
            if (!this.isInitialized)
            {
                throw new SickIOException("SickLMS1xx::SetSickScanFreqAndRes Device NOT Initialized!!!");
            }

            if (this.isStreaming)
            {
                await this.StopStreamingAsync();
            }

            await this.SetScanConfigAsync(scanFreq, scanRes);
        }


        /// <summary>
        /// On status OK, caches the frequency and resolution echoed in the reply rather than the
        /// requested ones. Any other status code is thrown as SickErrorException with the code's
        /// name.
        /// </summary>
        public async Task SetScanConfigAsync(ScanFreq scanFreq, ScanRes scanRes)
        {
            SetScanConfig request = new SetScanConfig { ScanFreq = scanFreq, ScanRes = scanRes };
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            SetScanConfigResponse response = new SetScanConfigResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            if (response.ScanConfigStatusCode == ScanConfigStatusCode.OK)
            {
                this.ScanConfig = new ScanConfig() { ScanFrequency = response.ScanFreq, ScanResolution = response.ScanRes };
            }
            else
            {
                throw new SickErrorException("SickLMS1xx::SetScanConfig Error: {0}", response.ScanConfigStatusCode.ToString());
            }
        }

        /// <summary>
        /// Sends the angles converted with ToSickAngle together with the cached scan resolution, so
        /// ScanConfig needs to match the device, as it does after GetScanConfigAsync. The reply is
        /// parsed but not inspected, and ScanOutputRange is set from the requested angles.
        /// </summary>
        public async Task SetScanOutputRangeAsync(Int32 startAngle, Int32 stopAngle)
        {
            SetOutputRange request = new SetOutputRange 
            { 
                ScanRes = scanConfig.ScanResolution, 
                StartAngle = SickUtilities.ToSickAngle(startAngle),
                StopAngle = SickUtilities.ToSickAngle(stopAngle),
            };
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            SetOutputRangeResponse response = new SetOutputRangeResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.ScanOutputRange = new ScanOutputRange() 
            { 
                StartAngle = startAngle,
                StopAngle = stopAngle
            };
        }

        /// <summary>
        /// Flattens the reply into ScanOutputDataFormat. Each channel flag is tested against the
        /// OutputChannels bit flags, and IsEncoderEnabled is true only for Encoder.Channel1.
        /// </summary>
        public async Task GetScanDataFormatAsync()
        {
            GetScanDataFormat request = new GetScanDataFormat();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            GetScanDataFormatResponse response = new GetScanDataFormatResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.ScanOutputDataFormat = new ScanOutputDataFormat()
            {
                IsChannel1Enabled = response.OutputChannels.HasFlag(OutputChannels.Channel1),
                IsChannel2Enabled = response.OutputChannels.HasFlag(OutputChannels.Channel2),
                IsRemissionEnabled = response.OutputRemission,
                RemisionResolution = response.RemisionResolution,
                IsEncoderEnabled = response.Encoder == Encoder.Channel1,
                IsDeviceNameEnabled = response.OutputDeviceName,
                IsTimeEnabled = response.OutputTime,
                OutputRate = response.OutputRate,
            };
        }

        /// <summary>
        /// Applies the inverse mapping of GetScanDataFormatAsync, with IsEncoderEnabled choosing
        /// Channel1 or NoEncoder. The reply is parsed but not checked, and the caller's own
        /// instance becomes the cached value.
        /// </summary>
        public async Task SetScanDataFormatAsync(ScanOutputDataFormat value)
        {
            SetScanDataFormat request = new SetScanDataFormat 
            { 
                OutputChannels = value.OutputChannels, 
                OutputRemission = value.IsRemissionEnabled,
                RemisionResolution = value.RemisionResolution,
                Encoder = value.IsEncoderEnabled ? Encoder.Channel1 : Encoder.NoEncoder,
                OutputDeviceName = value.IsDeviceNameEnabled,
                OutputTime = value.IsTimeEnabled,
                OutputRate = value.OutputRate,
            };
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            SetScanDataFormatResponse response = new SetScanDataFormatResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.ScanOutputDataFormat = value;
        }

        /// <summary>
        /// Like the command methods that follow it, throws SickErrorException when the reply's
        /// Success flag is false and otherwise changes no cached state.
        /// </summary>
        public async Task RunAsync()
        {
            Run request = new Run();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            RunResponse response = new RunResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            if (!response.Success)
            {
                throw new SickErrorException("SickLMS1xx::Run Failed to run");
            }
        }

        /// <summary>
        /// Leaves isStreaming unchanged. Streaming then begins from UpdateData once the status
        /// reports MeasurementActive.
        /// </summary>
        public async Task StartMeasurementsAsync()
        {
            StartMeasurement request = new StartMeasurement();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            StartMeasurementResponse response = new StartMeasurementResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            if (!response.Success)
            {
                throw new SickErrorException("SickLMS1xx::StartMeasurements Failed to start measurements");
            }
        }

        public async Task StandbyAsync()
        {
            Standby request = new Standby();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            StandbyResponse response = new StandbyResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            if (!response.Success)
            {
                throw new SickErrorException("SickLMS1xx::Standby Failed to enter standby state");
            }
        }

        public async Task StopMeasurementsAsync()
        {
            StopMeasurement request = new StopMeasurement();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            StopMeasurementResponse response = new StopMeasurementResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            if (!response.Success)
            {
                throw new SickErrorException("SickLMS1xx::StopMeasurements Failed to stop measurements");
            }
        }

        /// <summary>
        /// Throws when the reply reports failure. No cached property is reread afterwards.
        /// </summary>
        public async Task WriteToEEPROMAsync()
        {
            WriteToEEPROM request = new WriteToEEPROM();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            WriteToEEPROMResponse response = new WriteToEEPROMResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            if (!response.Success)
            {
                throw new SickErrorException("SickLMS1xx::WriteToEEPROM Failed to save config");
            }
        }

        /// <summary>
        /// isStreaming is set only after the reply confirms Started, so a thrown error leaves it
        /// false and the next timer tick retries.
        /// </summary>
        public async Task StartStreamingAsync()
        {
            SendDataPermantent request = new SendDataPermantent {Start = true };
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            SendDataPermantentResponse response = new SendDataPermantentResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            if (!response.Started)
            {
                throw new SickErrorException("SickLMS1xx::StartStreaming Failed to start streaming data");
            }
            
            this.isStreaming = true;
        }

        /// <summary>
        /// Uses the same request type with Start false. A reply that still reports Started counts
        /// as failure and leaves isStreaming true.
        /// </summary>
        public async Task StopStreamingAsync()
        {
            SendDataPermantent request = new SendDataPermantent { Start = false };
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            SendDataPermantentResponse response = new SendDataPermantentResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            if (response.Started)
            {
                throw new SickErrorException("SickLMS1xx::StopStreaming Failed to stop streaming data");
            }
            
            this.isStreaming = false;
        }


        /// <summary>
        /// Returns the single scan from the reply without publishing it or updating the counters,
        /// unlike streamed telegrams.
        /// </summary>
        public async Task<ScanData> PollLastScanDataAsync()
        {
            PollLastScanData request = new PollLastScanData();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            ScanData scanData = new ScanData();
            using (Stream stream = reply.GetPayloadStream())
            {
                scanData.FromStream(stream);
            }

            return scanData;
        }

        /// <summary>
        /// Builds a fresh DeviceStatusInfo from the status, the timestamp and the three LED fields;
        /// UpdateData assigns it to DeviceStatus.
        /// </summary>
        public async Task<DeviceStatusInfo> GetTimeAndStatusAsync()
        {
            GetTimeAndStatus request = new GetTimeAndStatus();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            GetTimeAndStatusResponse response = new GetTimeAndStatusResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            return new DeviceStatusInfo { DeviceStatus = response.Status, Timestamp = response.TimeStamp, LED1 = response.Led1, LED2 = response.Led2, LED3 = response.Led3 };
        }

        /// <summary>
        /// Stores the reported name and version, which raise no change event.
        /// </summary>
        public async Task GetDeviceIdentityAsync()
        {
            GetDeviceIdent request = new GetDeviceIdent();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            GetDeviceIdentResponse response = new GetDeviceIdentResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.Name = response.DeviceName;
            this.Version = response.Version;
        }

        /// <summary>
        /// Each filter getter reads the device and replaces its cached object, raising the matching
        /// change event through the property.
        /// </summary>
        public async Task GetParticleFilterAsync()
        {
            GetParticleFilter request = new GetParticleFilter();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            GetParticleFilterResponse response = new GetParticleFilterResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.ParticleFilterConfig = new ParticleFilterConfig { IsEnabled = response.IsEnabled };
        }

        /// <summary>
        /// Each filter setter parses the reply but does not check it, and caches the requested
        /// values rather than the reply's.
        /// </summary>
        public async Task SetParticleFilterAsync(Boolean isEnabled)
        {
            SetParticleFilter request = new SetParticleFilter { IsEnabled = isEnabled };
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            SetParticleFilterResponse response = new SetParticleFilterResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.ParticleFilterConfig = new ParticleFilterConfig { IsEnabled = isEnabled };
        }

        public async Task GetMeanFilterAsync()
        {
            GetMeanFilter request = new GetMeanFilter();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            GetMeanFilterResponse response = new GetMeanFilterResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.MeanFilterConfig = new MeanFilterConfig { IsEnabled = response.IsEnabled, NumberOfScans = response.NumberOfScans };
        }

        /// <summary>
        /// numberOfScans is sent and cached as given, with no range check here.
        /// </summary>
        public async Task SetMeanFilterAsync(Boolean isEnabled, UInt16 numberOfScans)
        {
            SetMeanFilter request = new SetMeanFilter { IsEnabled = isEnabled, NumberOfScans = numberOfScans };
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            SetMeanFilterResponse response = new SetMeanFilterResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.MeanFilterConfig = new MeanFilterConfig { IsEnabled = isEnabled, NumberOfScans = numberOfScans };
        }

        public async Task GetNto1FilterAsync()
        {
            GetNto1Filter request = new GetNto1Filter();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            GetNto1FilterResponse response = new GetNto1FilterResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.Nto1FilterConfig = new Nto1FilterConfig { IsEnabled = response.IsEnabled };
        }

        public async Task SetNto1FilterAsync(Boolean isEnabled)
        {
            SetNto1Filter request = new SetNto1Filter { IsEnabled = isEnabled };
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            SetNto1FilterResponse response = new SetNto1FilterResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.Nto1FilterConfig = new Nto1FilterConfig { IsEnabled = isEnabled };
        }

        public async Task GetFogFilterAsync()
        {
            GetFogFilter request = new GetFogFilter();
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            GetFogFilterResponse response = new GetFogFilterResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.FogFilterConfig = new FogFilterConfig { IsEnabled = response.IsEnabled };
        }

        public async Task SetFogFilterAsync(Boolean isEnabled)
        {
            SetFogFilter request = new SetFogFilter { IsEnabled = isEnabled };
            SickMessage reply = await this.SendMessageAndGetReplyAsync(request.ToMessage(), request.ExpectedResponseSequence());
            SetFogFilterResponse response = new SetFogFilterResponse();
            using (Stream stream = reply.GetPayloadStream())
            {
                response.FromStream(stream);
            }

            this.FogFilterConfig = new FogFilterConfig { IsEnabled = isEnabled };
        }



        #endregion

        /// <summary>
        /// CompareExchange sets the field to null only if it still holds the instance read first,
        /// so when two callers race only one disposes the timer. With no timer, nothing happens. A
        /// tick already running continues to completion.
        /// </summary>
        public void Cleanup()
        {
            Timer tempTimer = this.timer;
            if (tempTimer != null && Interlocked.CompareExchange(ref this.timer, null, tempTimer) == tempTimer)
            { 
                tempTimer.Dispose();
            }
        }
    }
}
