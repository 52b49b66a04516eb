/*
 * Edits the remote endpoint and receive timeout of a WebSocket client channel. The constructor
 * takes a copy of the channel's remote endpoint, so address or port edits do not reach the channel
 * until SaveChanges, which sets the timeout and hands the channel another fresh copy. IsOpen comes
 * from a local flag that changes only through UpdateStatus, not from the channel.
 */
using System.Net;

namespace ElleVo.IODevice.IO.ViewModels
{
    public class WebSocketClientViewModel : IOChannelViewModel
    {
        private readonly WebSocketClientIOChannel tcpClientIoChannel;
        private bool isOpen;
        private int receiveTimeout;
        private IPEndPoint iPEndPoint;

        public WebSocketClientViewModel(WebSocketClientIOChannel tcpClientIoChannel)
        {
            if (tcpClientIoChannel == null)
            {
                throw new System.ArgumentNullException("tcpClientIoChannel");
            }

            this.tcpClientIoChannel = tcpClientIoChannel;

            // A new IPEndPoint is built rather than sharing the channel's instance, so that
            // IpAddress, which mutates it in place, does not alter the channel's object.
            IPEndPoint = new IPEndPoint(tcpClientIoChannel.RemoteEndPoint.Address, tcpClientIoChannel.RemoteEndPoint.Port);
            this.DisplayName = "Client Websocket Configuration";
            isOpen = tcpClientIoChannel.IsOpen;
            receiveTimeout = tcpClientIoChannel.ReceiveTimeout;
        }

        public override bool IsOpen { get { return isOpen; } }
        public override bool IsNotOpen { get { return !IsOpen; } }

        public string IpAddress
        {
            get { return iPEndPoint.Address.ToString(); }
            set
            {
                // IPAddress.Parse throws on null or on text that is not an address, so a bad value
                // leaves the endpoint unchanged and the exception reaches the caller.
                iPEndPoint.Address = IPAddress.Parse(value);
                NotifyOfPropertyChange("IpAddress");
            }
        }

        public IPEndPoint IPEndPoint
        {
            get { return iPEndPoint; }
            set
            {
                if (iPEndPoint != value)
                {
                    iPEndPoint = value;
                    NotifyOfPropertyChange("IPEndPoint");
                }
            }
        }

        public int ReceiveTimeout
        {
            get { return receiveTimeout; }
            set
            {
                if (receiveTimeout != value)
                {
                    receiveTimeout = value;
                    NotifyOfPropertyChange("ReceiveTimeout");
                }
            }
        }

        public override bool HasChanges()
        {
            // Addresses are compared with Equals because the two IPAddress objects are distinct
            // instances; port and timeout compare as integers.
            return
                !Equals(IPEndPoint.Address, tcpClientIoChannel.RemoteEndPoint.Address)
                || IPEndPoint.Port != tcpClientIoChannel.RemoteEndPoint.Port
                || (ReceiveTimeout != tcpClientIoChannel.ReceiveTimeout);
        }

        public override void SaveChanges()
        {
            tcpClientIoChannel.ReceiveTimeout = receiveTimeout;
            // A copy is passed so later edits through IpAddress cannot change the endpoint the
            // channel holds.
            tcpClientIoChannel.UpdateRemoteEndPoint(new IPEndPoint(IPEndPoint.Address, IPEndPoint.Port));
        }

        public override void RevertChanges()
        {
            // The timeout and a fresh copy of the channel's endpoint are restored.
            ReceiveTimeout = tcpClientIoChannel.ReceiveTimeout;
            IPEndPoint = new IPEndPoint(tcpClientIoChannel.RemoteEndPoint.Address, tcpClientIoChannel.RemoteEndPoint.Port);
            // IpAddress is announced separately because replacing IPEndPoint only notifies that
            // property.
            NotifyOfPropertyChange("IpAddress");
        }

        public override string ToString()
        {
            return $"Port: {IPEndPoint}";
        }

        public override void Update()
        {
            // empty
        }

        public void UpdateStatus(bool isOpen)
        {
            if (this.isOpen != isOpen)
            {
                this.isOpen = isOpen;
                NotifyOfPropertyChange(() => IsOpen);
                NotifyOfPropertyChange(() => IsNotOpen);
            }
        }
    }
}
