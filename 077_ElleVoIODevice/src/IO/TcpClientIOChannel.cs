/*
 * Opens and keeps alive an outgoing TCP connection to a configured endpoint, and exposes it
 * through a TcpClientAsyncAdapter stream resource. Start runs a background loop that tries to
 * connect every five seconds while the current client is not connected, and checks once a second
 * while it is. Each newly connected client goes either to the adapter or to a callback the caller
 * supplies. Stop cancels the loop and closes the client. UpdateRemoteEndPoint closes the client so
 * the loop reconnects to the new address. Settings round-trip through an XML element that holds a
 * RemoteEndPoint attribute and a ReceiveTimeout child.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.IODevice.IO.ViewModels;

namespace ElleVo.IODevice.IO
{
    public class TcpClientIOChannel : IOChannel
    {
        public static readonly string ElementName = "TCPClient";

        /// <summary>
        /// Replaced atomically by the connect loop and by Close; IsOpen and the loop always read
        /// whichever instance is current.
        /// </summary>
        TcpClient tcpClient;
        int receiveTimeout; // in ms.
        readonly TcpClientAsyncAdapter tcpClientAdapter;

        CancellationTokenSource cancellationTokenSource;
        Task connectTask;

        public TcpClientIOChannel() : this(new IPEndPoint(IPAddress.Loopback, 50000))
        {

        }

        public TcpClientIOChannel(IPEndPoint remoteEndPoint)
        {
            RemoteEndPoint = remoteEndPoint;
            tcpClientAdapter = new TcpClientAsyncAdapter();
            // An unconnected placeholder, so Connected can be read before the first connection is
            // made.
            tcpClient = new TcpClient();
        }

        public override XElement ToXml()
        {
            XElement xEl = new XElement(ElementName,
                new XAttribute("RemoteEndPoint", RemoteEndPoint.ToString()),
                new XElement("ReceiveTimeout", ReceiveTimeout)
                );

            return xEl;
        }

        public static IOChannel CreateFromXml(XElement xEl)
        {
            XElement xSubEl = xEl.Element(ElementName);
            if (xSubEl != null)
            {
                XElement timeout = xSubEl.Element("ReceiveTimeout");
                // A missing ReceiveTimeout element gives 0; negative stored values are clamped to
                // 0 by the property setter.
                var receiveTimeout = timeout != null ? (int)timeout : 0;

                var attributeValue = (string) xSubEl.Attribute("RemoteEndPoint");
                if (attributeValue != null)
                {
                    string[] parts = attributeValue.Split(':');
                    var ep = new IPEndPoint(IPAddress.Parse(parts[0]), Convert.ToInt32(parts[1]));
                    return new TcpClientIOChannel(ep) {ReceiveTimeout = receiveTimeout};
                }
            }

            // Reached when the element or its RemoteEndPoint attribute is absent.
            throw new InvalidOperationException("TCP Client configuration not valid");
        }

        public override string TypeName => "TCP Client";

        public override StreamResource StreamResource => tcpClientAdapter;

        public IPEndPoint RemoteEndPoint { get; private set; }

        public TcpClient TcpClient => tcpClient;

        public int ReceiveTimeout
        {
            get => receiveTimeout;

            // Negative values are stored as 0, so -5 becomes 0.
            set => receiveTimeout = value < 0 ? 0 : value;
        }

        public override string ConfigString => RemoteEndPoint.ToString();

        public override IOChannelViewModel ViewModel
        {
            // Created lazily on first read; assignments through the setter are ignored.
            get => viewModel ?? (viewModel = new TcpClientViewModel(this));

            protected set { }
        }

        /// <summary>
        /// Gets a value that indicates if the communication channel is open and active ready for use
        /// </summary>
        /// <returns>True if the channel is open and active</returns>
        public override bool IsOpen
        {
            get
            {
                bool isOpen = false;
                try
                {
                    // Any exception while reading Connected is swallowed, and the channel then
                    // reports closed.
                    isOpen = tcpClient.Connected;
                }
                catch
                {

                }

                TcpClientViewModel vm = viewModel as TcpClientViewModel;
                // Every read of IsOpen also pushes the status to the view model, if one has been
                // created.
                vm?.UpdateStatus(isOpen);

                return isOpen;
            }
        }

        /// <summary>
        /// Starts the communication channel for use and take any necessary actions
        /// </summary>
        public override void Start()
        {
            var cts = new CancellationTokenSource();
            cancellationTokenSource = cts;
            // Each start gets its own token source, and the continuation disposes it once the loop
            // task ends.
            connectTask = Task.Run(() => ConnectAsync(cts.Token));
            connectTask.ContinueWith(o => cts.Dispose());
        }

        /// <summary>
        /// Runs the same loop as Start, but hands the connected client to the callback instead of
        /// the adapter, so the adapter never reads from it.
        /// </summary>
        public void StartWithoutReceive(Action<TcpClient> connectedCallback)
        {
            var cts = new CancellationTokenSource();
            cancellationTokenSource = cts;
            connectTask = Task.Run(() => ConnectAsync(cts.Token, connectedCallback));
            connectTask.ContinueWith(o => cts.Dispose());
        }

        /// <summary>
        /// Stops the communication channel and take any necessary actions for a clean shutdown
        /// </summary>
        public override void Stop()
        {
            // Taking the source out with Interlocked.Exchange means repeated Stop calls cancel it
            // at most once.
            Interlocked.Exchange(ref cancellationTokenSource, null)?.Cancel();
            Close();
        }

        public void UpdateRemoteEndPoint(IPEndPoint remoteEP)
        {
            RemoteEndPoint = remoteEP;
            // Closing swaps in an unconnected client, so a running loop sees Connected false at
            // its next check and dials the new endpoint.
            Close();
        }

        private async Task ConnectAsync(CancellationToken ct, Action<TcpClient> connectCallback = null)
        {
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    if (!tcpClient.Connected)
                    {
                        try
                        {
                            // A new client is built for each attempt, and ReceiveTimeout is copied
                            // here, so a later change takes effect only on the next connection.
                            Interlocked.Exchange(ref tcpClient,
                                new TcpClient(AddressFamily.InterNetwork) {ReceiveTimeout = ReceiveTimeout});
                            await tcpClient.ConnectAsync(RemoteEndPoint.Address, RemoteEndPoint.Port);

                            // If cancellation arrives during the connect, the loop exits without
                            // handing the new client on.
                            if (ct.IsCancellationRequested)
                            {
                                break;
                            }

                            if (connectCallback != null)
                            {
                                connectCallback.Invoke(tcpClient);
                            }
                            else
                            {
                                tcpClientAdapter.UpdateClient(tcpClient);
                            }


                            // Raised after success and after a socket failure alike, so listeners
                            // re-read IsOpen either way.
                            NotfiyOpenStateChanged();
                        }
                        catch (SocketException ex)
                        {
                            Trace.WriteLine(ex.Message);
                            NotfiyOpenStateChanged();
                        }

                        // Waits five seconds after every attempt. Cancellation throws here, the
                        // outer catch swallows it, and the while condition then ends the loop.
                        await Task.Delay(TimeSpan.FromSeconds(5), ct);
                    }
                    else
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1), ct);
                    }
                }
                catch
                {
                }
            }
        }

        private void Close()
        {
            try
            {
                // An unconnected client is put in place before the old one is closed, so tcpClient
                // is never null for IsOpen or the loop.
                TcpClient tmp = Interlocked.Exchange(ref tcpClient, new TcpClient(AddressFamily.InterNetwork));
                tmp.Close();

                NotfiyOpenStateChanged();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
    }
}
