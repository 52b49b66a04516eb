/*
 * Wraps one RemoteSerialPortAdapter as an IOChannel for the whole life of the channel. Start
 * connects and then opens, and Stop closes and then disconnects. Each of them then signals the
 * open state change. The adapter's state changes are raised again as this channel's StateChanged.
 * ToXml writes the endpoint URI together with the serial settings held in serialPortConfig.
 */
using System;
using System.ServiceModel;
using System.Xml.Linq;
using ElleVo.IODevice.IO.ViewModels;
using ElleVo.RemoteSerialPort;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// A serial port on another machine, reached through a remote serial port WCF service at
    /// EndpointAddress. Kept for the channel choice and its view; IOChannel.Create refuses stored
    /// configurations of it.
    /// </summary>
    public class RemoteSerialPortIOChannel : IOChannel
    {
        public static readonly string ElementName = "RemoteSerialPort";

        /// <summary>
        /// The same adapter serves as the StreamResource and receives every call in Start and Stop.
        /// </summary>
        private readonly RemoteSerialPortAdapter adapter = new RemoteSerialPortAdapter();
        private SerialPortConfig serialPortConfig = new SerialPortConfig();

        public RemoteSerialPortIOChannel()
        {
            adapter.StateChanged += OnAdapterStateChanged;
        }

        public EndpointAddress EndpointAddress { get; set; }

        /// <summary>
        /// A new configuration is applied to the remote port at once when connected.
        /// </summary>
        public SerialPortConfig SerialPortConfig
        {
            get => serialPortConfig;
            set
            {
                // A null value is replaced by a fresh default config, so serialPortConfig is never
                // null.
                serialPortConfig = value ?? new SerialPortConfig();
                // While linked, the remote port is closed and reopened with the new settings. If
                // the reopen fails, the port stays shut and the error is recorded on the adapter.
                if (adapter.IsConnected)
                {
                    adapter.Close();
                    adapter.Open(serialPortConfig);
                }
            }
        }

        public RemoteSerialPortAdapter RemoteSerialPortClientAdapter => adapter;

        public bool IsConnected => adapter.IsConnected;

        public override bool IsOpen
        {
            get
            {
                // Reading IsOpen also pushes the status to the view model, once the view model
                // exists.
                bool isOpen = adapter.IsOpen;
                (viewModel as RemoteSerialPortViewModel)?.UpdateStatus(isOpen);
                return isOpen;
            }
        }

        public event EventHandler StateChanged;

        private void OnAdapterStateChanged(object sender, EventArgs e)
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        public override XElement ToXml()
        {
            // A missing endpoint is written as an empty string, and a missing port name likewise.
            return new XElement(ElementName,
                new XAttribute("EndpointAddress", EndpointAddress == null ? string.Empty : EndpointAddress.Uri.ToString()),
                new XAttribute("PortName", serialPortConfig.PortName ?? string.Empty),
                new XAttribute("BaudRate", serialPortConfig.BaudRate),
                new XAttribute("DataBits", serialPortConfig.DataBits),
                new XAttribute("Parity", serialPortConfig.Parity),
                new XAttribute("StopBits", serialPortConfig.StopBits),
                new XAttribute("Handshake", serialPortConfig.Handshake));
        }

        public override string TypeName => "Remote Serial Port";

        /// <summary>
        /// Reads "n/a" in place of the URI when no endpoint is set.
        /// </summary>
        public override string ConfigString =>
            string.Format("{0}: {1}", EndpointAddress == null ? "n/a" : EndpointAddress.Uri.ToString(), serialPortConfig.PortName);

        public override StreamResource StreamResource => adapter;

        public override IOChannelViewModel ViewModel
        {
            get => viewModel ?? (viewModel = new RemoteSerialPortViewModel(this));
            // The setter ignores its value; the view model is only created lazily by the getter.
            protected set { }
        }

        /// <summary>
        /// Connects to the service and opens the remote port; failures leave the channel closed.
        /// </summary>
        public override void Start()
        {
            // The port is opened only after a successful Connect. A failed Connect leaves the
            // adapter Closed, with the error recorded.
            if (adapter.Connect(EndpointAddress))
            {
                adapter.Open(serialPortConfig);
            }

            // The open state change is signalled whether or not the start succeeded.
            NotfiyOpenStateChanged();
        }

        public override void Stop()
        {
            // The remote port is closed over the live link before that link is torn down.
            adapter.Close();
            adapter.Disconnect();
            NotfiyOpenStateChanged();
        }
    }
}
