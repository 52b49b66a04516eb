/*
 * The adapter moves through four states: Closed, Connecting, Connected (link made, port shut) and
 * Opened (remote port open). Connect builds the duplex channel and must succeed before Open can do
 * anything, because Open, Write and the receive calls all go through the stored proxy. Close steps
 * back to Connected and Disconnect drops to Closed. The sync lock guards the state and the link
 * fields. Every state change goes through SetState, which raises StateChanged outside the lock,
 * and only when the state really changed. The receiving flag is kept apart from the state, so a
 * receive request survives a Close and Open cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Discovery;
using ElleVo.Common.Time;
using ElleVo.RemoteSerialPort;

namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// The client side of a remote serial port served over WCF (IRemoteSerialPort): it connects a
    /// duplex channel to the service, opens the remote port with a SerialPortConfig, and raises
    /// the data that the service calls back with (IRemoteSerialPortEvents.OnReceive).
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class RemoteSerialPortAdapter : StreamResource, IRemoteSerialPortEvents
    {
        /// <summary>
        /// Guards state, channelFactory and proxy, plus the endpoint and port list that Connect
        /// publishes together.
        /// </summary>
        private readonly object sync = new object();
        private DuplexChannelFactory<IRemoteSerialPort> channelFactory;
        private IRemoteSerialPort proxy;
        /// <summary>
        /// Only SetState writes this field; IsConnected and IsOpen read it under the lock.
        /// </summary>
        private WcfConnectionState state = WcfConnectionState.Closed;
        /// <summary>
        /// Set by BeginReceive and cleared by EndReceive or Dispose. Open resumes receiving when it
        /// is set, and OnReceive drops callbacks while it is clear.
        /// </summary>
        private bool receiving;

        public RemoteSerialPortAdapter()
        {
            AvailablePorts = new List<string>();
        }

        /// <summary>
        /// Only a successful Connect sets EndpointAddress, and Disconnect does not clear it, so the
        /// name keeps the last URI after disconnecting.
        /// </summary>
        public override string DisplayName => "Remote Serial Port" + (EndpointAddress == null ? string.Empty : " " + EndpointAddress.Uri);

        public EndpointAddress EndpointAddress { get; private set; }

        /// <summary>
        /// The port names the service offered when the link was made.
        /// </summary>
        public List<string> AvailablePorts { get; private set; }

        /// <summary>
        /// True in both Connected and Opened, because an open remote port implies a live link.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                lock (sync)
                {
                    return state == WcfConnectionState.Connected || state == WcfConnectionState.Opened;
                }
            }
        }

        public bool IsOpen
        {
            get
            {
                lock (sync)
                {
                    return state == WcfConnectionState.Opened;
                }
            }
        }

        public event EventHandler StateChanged;

        /// <summary>
        /// Starts a WS-Discovery search (UDP multicast) for remote serial port services; progress
        /// reports each service found, completed ends the search. The caller closes the returned
        /// client.
        /// </summary>
        public static DiscoveryClient FindEndpointsAsync(EventHandler<FindCompletedEventArgs> completed, EventHandler<FindProgressChangedEventArgs> progressChanged)
        {
            // UdpDiscoveryEndpoint sends the WS-Discovery probe by UDP multicast on the local
            // network.
            var discoveryClient = new DiscoveryClient(new UdpDiscoveryEndpoint());
            if (completed != null)
            {
                discoveryClient.FindCompleted += completed;
            }

            if (progressChanged != null)
            {
                discoveryClient.FindProgressChanged += progressChanged;
            }

            // Only services exposing the IRemoteSerialPort contract match. After five seconds the
            // search ends and completed is raised.
            discoveryClient.FindAsync(new FindCriteria(typeof(IRemoteSerialPort)) { Duration = TimeSpan.FromSeconds(5) });
            return discoveryClient;
        }

        /// <summary>
        /// Connects to the service at address and reads its port list; any earlier link is closed
        /// first. Failures are recorded as the last error and leave the adapter closed.
        /// </summary>
        public bool Connect(EndpointAddress address)
        {
            // Disconnect runs first, so any earlier factory is closed and the state reads Closed
            // before Connecting is set.
            Disconnect();
            // A null address returns false after that Disconnect, so the adapter stays Closed.
            if (address == null)
            {
                return false;
            }

            try
            {
                SetState(WcfConnectionState.Connecting);
                // InstanceContext(this) makes this object the callback target, which is how the
                // service reaches OnReceive.
                var factory = new DuplexChannelFactory<IRemoteSerialPort>(new InstanceContext(this), CreateBinding(address.Uri), address);
                IRemoteSerialPort channel = factory.CreateChannel();
                // GetAvailablePorts is the first real call on the channel, so an unreachable
                // service throws here. A null list from the service becomes an empty array.
                string[] ports = channel.GetAvailablePorts() ?? new string[0];
                // All link fields are published in one lock, so a reader under sync sees either
                // the old set or the new one.
                lock (sync)
                {
                    channelFactory = factory;
                    proxy = channel;
                    EndpointAddress = address;
                    AvailablePorts = ports.ToList();
                }

                SetState(WcfConnectionState.Connected);
                return true;
            }
            catch (Exception ex)
            {
                RecordError(ex);
                // Disconnect moves the state from Connecting back to Closed, so a failed Connect
                // never leaves it in Connecting.
                Disconnect();
                return false;
            }
        }

        private static Binding CreateBinding(Uri uri)
        {
            // HTTP and HTTPS addresses get WSDualHttpBinding, which supports callbacks over HTTP.
            // Every other scheme, such as net.tcp, gets NetTcpBinding.
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                return new WSDualHttpBinding();
            }

            return new NetTcpBinding();
        }

        /// <summary>
        /// Opens the remote port with config; receiving resumes if it was asked for.
        /// </summary>
        public bool Open(SerialPortConfig config)
        {
            // The proxy is read once into a local, so a concurrent Disconnect that nulls the field
            // cannot swap the channel in the middle of this call.
            IRemoteSerialPort channel = proxy;
            // Without a link, without a config, or with a config that reports itself not valid,
            // Open returns false without calling the service.
            if (channel == null || config == null || !config.IsValid)
            {
                return false;
            }

            try
            {
                // A false reply from the service leaves the state at Connected and records no
                // error.
                if (!channel.Open(config))
                {
                    return false;
                }

                SetState(WcfConnectionState.Opened);
                // A BeginReceive made before the port was opened takes effect here.
                if (receiving)
                {
                    channel.BeginReceive();
                }

                return true;
            }
            catch (Exception ex)
            {
                RecordError(ex);
                return false;
            }
        }

        public void Close()
        {
            // The proxy is taken once, like in Open. Without a link, Close does nothing and the
            // state is unchanged.
            IRemoteSerialPort channel = proxy;
            try
            {
                channel?.Close();
            }
            catch (Exception ex)
            {
                RecordError(ex);
            }

            if (channel != null)
            {
                // The state falls back to Connected even when the remote Close threw, because the
                // link itself is still held.
                SetState(WcfConnectionState.Connected);
            }
        }

        public void Disconnect()
        {
            DuplexChannelFactory<IRemoteSerialPort> factory;
            lock (sync)
            {
                // The fields are swapped out under the lock and the factory is closed outside it,
                // so a slow or failing Close never holds sync.
                factory = channelFactory;
                channelFactory = null;
                proxy = null;
            }

            if (factory != null)
            {
                try
                {
                    factory.Close();
                }
                catch
                {
                    // Close throws on a faulted channel, and Abort then tears the channel down
                    // without waiting.
                    factory.Abort();
                }
            }

            // Disconnect always ends Closed; StateChanged fires only if the state was different
            // before.
            SetState(WcfConnectionState.Closed);
        }

        /// <summary>
        /// Without a link this does nothing. A failed heartbeat is taken as a lost link, so the
        /// adapter disconnects.
        /// </summary>
        public void Heartbeat()
        {
            try
            {
                proxy?.Heartbeat();
            }
            catch (Exception ex)
            {
                RecordError(ex);
                Disconnect();
            }
        }

        public override void BeginReceive()
        {
            // The flag is set before the open check, so a request made while the port is shut is
            // kept for Open to resume.
            receiving = true;
            try
            {
                // The call is forwarded to the service only while the remote port is open;
                // otherwise only the flag changes.
                if (IsOpen)
                {
                    proxy?.BeginReceive();
                }
            }
            catch (Exception ex)
            {
                RecordError(ex);
            }
        }

        public override void EndReceive()
        {
            // Clearing the flag first makes OnReceive drop any callback already in flight, even if
            // the service call fails.
            receiving = false;
            try
            {
                if (IsOpen)
                {
                    proxy?.EndReceive();
                }
            }
            catch (Exception ex)
            {
                RecordError(ex);
            }
        }

        /// <summary>
        /// The service's callback; data is stamped with the local system time of its arrival.
        /// </summary>
        public void OnReceive(DateTime utcTime, byte[] data)
        {
            // Callbacks that arrive while receiving is off, and null or empty payloads, are
            // dropped without counting.
            if (!receiving || data == null || data.Length == 0)
            {
                return;
            }

            TimeSpan sysTime = TimeController.SystemNow;
            // Subscribers get the whole array, from offset 0 for its full length. The byte counter
            // and last receive time are updated after they return.
            OnDataReceived(new RawDataReceivedEventArgs(sysTime, data, 0, data.Length));
            RxByteCount += data.Length;
            LastRxTime = sysTime;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // The time is taken before the check, so an error stamp and a send stamp use the same
            // instant.
            TimeSpan sysTime = TimeController.SystemNow;
            IRemoteSerialPort channel = proxy;
            // Writing while not open counts as an error without throwing, and nothing is sent.
            if (channel == null || !IsOpen)
            {
                ErrorCount++;
                LastError = "Invalid write operation. The remote port is closed.";
                LastErrorTime = sysTime;
                return;
            }

            // Only the requested slice is sent. For example, offset 2 and count 3 on a ten-byte
            // buffer send bytes 2, 3 and 4 as a three-byte array.
            var data = new byte[count];
            Buffer.BlockCopy(buffer, offset, data, 0, count);
            try
            {
                channel.Write(data);
                // Counters and the transmit notice follow only a call that returned. The notice
                // gets the caller's buffer and offset, not the copy.
                TxByteCount += count;
                LastTxTime = sysTime;
                NotifyDataTransmitted(sysTime, buffer, offset, count);
            }
            catch (Exception ex)
            {
                RecordError(ex);
            }
        }

        /// <summary>
        /// Shared by all failure paths: it counts the error, keeps its message and stamps it with
        /// system time.
        /// </summary>
        private void RecordError(Exception ex)
        {
            ErrorCount++;
            LastError = ex.Message;
            LastErrorTime = TimeController.SystemNow;
        }

        private void SetState(WcfConnectionState newState)
        {
            // The change is decided under the lock. The event is raised after the lock is
            // released, so handlers run without holding sync.
            bool changed;
            lock (sync)
            {
                changed = state != newState;
                state = newState;
            }

            if (changed)
            {
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override void Dispose()
        {
            // Receiving is cleared first, so callbacks that arrive during teardown are dropped.
            receiving = false;
            Disconnect();
        }
    }
}
