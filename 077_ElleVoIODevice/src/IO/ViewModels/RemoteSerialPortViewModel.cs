/*
 * Edits the settings of a remote serial port channel: the service endpoint it connects to and the
 * serial line parameters. Values are copied from the channel at construction into local fields,
 * and the channel changes only when ApplyServiceChanges or ApplySerialChanges runs, from their
 * commands or both together from SaveChanges. Endpoints can be typed in or found through a
 * DiscoveryClient started on a background thread, with results marshalled to the UI dispatcher
 * into DiscoveredEndpoints. The channel's StateChanged event refreshes the connection flags and
 * available port names, and the handler is detached when the screen closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Discovery;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ElleVo.Common.Commands;
using ElleVo.RemoteSerialPort;

namespace ElleVo.IODevice.IO.ViewModels
{
    class RemoteSerialPortViewModel : IOChannelViewModel
    {
        private readonly RemoteSerialPortIOChannel ioChannel;
        private EndpointAddress endpointAddress;
        public string portName;
        private int baudRate;
        private int dataBits;
        private Parity parity;
        private StopBits stopBits;
        private Handshake handshake;
        private List<string> portNameOptions;
        private bool isOpen;
        /// <summary>
        /// Common baud rates offered to the view; the BaudRate setter itself accepts any integer.
        /// </summary>
        private int[] baudRateOptions = new[] { 300, 600, 1200, 2400, 4800, 9600, 14400, 19200, 28800, 38400, 57600, 115200, 230400, 460800, 921600 };
        private int[] dataBitsOptions = new[] { 5, 6, 7, 8 };
        private RelayCommand discoverEndpointCommand;
        private DiscoveryClient discoveryClient;
        private RelayCommand applyServiceChangesCommand;
        private RelayCommand applySerialChangesCommand;
        private RelayCommand discoverSerialCapabilitiesCommand;


        public RemoteSerialPortViewModel(RemoteSerialPortIOChannel ioChannel)
        {
            // The channel is required because most members read through it.
            if (ioChannel == null) 
            { 
                throw new ArgumentNullException(); 
            }
            this.ioChannel = ioChannel;
            // Held for the screen's lifetime; OnDeactivate removes it on close so the channel's
            // event no longer references this view model.
            this.ioChannel.StateChanged += OnStateChanged;
            if (ioChannel.RemoteSerialPortClientAdapter != null)
            {
                PortNameOptions = ioChannel.RemoteSerialPortClientAdapter.AvailablePorts;
            }
            DiscoveredEndpoints = new ObservableCollection<Uri>();

            // The current endpoint is seeded into the list so the selector can show it before any
            // discovery runs.
            if (ioChannel.EndpointAddress != null)
            {
                DiscoveredEndpoints.Add(ioChannel.EndpointAddress.Uri);
            }
            // These fields are the pending edits; HasChanges and IsSerialPortConfigChanged compare
            // them against the channel's values.
            endpointAddress = ioChannel.EndpointAddress;
            portName = ioChannel.SerialPortConfig.PortName;
            baudRate = ioChannel.SerialPortConfig.BaudRate;
            dataBits = ioChannel.SerialPortConfig.DataBits;
            parity = ioChannel.SerialPortConfig.Parity;
            stopBits = ioChannel.SerialPortConfig.StopBits;
            handshake = ioChannel.SerialPortConfig.Handshake;

            DisplayName = "Serial to WCF Configuration";
            isOpen = ioChannel.IsOpen;
        }

        public bool IsConnected {get {return ioChannel.IsConnected;}}
        public bool IsNotConnected {get {return !IsConnected;}}
        public override bool IsOpen { get { return ioChannel.IsOpen; } }
        public override bool IsNotOpen { get { return !IsOpen; } }

        public EndpointAddress EndpointAddress
        {
            get { return endpointAddress; }
            set
            {
                if (value != endpointAddress)
                {
                    endpointAddress = value;
                    NotifyOfPropertyChange("EndpointAddress");
                    // SelectedEndpoint is derived from the same field, so both names are
                    // announced.
                    NotifyOfPropertyChange(() => SelectedEndpoint);
                }
            }
        }

        // For discovery
        public ObservableCollection<Uri> DiscoveredEndpoints { get; private set; }

        public Uri SelectedEndpoint
        {
            get
            {
                return endpointAddress == null ? null : endpointAddress.Uri;
            }
            set
            {
                if (SelectedEndpoint != value)
                {
                    try
                    {
                        // If the EndpointAddress constructor rejects the value, the field keeps
                        // its previous endpoint and nothing is announced; only SelectedEndpoint is
                        // announced on success, not EndpointAddress or EndpointText.
                        endpointAddress = new EndpointAddress(value);
                        NotifyOfPropertyChange("SelectedEndpoint");
                    }
                    catch
                    {
                        // swallow
                    }
                }
            }
        }

        public string EndpointText
        {
            get { return endpointAddress == null ? string.Empty : endpointAddress.Uri.ToString(); }
            set
            {
                // Null or empty input is ignored.
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        if (DiscoveredEndpoints.FirstOrDefault(i => i.AbsoluteUri == value) == null)
                        {
                            var u = new Uri(value);
                            DiscoveredEndpoints.Add(u);
                            SelectedEndpoint = u;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        public int[] BaudRateOptions { get { return baudRateOptions; } }
        public int[] DataBitsOptions { get { return dataBitsOptions; } }
        /// <summary>
        /// Every value of the Parity enum, read on each get; HandshakeOptions below works the same
        /// way.
        /// </summary>
        public Array ParityOptions { get { return Enum.GetValues(typeof(Parity)); } }
        public IEnumerable<Tuple<StopBits, string>> StopBitsOptions
        {
            get
            {
                // StopBits values paired with display labels, with None shown as 0.
                yield return Tuple.Create(StopBits.None, "0");
                yield return Tuple.Create(StopBits.One, "1");
                yield return Tuple.Create(StopBits.OnePointFive, "1.5");
                yield return Tuple.Create(StopBits.Two, "2");
            }
        }
        public Array HandshakeOptions { get { return Enum.GetValues(typeof(Handshake)); } }

        public string PortName
        {
            get { return portName; }
            set
            {
                if (value != portName)
                {
                    portName = value;
                    NotifyOfPropertyChange("PortName");
                }
            }
        }

        public int BaudRate
        {
            get { return baudRate; }
            set
            {
                if (value != baudRate)
                {
                    baudRate = value;
                    NotifyOfPropertyChange("BaudRate");
                }
            }
        }

        public int DataBits
        {
            get { return dataBits; }
            set
            {
                if (value != dataBits)
                {
                    dataBits = value;
                    NotifyOfPropertyChange("DataBits");
                }
            }
        }

        public Parity Parity
        {
            get { return parity; }
            set
            {
                if (value != parity)
                {
                    parity = value;
                    NotifyOfPropertyChange("Parity");
                }
            }
        }

        public StopBits StopBits
        {
            get { return stopBits; }
            set
            {
                if (value != stopBits)
                {
                    stopBits = value;
                    NotifyOfPropertyChange("StopBits");
                }
            }
        }

        public Handshake Handshake
        {
            get { return handshake; }
            set
            {
                if (value != handshake)
                {
                    handshake = value;
                    NotifyOfPropertyChange("Handshake");
                }
            }
        }

        /// <summary>
        /// True when any of the six serial fields differs from the channel's current
        /// SerialPortConfig; the endpoint is checked separately in HasChanges.
        /// </summary>
        private bool IsSerialPortConfigChanged()
        {
            return portName != ioChannel.SerialPortConfig.PortName
                   || baudRate != ioChannel.SerialPortConfig.BaudRate
                   || dataBits != ioChannel.SerialPortConfig.DataBits
                   || parity != ioChannel.SerialPortConfig.Parity
                   || stopBits != ioChannel.SerialPortConfig.StopBits
                   || handshake != ioChannel.SerialPortConfig.Handshake;
        }

        public List<string> PortNameOptions
        {
            get { return portNameOptions; }
            set
            {
                // Reference comparison: a new list instance is announced even with equal contents,
                // and the same instance is not announced even if its contents changed.
                if (portNameOptions != value)
                {
                    portNameOptions = value;
                    NotifyOfPropertyChange("PortNameOptions");
                }
            }
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            // All four flags read live channel state, so announcing them makes bindings re-read
            // it.
            NotifyOfPropertyChange(()=>IsConnected);
            NotifyOfPropertyChange(()=>IsNotConnected);
            NotifyOfPropertyChange(()=>IsOpen);
            NotifyOfPropertyChange(()=>IsNotOpen);
            // Port names are reloaded only when an adapter exists; otherwise the last list stays.
            if (ioChannel.RemoteSerialPortClientAdapter != null)
            {
                PortNameOptions = ioChannel.RemoteSerialPortClientAdapter.AvailablePorts;
            }
        }

        public ICommand DiscoverEndpointCommand
        {
            get
            {
                if (discoverEndpointCommand == null)
                {
                    discoverEndpointCommand = new RelayCommand((param) => DiscoverEndpoints(), (param) => CanDiscoverEndpoints);
                }
                return discoverEndpointCommand;
            }
        }

        public virtual bool CanDiscoverEndpoints
        {
            // Discovery is allowed only while no DiscoveryClient is held; completion and failure
            // both clear the field.
            get { return discoveryClient == null; }
        }

        private void DiscoverEndpoints()
        {
            Action discoverWorker = DoEndpointDiscovery;
            // Runs DoEndpointDiscovery on a thread-pool thread through delegate BeginInvoke,
            // passing EndInvoke as the callback to complete the asynchronous call.
            discoverWorker.BeginInvoke(discoverWorker.EndInvoke, null);
        }

        private void DoEndpointDiscovery()
        {
            try
            {
                // For sanity, if already finding endpoint terminate the find.
                if (discoveryClient != null)
                {
                    discoveryClient.Close();
                }
                // The returned client is kept so CanDiscoverEndpoints stays false until
                // OnDiscoveryFindCompleted clears it; progress and completion arrive through the
                // two callbacks.
                discoveryClient = RemoteSerialPortAdapter.FindEndpointsAsync(OnDiscoveryFindCompleted, OnDiscoveryFindProgressChanged);
            }
            catch
            {
                // On any failure the client is closed and the field cleared, so discovery can be
                // started again.
                if (discoveryClient != null)
                {
                    discoveryClient.Close();
                }
                discoveryClient = null;
            }
        }

        private void OnDiscoveryFindProgressChanged(object sender, FindProgressChangedEventArgs e)
        {
            // Must invoke because we are on random thread here.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, () =>
            {
                // Repeated announcements of the same URI are skipped; the check and the Add both
                // run on the UI thread, so they see the same collection state.
                if (DiscoveredEndpoints.FirstOrDefault(i => i == e.EndpointDiscoveryMetadata.Address.Uri) == null)
                {
                    DiscoveredEndpoints.Add(e.EndpointDiscoveryMetadata.Address.Uri);
                }
            });
        }

        private void OnDiscoveryFindCompleted(object sender, FindCompletedEventArgs e)
        {
            try
            {
                if (discoveryClient != null)
                {
                    discoveryClient.Close();
                }
            }
            finally
            {
                // Cleared in finally so that a failing Close still re-enables discovery.
                discoveryClient = null;
            }
        }

        public ICommand ApplyServiceChangesCommand
        {
            get
            {
                if (applyServiceChangesCommand == null)
                {
                    applyServiceChangesCommand = new RelayCommand((param) => ApplyServiceChanges(), 
                                                                    (param) => CanApplyServiceChanges);
                }
                return applyServiceChangesCommand;
            }
        }

        /// <summary>
        /// SaveChanges calls ApplyServiceChanges directly without this connection check;
        /// ApplyServiceChanges itself tests only whether the endpoint differs.
        /// </summary>
        public virtual bool CanApplyServiceChanges { get { return endpointAddress != ioChannel.EndpointAddress && !ioChannel.IsConnected; } }

        private void ApplyServiceChanges()
        {
            if (endpointAddress != ioChannel.EndpointAddress)
            {
                ioChannel.EndpointAddress = endpointAddress;
                // The channel is started right after its endpoint is set, and PortNameOptions is
                // re-announced so the view re-reads the list.
                ioChannel.Start();
                NotifyOfPropertyChange(()=> PortNameOptions);
            }
        }

        public ICommand ApplySerialChangesCommand
        {
            get
            {
                if (applySerialChangesCommand == null)
                {
                    applySerialChangesCommand = new RelayCommand((param) => ApplySerialChanges(),
                                                                    (param) => true);
                }
                return applySerialChangesCommand;
            }
        }

        protected virtual void ApplySerialChanges()
        {
            // A new config object replaces the channel's one as a whole, so all six values are
            // assigned even when only one was edited.
            ioChannel.SerialPortConfig = new SerialPortConfig
                                             {
                                                 PortName = portName,
                                                 BaudRate = baudRate,
                                                 DataBits = dataBits,
                                                 Parity = parity,
                                                 StopBits = stopBits,
                                                 Handshake = handshake
                                             };
        }

        public ICommand DiscoverSerialCapabilitiesCommand
        {
            get
            {
                if (discoverSerialCapabilitiesCommand == null)
                {
                    discoverSerialCapabilitiesCommand = new RelayCommand(param => DiscoverSerialCapabilities(), param => true);
                }
                return discoverSerialCapabilitiesCommand;
            }
        }

        protected virtual void DiscoverSerialCapabilities()
        {
            var client = ioChannel.RemoteSerialPortClientAdapter;
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}: {2} {3}-{4}-{5}", EndpointAddress == null ? "n/a" : EndpointAddress.Uri.ToString(),
                PortName, BaudRate, DataBits, Parity, StopBits);
        }

        public string ShortString { get { return ToString(); } }

        public override void Update()
        {
            // empty
        }

        /// <summary>
        /// Stores the reported state and notifies only on a change; the IsOpen property reads the
        /// channel, so the notification makes bindings fetch that live value.
        /// </summary>
        public void UpdateStatus(bool IsOpen)
        {
            if (IsOpen != isOpen)
            {
                isOpen = IsOpen;
                NotifyOfPropertyChange(() => IsOpen);
                NotifyOfPropertyChange(() => IsNotOpen);
            }
        }

        public override void SaveChanges()
        {
            // Service settings go first, so the channel is started with the new endpoint before
            // its SerialPortConfig is replaced.
            ApplyServiceChanges();
            ApplySerialChanges();
        }

        public override bool HasChanges()
        {
            // Pending edits count when either the endpoint or any serial field differs from the
            // channel.
            if (endpointAddress != ioChannel.EndpointAddress)
            {
                return true;
            }
            if (IsSerialPortConfigChanged())
            {
                return true;
            }
            return false;
        }

        public override void RevertChanges()
        {

        }

        protected override void OnDeactivate(bool close)
        {
            // The handler is removed only on a real close, so a screen that is merely deactivated
            // keeps tracking channel state.
            if (close)
            {
                ioChannel.StateChanged -= OnStateChanged;
            }
            base.OnDeactivate(close);
        }
    }
}
