/*
 * An edit buffer for a TCP server channel's address and port. The constructor copies these from
 * the channel, HasChanges compares the copies with the channel, and SaveChanges passes them to the
 * channel's Update. The open state is cached and changes only through UpdateStatus.
 */
using System.Linq.Expressions;
using System.Net;
using ElleVo.Common.ViewModel;

namespace ElleVo.IODevice.IO.ViewModels
{
    public class TcpServerViewModel : IOChannelViewModel
    {
        private readonly TcpServerIOChannel _tcpServerIoChannel;
        private bool    _isOpen;

        public TcpServerViewModel(TcpServerIOChannel tcpServerIoChannel )
        {
            if( tcpServerIoChannel == null )
                throw new System.ArgumentNullException(nameof(tcpServerIoChannel));

            _tcpServerIoChannel = tcpServerIoChannel;

            LocalAddress = tcpServerIoChannel.LocalAddress;
            Port         = tcpServerIoChannel.Port;

            DisplayName  = "TCP Server";
            _isOpen      = tcpServerIoChannel.IsOpen;
        }

        public override bool IsOpen    => _isOpen;
        public override bool IsNotOpen => !IsOpen;

        public IPAddress LocalAddress { get; set; }

        public int Port { get; set; }

        public override bool HasChanges()
        {
            // The static Equals compares the IPAddress by value and treats null on both sides as
            // equal, so an unchanged address reports no change.
            return !Equals( LocalAddress, _tcpServerIoChannel.LocalAddress ) || !Equals( Port, _tcpServerIoChannel.Port );
        }

        public override void SaveChanges()
        {
            _tcpServerIoChannel.Update( LocalAddress, Port );
        }

        public override void RevertChanges()
        {
            
        }

        public override string ToString()
        {
            return $"Port: {Port}";
        }

        public override void Update()
        {
            
        }

        public void UpdateStatus(bool isOpen)
        {
            // Notifications are raised only on a real change, so repeated calls with the same
            // state stay quiet. IsNotOpen is notified too because it is derived from IsOpen.
            if( _isOpen != isOpen )
            {
                _isOpen = isOpen;
                NotifyOfPropertyChange(() => IsOpen );
                NotifyOfPropertyChange(() => IsNotOpen );
            }
        }
    }
}
