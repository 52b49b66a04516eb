using ElleVo.IODevice.IO.ViewModels;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using WebSocket4Net;
using ElleVo.Common.Time;
using System.Threading;
using System.Text;
using System.Threading.Tasks;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// Bridges one WebSocket4Net client at a time to the StreamResource receive path; UpdateClient
    /// swaps the client and restarts the inactivity timer.
    /// </summary>
    internal class WebSocketAsyncAdapter : StreamResource
    {
        private WebSocket4Net.WebSocket webSocketClient;
        private Timer timeoutTimer;

        public WebSocketAsyncAdapter(TimeSpan timeout)
        {
            Timeout = timeout;
            StartTimer(timeout);
        }

        public TimeSpan Timeout { get; set; }

        private void StartTimer(TimeSpan timeout)
        {
            // use a reasonable timeout and make sure it's not 0 ...
            if (timeout >= TimeSpan.FromMilliseconds(50))
            {
                // Timeouts under 50 ms create no timer, which turns off the inactivity check. When
                // created, the timer first fires after one timeout and then every timeout period.
                timeoutTimer = new Timer(OnCheckTimeout, null, timeout, timeout);
            }
        }

        public override string DisplayName => "Web Socket Client IO";

        private void OnCheckTimeout(object state)
        {
            // LastRxTime is set on each received message. For example, with the default 10000 ms,
            // a socket silent for more than 10 s is closed here, and the channel's loop then finds
            // it not open and reconnects.
            if (webSocketClient != null && (TimeController.SystemNow - LastRxTime) > Timeout)
            {
                Trace.WriteLine("Resetting websocket connection due to no activity");

                webSocketClient.Close();
                // Detaching after Close keeps late messages from this socket from reaching the
                // adapter.
                webSocketClient.MessageReceived -= OnMessageReceived;
            }
        }

        public void UpdateClient(WebSocket4Net.WebSocket client, TimeSpan timeout)
        {
            // The timer is stopped first, so no inactivity check runs while the client is being
            // replaced.
            StopTimer();
            Timeout = timeout;

            if (webSocketClient != null)
            {
                using (var cancelSource = new CancellationTokenSource())
                {
                    // An old socket that is not already closed is closed and detached before the
                    // new one is attached.
                    if (webSocketClient.State != WebSocketState.Closed)
                    {
                        webSocketClient.Close();
                        webSocketClient.MessageReceived -= OnMessageReceived;
                    }
                }
            }
            webSocketClient = client;
            webSocketClient.MessageReceived += OnMessageReceived;

            StartTimer(timeout);
        }

        void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                var websocket = sender as WebSocket;
                int byteCount = e.Message.Length;
                // The byte count uses the string's character count. ASCII encoding gives one byte
                // per character, with non-ASCII characters replaced by '?', so the two lengths
                // agree.
                var bytes = Encoding.ASCII.GetBytes(e.Message.ToCharArray());

                // Taken once, so the event's timestamp and LastRxTime match.
                var timestamp = TimeController.SystemNow;
                OnDataReceived(new WebSocketDataReceivedEventArgs(timestamp, websocket, bytes, 0, byteCount));
                RxByteCount += byteCount; 
                LastRxTime = timestamp;
            }
            catch (TimeoutException)
            {
                // Closing...
            }
            catch (Exception)
            {
                // Failure...
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            using (var optionTimerCancellationTokenSource = new CancellationTokenSource())
            {
                optionTimerCancellationTokenSource.CancelAfter(Timeout);
                TxByteCount += count;
                LastTxTime = TimeController.SystemNow;
            }
            NotifyDataTransmitted(TimeController.SystemNow, buffer, offset, count);
        }

        private void StopTimer()
        {
            var timer = timeoutTimer;
            // CompareExchange lets only one caller dispose a given timer if UpdateClient and
            // Dispose run at the same time.
            if (timer != null && Interlocked.CompareExchange(ref timeoutTimer, null, timer) == timer)
            {
                timer.Dispose();
            }
        }


        /// <summary>
        /// Stops the timer, detaches the message handler and drops the reference; the socket itself
        /// is not closed here.
        /// </summary>
        public override void Dispose()
        {
            StopTimer();

            if (webSocketClient != null)
            {
                using (new CancellationTokenSource())
                {
                    if (webSocketClient != null)
                    {
                        webSocketClient.MessageReceived -= OnMessageReceived;
                    }
                    webSocketClient = null;
                }
            }
        }

        static readonly byte[] readBuffer = new byte[1024];
        private readonly ArraySegment<byte> readBufferSegment = new ArraySegment<byte>(readBuffer, 0, 1024);
    }

    /// <summary>
    /// Owns the reconnect loop and the current socket; one adapter is created here and reused
    /// across all reconnections.
    /// </summary>
    public class WebSocketClientIOChannel : IOChannel
    {
        public static readonly string ElementName = "WebSocketClient";
        /// <summary>
        /// Milliseconds; applied by the constructor, after which CreateFromXml overwrites it with
        /// the stored value or 0.
        /// </summary>
        static int DefaultReceiveTimout = 10000;

        private WebSocket webSocket;
        private int receiveTimeout;
        private readonly WebSocketAsyncAdapter webSocketAdapter;
        private CancellationTokenSource cancellationTokenSource;
        private Task connectTask;

        public WebSocketClientIOChannel()
            : this(new IPEndPoint(IPAddress.Loopback, 50000))
        {
        }

        public WebSocketClientIOChannel(IPEndPoint remoteEndPoint)
        {
            ReceiveTimeout = DefaultReceiveTimout;
            RemoteEndPoint = remoteEndPoint;

            // The adapter starts with the default timeout. A ReceiveTimeout set later, as
            // CreateFromXml does, reaches the adapter only when UpdateClient passes it on the next
            // connection.
            webSocketAdapter = new WebSocketAsyncAdapter(TimeSpan.FromMilliseconds(ReceiveTimeout));

            // Create a client websocket
            string address = $"ws://{remoteEndPoint}/";
            // An unopened socket, so IsOpen can read State before the loop's first connection.
            webSocket = new WebSocket(address);
        }

        public override XElement ToXml()
        {
            var xEl = new XElement(ElementName,
                new XAttribute("RemoteEndPoint", RemoteEndPoint.ToString()),
                new XElement("ReceiveTimeout", ReceiveTimeout)
                );
            return xEl;
        }

        public static IOChannel CreateFromXml(XElement xEl)
        {
            XElement el = xEl.Element(ElementName);
            if (el != null)
            {
                // A missing element gives 0. A 0 ms timeout passed to UpdateClient falls below the
                // adapter's 50 ms floor, so no inactivity timer runs after connecting.
                var timeout = (int?)el.Element("ReceiveTimeout") ?? 0;
                string endPoint = (string)el.Attribute("RemoteEndPoint");
                if (endPoint != null)
                {
                    var splits = endPoint.Split(':');

                    return new WebSocketClientIOChannel(new IPEndPoint(IPAddress.Parse(splits[0]), Convert.ToInt32(splits[1])))
                    {
                      ReceiveTimeout = timeout  
                    };
                }
            }
            // Thrown when the element or its RemoteEndPoint attribute is absent.
            throw new InvalidOperationException("TCP Client configuration not valid");
        }

        public override string TypeName => "Web Socket Client";

        public override StreamResource StreamResource => webSocketAdapter;

        public IPEndPoint RemoteEndPoint { get; private set; }

        public int ReceiveTimeout
        {
            get { return receiveTimeout; }
            set
            {
                // Negative values are stored as 0.
                if (value < 0)
                    receiveTimeout = 0;
                else
                    receiveTimeout = value;
            }
        }

        public override string ConfigString => RemoteEndPoint.ToString();

        public override IOChannelViewModel ViewModel
        {
            // Created lazily on first read; assignments through the setter are ignored.
            get { return viewModel ?? (viewModel = new ViewModels.WebSocketClientViewModel(this)); }
            protected set { }
        }

        public override bool IsOpen
        {
            get
            {
                bool isOpen = false;
                try
                {
                    // Only the Open state counts as open; any exception while reading State
                    // reports closed.
                    isOpen = webSocket.State == WebSocketState.Open;
                }
                catch
                {
                }

                var vm = viewModel as WebSocketClientViewModel;
                // Every read of IsOpen also refreshes the view model status, including each check
                // made by the connect loop.
                vm?.UpdateStatus(isOpen);
                return isOpen;
            }
        }

        public override void Start()
        {
            var cts = new CancellationTokenSource();
            cancellationTokenSource = cts;

            connectTask = Task.Run(() => ConnectAsync(cts.Token));

            // The continuation disposes the token source when the loop ends, which is why Stop
            // catches ObjectDisposedException.
            connectTask.ContinueWith(o => cts.Dispose());
        }

        public override async void Stop()
        {
            try
            {
                cancellationTokenSource.Cancel();
            }
            catch (ObjectDisposedException)
            {
                // The connect loop has already ended and released its token source.
            }

            using (var closeTokenSource = new CancellationTokenSource())
            {
                // Returns to the caller at this await; CloseAsync swaps in a fresh socket and
                // closes the old one.
                await CloseAsync(closeTokenSource.Token);
            }
        }

        public async void UpdateRemoteEndPoint(IPEndPoint remoteEP)
        {
            RemoteEndPoint = remoteEP;
            using (var closeTokenSource = new CancellationTokenSource())
            {
                // After the swap, IsOpen is false, so a running loop builds a socket for the new
                // endpoint on its next check.
                await CloseAsync(closeTokenSource.Token);
            }

            // webSocketAdapter will be updated when the connection occurs
        }

        async Task ConnectAsync(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    if (!IsOpen)
                    {
                        try
                        {
                            Trace.WriteLine($"Connecting to {RemoteEndPoint}");
                            // A new socket is made for each attempt and stored in the field that
                            // IsOpen and CloseAsync read.
                            Interlocked.Exchange(ref webSocket,
                                 new WebSocket(
                                     $"ws://{RemoteEndPoint}"));

                            // Automatic pings are sent every 5000 ms while the connection is open.
                            webSocket.AutoSendPingInterval = 5000;
                            webSocket.EnableAutoSendPing = true;
                            // A retry count of 1 means a single Open call: the first Closed event
                            // fails the task with a WebSocketException, which the catch below
                            // logs.
                            await webSocket.OpenAsync(1, ct);

                            if (ct.IsCancellationRequested)
                            {
                                break;
                            }

                            // The adapter receives this socket and the channel's current timeout,
                            // which restarts its inactivity timer.
                            webSocketAdapter.UpdateClient(webSocket, TimeSpan.FromMilliseconds(this.receiveTimeout));
                            NotfiyOpenStateChanged();
                        }
                        catch (WebException ex)
                        {
                            Trace.WriteLine(ex.Message);
                            NotfiyOpenStateChanged();
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex.Message);
                            NotfiyOpenStateChanged();
                        }

                        // Waits 5 s after every attempt. Cancellation throws here, the outer catch
                        // swallows it, and the while condition exits.
                        await Task.Delay(TimeSpan.FromSeconds(5), ct);
                    }
                    else
                    {
                        await Task.Delay(TimeSpan.FromSeconds(1), ct);
                    }

                }
                catch
                { };
            }
        }

        async Task CloseAsync(CancellationToken ct)
        {
            try
            {
                // Swapping in an unopened socket makes IsOpen false at once, so a running loop
                // reconnects at its next check.
                var oldWebsocket = Interlocked.Exchange(ref webSocket,
                                  new WebSocket(
                                      $"ws://{RemoteEndPoint}"));

                // The open state change is announced only when the old socket was not already
                // Closed.
                if (oldWebsocket.State != WebSocketState.Closed)
                {
                    oldWebsocket.Close();
                    NotfiyOpenStateChanged();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }


        }
    }

}
