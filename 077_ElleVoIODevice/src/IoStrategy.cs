/*
 * Manages one communication path of a device: an IOChannel, a StreamDataTransport built over it by
 * a caller-supplied factory, and a raw recording strategy. Start makes sure a channel exists,
 * replaces the transport, starts the channel and begins receiving; received data is re-raised as
 * RawDataReceived, which Device queues for decoding. Stop ends receiving and disposes the
 * transport, and WriteData sends through the transport and raises RawDataSent. UpdateIoChannel and
 * RecreateDataTransport swap a single piece. The saved configuration is the channel XML plus a
 * RawRecording child, and transport and connection changes are announced through events.
 */
using ElleVo.Common;
using ElleVo.Common.Time;

using ElleVo.Common.Helpers;
using ElleVo.Common.Extensions;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.Events;
using ElleVo.Common.Interfaces;

using System;
using System.Xml.Linq;

using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using System.Management;

using System.Windows;

using Caliburn.Micro;

namespace ElleVo.IODevice
{
    public class IoStrategy : IWritableIo
    {
        public virtual RawFileFormat SupportedRawFileFormats
        { get { return RawFileFormat.ASCII | RawFileFormat.Binary; } }

        /// <summary>
        /// The factories are kept and called later: createDefaultIoChannel when no channel is
        /// configured or a requested type is not allowed, and createStreamDataTransport whenever
        /// the transport is replaced. Assigning RawFileFormat runs its setter, which builds the
        /// initial recording strategy.
        /// </summary>
        public IoStrategy(Guid id, Func<string> nameFunc, Func<IOChannel> createDefaultIoChannel, Func<IOChannel, StreamDataTransport> createStreamDataTransport, RawFileFormat recordingFormat = RawFileFormat.ASCII)
        {
            Id = id;
            this.nameFunc = nameFunc;
            this.createDefaultIoChannel = createDefaultIoChannel;
            this.createStreamDataTransport = createStreamDataTransport;
            RawFileFormat = recordingFormat;
            Protocol = "Unknown";
            CanShowIoView = true;
        }

        /// <summary>
        /// Requires a channel, set by FromXElement or Start. The RawRecording child appears only
        /// when a recording strategy exists.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Version", "1.0"));
            element.Add(ioChannel.ToXml());
            if (rawRecordingStrategy != null)
                element.Add(rawRecordingStrategy.ToXElement("RawRecording"));
            return element;
        }

        /// <summary>
        /// A null element leaves the current settings untouched.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // In remote-monitor mode the saved channel is ignored and one is taken from the
            // factory instead, keyed by the same derived id that Start gives the data transport.
            if (Config.IsRemoteMonitor)
            {
                var channelFactory = IoC.Get<IRemoteMonitorChannelFactory>();
                IOChannel = channelFactory.Create(GuidUtility.Create(Id, "DataTransport"));
            }
            else
                // logic factored into IOChannel so that it can be used by other objects in future (RecordingHost)
                IOChannel = IOChannel.Create(element);

