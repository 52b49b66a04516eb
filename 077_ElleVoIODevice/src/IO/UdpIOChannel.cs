using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using ElleVo.IODevice.IO.ViewModels;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// A UDP socket bound to IPEndPoint (the local address and port it receives on) that sends
    /// to every RemoteEndPoints destination. Its XML is a UDP element with a LocalEndPoint
    /// attribute and one Destination child (address:port) for each destination.
    /// </summary>
    public class UdpIOChannel : IOChannel
    {
        public static readonly string ElementName = "UDP";

        private readonly UdpClientAdapter udpClientAdapter = new UdpClientAdapter();
        private UdpClient udpClient;
        private IPEndPoint iPEndPoint;
        private List<IPEndPoint> remoteEndPoints = new List<IPEndPoint>();

        public UdpIOChannel()
            : this(new IPEndPoint(IPAddress.Any, 50000))
        {
        }

        public UdpIOChannel(IPEndPoint localEndPoint)
        {
            iPEndPoint = localEndPoint ?? throw new ArgumentNullException(nameof(localEndPoint));
        }

        /// <summary>
        /// The local end point; a change takes effect at the next Start.
        /// </summary>
        public IPEndPoint IPEndPoint
        {
            get => iPEndPoint;
            set => iPEndPoint = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>
        /// Where Write sends; a change takes effect at the next Start.
        /// </summary>
        public List<IPEndPoint> RemoteEndPoints
        {
            get => remoteEndPoints;
            set => remoteEndPoints = value ?? new List<IPEndPoint>();
        }

        /// <summary>
        /// The bound client while started, otherwise null.
        /// </summary>
        public UdpClient UdpClient => udpClient;

        public override XElement ToXml()
        {
            var xEl = new XElement(ElementName, new XAttribute("LocalEndPoint", IPEndPoint.ToString()));
            foreach (IPEndPoint destination in RemoteEndPoints)
            {
                xEl.Add(new XElement("Destination", destination.ToString()));
            }

            return xEl;
        }

        /// <summary>
        /// The parameter is the parent element. A missing or unreadable LocalEndPoint throws.
        /// </summary>
        public static IOChannel CreateFromXml(XElement xEl)
        {
            XElement el = xEl.Element(ElementName);
            string local = (string)el?.Attribute("LocalEndPoint");
            if (local == null)
            {
                throw new InvalidOperationException("UDP configuration not valid");
            }

            return new UdpIOChannel(ParseEndPoint(local))
            {
                RemoteEndPoints = el.Elements("Destination").Select(i => ParseEndPoint(i.Value)).ToList()
            };
        }

        /// <summary>
        /// "address:port"; the port is after the last colon, so "[::1]:5000" works as well.
        /// </summary>
        private static IPEndPoint ParseEndPoint(string text)
        {
            int colon = text.LastIndexOf(':');
            if (colon <= 0)
            {
                throw new FormatException(string.Format("'{0}' is not an address:port end point", text));
            }

            string address = text.Substring(0, colon).Trim('[', ']');
            return new IPEndPoint(IPAddress.Parse(address), int.Parse(text.Substring(colon + 1)));
        }

        public override string TypeName => "UDP";

        public override string ConfigString
        {
            get
            {
                if (RemoteEndPoints.Count == 0)
                {
                    return IPEndPoint.ToString();
                }

                return IPEndPoint + " -> " + string.Join(", ", RemoteEndPoints);
            }
        }

        public override StreamResource StreamResource => udpClientAdapter;

        public override IOChannelViewModel ViewModel
        {
            get => viewModel ?? (viewModel = new UdpClientViewModel(this));
            protected set { }
        }

        public override bool IsOpen
        {
            get
            {
                try
                {
                    return udpClient?.Client != null && udpClient.Client.IsBound;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Binds a new client and hands it to the adapter, which reads from it once receiving is
        /// asked for. A bind failure (port in use) is traced and leaves the channel closed.
        /// </summary>
        public override void Start()
        {
            UdpClient client = Open();
            udpClientAdapter.UpdateClient(client, RemoteEndPoints);
            NotfiyOpenStateChanged();
        }

        /// <summary>
        /// Binds a new client that the caller reads from itself (through UdpClient); the adapter
        /// is given none, so it does not compete for the datagrams.
        /// </summary>
        public void StartWithoutReceive()
        {
            udpClientAdapter.UpdateClient(null, RemoteEndPoints);
            Open();
            NotfiyOpenStateChanged();
        }

        public override void Stop()
        {
            udpClientAdapter.UpdateClient(null, RemoteEndPoints);
            Close();
            NotfiyOpenStateChanged();
        }

        private UdpClient Open()
        {
            Close();
            UdpClient client = null;
            try
            {
                client = new UdpClient(IPEndPoint.AddressFamily);
                // Several programs on one machine may listen to the same broadcast port.
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                client.EnableBroadcast = true;
                client.Client.Bind(IPEndPoint);
                udpClient = client;
            }
            catch (SocketException ex)
            {
                Trace.WriteLine(string.Format("Unable to bind UDP {0}: {1}", IPEndPoint, ex.Message));
                client?.Close();
                udpClient = null;
            }

            return udpClient;
        }

        private void Close()
        {
            UdpClient client = udpClient;
            udpClient = null;
            try
            {
                client?.Close();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
    }
}
