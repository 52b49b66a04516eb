using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using ElleVo.IODevice.IO.ViewModels;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// A TCP server: it accepts any number of clients on LocalAddress:Port, raises what they send
    /// and sends what is written to all of them. Its XML is a TCPServer element with LocalAddress
    /// and Port attributes.
    /// </summary>
    public class TcpServerIOChannel : IOChannel
    {
        public static readonly string ElementName = "TCPServer";

        private readonly TcpServerAdapter tcpServerAdapter;
        private TcpListener tcpListener;
        private bool started;

        public TcpServerIOChannel()
            : this(4050)
        {
        }

        public TcpServerIOChannel(int port)
            : this(IPAddress.Any, port)
        {
        }

        public TcpServerIOChannel(IPAddress localAddress, int port)
        {
            LocalAddress = localAddress ?? throw new ArgumentNullException(nameof(localAddress));
            Port = port;
            tcpListener = new TcpListener(LocalAddress, Port);
            tcpServerAdapter = new TcpServerAdapter(tcpListener);
        }

        public IPAddress LocalAddress { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// The listener of the current address and port. The adapter starts it when receiving
        /// begins; a caller that serves the clients itself (Modbus) may start it instead.
        /// </summary>
        public TcpListener TcpListener => tcpListener;

        public override XElement ToXml()
        {
            return new XElement(ElementName,
                new XAttribute("LocalAddress", LocalAddress.ToString()),
                new XAttribute("Port", Port));
        }

        /// <summary>
        /// The parameter is the parent element. A missing Port throws; a missing LocalAddress
        /// listens on all addresses.
        /// </summary>
        public static IOChannel CreateFromXml(XElement xEl)
        {
            XElement el = xEl.Element(ElementName);
            int? port = (int?)el?.Attribute("Port");
            if (port == null)
            {
                throw new InvalidOperationException("TCP Server configuration not valid");
            }

            string address = (string)el.Attribute("LocalAddress");
            return new TcpServerIOChannel(address != null ? IPAddress.Parse(address) : IPAddress.Any, port.Value);
        }

        public override string TypeName => "TCP Server";

        public override string ConfigString => string.Format("{0}:{1}", LocalAddress, Port);

        public override StreamResource StreamResource => tcpServerAdapter;

        public override IOChannelViewModel ViewModel
        {
            get => viewModel ?? (viewModel = new TcpServerViewModel(this));
            protected set { }
        }

        /// <summary>
        /// True while the listener is bound, i.e. accepting connections.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                bool isOpen = false;
                try
                {
                    isOpen = tcpListener.Server.IsBound;
                }
                catch
                {
                }

                (viewModel as TcpServerViewModel)?.UpdateStatus(isOpen);
                return isOpen;
            }
        }

        /// <summary>
        /// Gives the adapter a fresh listener (a stopped TcpListener and a disposed adapter both
        /// need one); the adapter starts listening at BeginReceive, which the strategy calls next.
        /// </summary>
        public override void Start()
        {
            tcpListener = new TcpListener(LocalAddress, Port);
            tcpServerAdapter.Update(tcpListener);
            started = true;
            NotfiyOpenStateChanged();
        }

        public override void Stop()
        {
            started = false;
            try
            {
                tcpServerAdapter.EndReceive();
            }
            catch (Exception ex)
            {
                // Already stopped, or the adapter was disposed with its transport.
                Trace.WriteLine(ex.Message);
            }

            try
            {
                tcpListener.Stop();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            NotfiyOpenStateChanged();
        }

        /// <summary>
        /// Moves the server to a new address and port; a running server listens there at once.
        /// </summary>
        public void Update(IPAddress localAddress, int port)
        {
            bool wasStarted = started;
            Stop();
            LocalAddress = localAddress ?? IPAddress.Any;
            Port = port;
            tcpListener = new TcpListener(LocalAddress, Port);
            tcpServerAdapter.Update(tcpListener);
            if (wasStarted)
            {
                started = true;
                try
                {
                    tcpServerAdapter.BeginReceive();
                }
                catch (SocketException ex)
                {
                    Trace.WriteLine(string.Format("Unable to listen on {0}:{1}: {2}", LocalAddress, Port, ex.Message));
                }

                NotfiyOpenStateChanged();
            }

            // Reading IsOpen pushes the new state to the view model.
            (viewModel as TcpServerViewModel)?.UpdateStatus(IsOpen);
        }
    }
}