            // No validity checks on the 'type' (or any other value in the RawRecording element. There should have been no way to have written 
            // invalid data in the file.
            rawRecordingStrategy.FromXElement(element.Element("RawRecording"));
        }

        public Guid Id { get; private set; }
        public string Name { get { return nameFunc(); } }
        public string Protocol { get; set; }

        readonly Func<string> nameFunc;
        RawFileFormat recordingFormat;

        IOChannel ioChannel;
        public RawFileFormat RawFileFormat
        {
            get { return recordingFormat; }
            set
            {
                // Same format with an existing strategy keeps it. Any other case disposes the
                // old one and replaces it.
                if (value == this.recordingFormat && rawRecordingStrategy != null)
                    return;
                if (rawRecordingStrategy != null)
                    rawRecordingStrategy.Dispose();
                recordingFormat = value;
                rawRecordingStrategy = RawRecordingStrategyFactory.Create(this, recordingFormat);
            }
        }

        public virtual IOChannel IOChannel
        {
            get { return ioChannel; }
            set
            {
                // The previous channel is stopped before it is replaced.
                if (ioChannel != null)
                    ioChannel.Stop();
                ioChannel = value;
                // The channel's open/close events are forwarded as IOConnectedStateChanged through
                // the application's dispatcher.
                if (ioChannel != null)
                    ioChannel.OpenStateChanged += (o, e) =>
                    {
                        NotifyIOConnectedStateChanged();
                    };
            }
        }

        protected readonly Func<IOChannel> createDefaultIoChannel;
        readonly Func<IOChannel, StreamDataTransport> createStreamDataTransport;
        IRawRecordingStrategy rawRecordingStrategy;

        StreamDataTransport dataTransport;
        /// <summary>
        /// Changing is raised before the swap and Changed after it, including when Stop sets the
        /// transport to null. Assigning the same value raises neither.
        /// </summary>
        public StreamDataTransport DataTransport
        {
            get { return dataTransport; }
            private set
            {
                if (dataTransport == value)
                    return;
                NotifyDataTransportChanging();
                dataTransport = value;
                NotifyDataTransportChanged();
            }
        }
        /// <summary>
        /// Reads false when there is no recording strategy. A set is ignored without one, and
        /// raises ConfigurationChanged only when the value actually changes.
        /// </summary>
        public bool IsRecordingEnabled
        {
            get { return rawRecordingStrategy != null && rawRecordingStrategy.IsEnabled; }
            set
            {
                if (rawRecordingStrategy != null && rawRecordingStrategy.IsEnabled != value)
                {
                    rawRecordingStrategy.IsEnabled = value;
                    NotifyConfigurationChanged();
                }
            }
        }

        public bool CanShowIoView { get; protected set; }

        #region Notification

        public event EventHandler<EventArgs> DataTransportChanging;
        void NotifyDataTransportChanging()
        {
            // Handler exceptions are swallowed, so a failing subscriber can't interrupt a
            // transport swap.
            try
            {
                if (DataTransportChanging != null)
                    DataTransportChanging(this, EventArgs.Empty);
            }
            catch (Exception)
            { }
        }

        public event EventHandler<EventArgs> DataTransportChanged;
        void NotifyDataTransportChanged()
        {
            try
            {
                if (DataTransportChanged != null)
                    DataTransportChanged(this, EventArgs.Empty);
            }
            catch (Exception)
            { }
        }

        public event EventHandler<RawDataReceivedEventArgs> RawDataReceived;

        /// <summary>
        /// Handler exceptions are swallowed, so a subscriber cannot break the transport's receive
        /// path through OnDataReceived.
        /// </summary>
        protected void NotifyRawDataReceived(RawDataReceivedEventArgs e)
        {
            var eh = RawDataReceived;
            if (eh != null)
            {
                try { eh(this, e); } catch { }
            }
        }

        public event EventHandler<RawDataTransmittedEventArgs> RawDataSent;

        protected void NotifyRawDataSent(RawDataTransmittedEventArgs e)
        {
            var eh = RawDataSent;
            if (eh != null)
            {
                try { eh(this, e); } catch { }
            }
        }

        public event EventHandler<EventArgs> ConfigurationChanged;

        public void NotifyConfigurationChanged()
        {
            var eh = ConfigurationChanged;
            if (eh != null)
                eh(this, EventArgs.Empty);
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
        #endregion Notification

        /// <summary>
        /// Returns the requested channel type only when IoChannelTypesMask allows it; a disallowed
        /// or unlisted type falls back to createDefaultIoChannel. For example, with Serial cleared
        /// from the mask, a Serial request yields the default channel.
        /// </summary>
        public IOChannel CreateIOChannel(IOChannelType type)
        {
            IOChannel channel = null;
            switch (type)
            {
                case IOChannelType.Serial:
                    if (IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.Serial))
                        channel = new SerialIOChannel();
                    break;
                case IOChannelType.UdpClient:
                    if (IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.UdpClient))
                        channel = new UdpIOChannel();
                    break;
                case IOChannelType.TcpClient:
                    if (IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.TcpClient))
                        channel = new TcpClientIOChannel();
                    break;
                case IOChannelType.TcpServer:
                    if (IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.TcpServer))
                        channel = new TcpServerIOChannel(4050);
                    break;
                case IOChannelType.RemoteSerialPort:
                    if (IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.RemoteSerialPort))
                        channel = new RemoteSerialPortIOChannel();
                    break;
                case IOChannelType.File:
                    if (IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.File))
                        channel = new FileIOChannel();
                    break;
                case IOChannelType.ClientWebSocket:
                    if (IoChannelTypesMask.HasFlag(SupportedIOChannelTypes.ClientWebSocket))
                        channel = new WebSocketClientIOChannel();
                    break;
            }
            return channel ?? createDefaultIoChannel();
        }

        /// <summary>
        /// Static, so the mask applies to every strategy in the process.
        /// </summary>
        public static SupportedIOChannelTypes IoChannelTypesMask = SupportedIOChannelTypes.All;


        /// <summary>
        /// Order: ensure a channel, detach the old transport, build a new one over the channel,
        /// start the channel, then subscribe and begin receiving. Failures are traced rather than
        /// thrown, so Device.OnLoaded goes on to the remaining strategies.
        /// </summary>
        public virtual void Start()
        {
            if (IOChannel == null)
                IOChannel = createDefaultIoChannel();
            if (DataTransport != null)
            {
                try
                {
                    DataTransport.EndReceive();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }

                DataTransport.DataReceived -= OnDataReceived;
            }
            // The factory may return null, in which case the strategy runs with no transport and
            // receives nothing.
            DataTransport = createStreamDataTransport(IOChannel);
            try
            {
                ioChannel.Start();
            }
            catch (Exception ex)
            { Trace.WriteLine(ex.ToString()); }
            if (DataTransport != null)
            {
                // The transport id is derived from the strategy id, the same derivation used for
                // the remote-monitor channel.
                DataTransport.Id = GuidUtility.Create(Id, "DataTransport");
                DataTransport.DataReceived += OnDataReceived;
                try
                {
                    DataTransport.BeginReceive();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Unlike Start, nothing here is caught: exceptions from the channel or the transport reach
        /// the caller. Requires a channel, so calling Stop before any Start or FromXElement fails.
        /// </summary>
        public virtual void Stop()
        {
            ioChannel.Stop();
            if (DataTransport != null)
            {
                DataTransport.EndReceive();
                DataTransport.DataReceived -= OnDataReceived;
                DataTransport.Dispose();
                DataTransport = null;
            }
        }

        /// <summary>
        /// Replaces the transport the same way Start does, but leaves the channel as it is and does
        /// not start it again.
        /// </summary>
        public void RecreateDataTransport()
        {
            if (DataTransport != null)
            {
                try
                {
                    DataTransport.EndReceive();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }

                DataTransport.DataReceived -= OnDataReceived;
            }
            DataTransport = createStreamDataTransport(IOChannel);
            if (DataTransport != null)
            {
                DataTransport.Id = GuidUtility.Create(Id, "DataTransport");
                DataTransport.DataReceived += OnDataReceived;
                try
                {
                    DataTransport.BeginReceive();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Null is rejected. A different channel replaces the current one (which stops the old
        /// channel) and is then started. The existing transport is pointed at the channel's stream
        /// rather than being recreated.
        /// </summary>
        internal void UpdateIoChannel(IOChannel value)
        {
            if (value == null)
                throw new ArgumentNullException();
            if (IOChannel != value)
            {
                IOChannel = value;
                try
                {
                    ioChannel.Start();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }
            if (DataTransport != null)
                DataTransport.SetStreamResource(ioChannel.StreamResource);
        }

        void OnDataReceived(object sender, RawDataReceivedEventArgs e)
        {
            NotifyRawDataReceived(e);
        }

        /// <summary>
        /// Writes are skipped silently while the configuration is inactive, unless
        /// overrideDeactivated is true. Without a transport (before Start or after Stop) it throws.
        /// RawDataSent is stamped with system time after the write.
        /// </summary>
        public void WriteData(byte[] buffer, int offset, int count, Boolean overrideDeactivated = false)
        {
            if (!Config.IsActive && !overrideDeactivated)
                return;
            if (DataTransport == null)
                throw new ArgumentNullException();
            DataTransport.Write(buffer, offset, count);
            NotifyRawDataSent(new RawDataTransmittedEventArgs(TimeController.SystemNow, buffer, offset, count));
        }

        /// <summary>
        /// An unsupported format leaves the strategy unchanged, but isEnabled is still applied. A
        /// new strategy is built when none exists, the format differs or nameChanged is set. The
        /// old one is first disabled, which raises ConfigurationChanged if it was on, and then
        /// disposed. The recordingFormat field is not updated here.
        /// </summary>
        public void SetRawRecordingStrategy(RawFileFormat newFormat, Boolean isEnabled, Boolean nameChanged = false)
        {
            if (SupportedRawFileFormats.HasFlag(newFormat))
            {
                if ((rawRecordingStrategy == null || rawRecordingStrategy.Format != newFormat) || nameChanged)
                {
                    if (rawRecordingStrategy != null)
                    {
                        IsRecordingEnabled = false;
                        rawRecordingStrategy.Dispose();
                    }
                    rawRecordingStrategy = RawRecordingStrategyFactory.Create(this, newFormat);
                }

            }

            // Applies to whichever strategy is now current, and raises ConfigurationChanged only
            // if this changes its enabled state.
            IsRecordingEnabled = isEnabled;
        }

        /// <summary>
        /// Rebuilds the strategy with its current format and enabled state; passing nameChanged as
        /// true forces the rebuild even though the format is the same. The strategy's own Format is
        /// used first, since SetRawRecordingStrategy leaves the field unchanged.
        /// </summary>
        public void UpdateRawRecordingStrategy()
        {
            RawFileFormat rawFormat = recordingFormat;
            if (rawRecordingStrategy != null)
            { rawFormat = rawRecordingStrategy.Format; }
            SetRawRecordingStrategy(rawFormat, IsRecordingEnabled, true);
        }

    }
}
