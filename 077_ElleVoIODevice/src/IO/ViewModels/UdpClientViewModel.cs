/*
 * View models for editing a UDP channel's local endpoint and its list of destination endpoints.
 * The constructor copies every endpoint into new IPEndPoint objects, so UI edits change only these
 * copies. HasChanges compares the copies with the channel. SaveChanges hands fresh copies back and
 * then restarts the channel.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows.Input;
using ElleVo.Common.Commands;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;

namespace ElleVo.IODevice.IO.ViewModels
{
    /// <summary>
    /// A bindable wrapper around one IPEndPoint that edits the endpoint in place rather than
    /// replacing it.
    /// </summary>
    public class IPEndPointViewModel : BindableObject
    {
        private IPEndPoint iPEndPoint;

        public IPEndPointViewModel(IPEndPoint endPoint)
        {
            this.iPEndPoint = endPoint;
        }

        public IPEndPoint IPEndPoint
        {
            get => this.iPEndPoint;
            // The setter copies Address and Port into the held instance, so the wrapper keeps the
            // same object. IPEndPoint equality compares address and port, so assigning an equal
            // value raises no notification.
            set
            {
                if (Equals(this.iPEndPoint, value))
                {
                    return;
                }

                this.iPEndPoint.Address = value.Address;
                this.iPEndPoint.Port    = value.Port;

                NotifyOfPropertyChange(nameof(IPEndPoint));
            }
        }
    }

    public class UdpClientViewModel : IOChannelViewModel
    {
        private readonly UdpIOChannel              udpIoChannel;
        private          IPEndPoint                iPEndPoint;
        private          RelayCommand              addDestinationCommand;
        private          RelayCommand              deleteDestinationCommand;

        public UdpClientViewModel( UdpIOChannel udpIoChannel )
        {
            if( udpIoChannel == null )
                throw new System.ArgumentNullException(nameof(udpIoChannel));

            this.udpIoChannel = udpIoChannel;
            // Builds a new instance so this view model does not share the channel's endpoint
            // object. HasChanges then detects edits by value.
            this.IPEndPoint = new IPEndPoint(udpIoChannel.IPEndPoint.Address, udpIoChannel.IPEndPoint.Port);

            DisplayName  = "UDP Configuration";
            // These wrappers hold copies of the channel's RemoteEndPoints, so editing a
            // destination's IPEndPoint does not reach the channel before SaveChanges.
            Destinations = new ObservableCollection<IPEndPointViewModel>(udpIoChannel.RemoteEndPoints.Select(i => new IPEndPointViewModel(new IPEndPoint(i.Address, i.Port))));
        }

        public override bool IsOpen => udpIoChannel.IsOpen;
        public override bool IsNotOpen => !IsOpen;

        public IPEndPoint IPEndPoint
        {
            get => this.iPEndPoint;
            set
            {
                // This is a reference check: assigning a different object with the same address
                // and port still raises a notification.
                if( ReferenceEquals(this.iPEndPoint, value ) )
                    return;

                this.iPEndPoint = value;
                NotifyOfPropertyChange(nameof(IPEndPoint));
            }
        }

        public ObservableCollection<IPEndPointViewModel> Destinations { get; }

        public IPEndPointViewModel SelectedDestination { get; set; }
        public ICommand AddDestinationCommand
        {
            get { return addDestinationCommand ?? (addDestinationCommand = new RelayCommand(param => AddDestination(), param=> true)); }
        }

        private void AddDestination()
        {
            // A new destination starts as the broadcast address on port 50000 and becomes the
            // selection.
            var newDestination = new IPEndPointViewModel( new IPEndPoint( IPAddress.Broadcast, 50000) );
            Destinations.Add( newDestination );
            SelectedDestination = newDestination;
        }

        public ICommand DeleteDestinationCommand
        {
            // The command is enabled only while a destination is selected.
            get { return deleteDestinationCommand ?? (deleteDestinationCommand = new RelayCommand(param => DeleteDestination(), param => SelectedDestination != null)); }
        }

        private void DeleteDestination()
        {
            if( SelectedDestination == null )
                return;

            // SelectedDestination is not cleared after removal. A second delete finds nothing to
            // remove and leaves the list unchanged.
            Destinations.Remove( SelectedDestination );
        }

        public override bool HasChanges()
        {
            if( !Equals( this.IPEndPoint, this.udpIoChannel.IPEndPoint ) )
                return true;

            // SequenceEqual compares pairs in order. A different count, or the same destinations
            // in another order, counts as a change: a channel with [A, B] against a list of [B, A]
            // returns true.
            if( !Destinations.Select(i => i.IPEndPoint).SequenceEqual(this.udpIoChannel.RemoteEndPoints) )
                return true;

            return false;
        }

        public override void SaveChanges()
        {
            try
            {
                // Fresh IPEndPoint objects go to the channel, so later edits in this view model do
                // not alter the saved settings.
                this.udpIoChannel.IPEndPoint  = new IPEndPoint(IPEndPoint.Address, IPEndPoint.Port);
                this.udpIoChannel.RemoteEndPoints = Destinations.Select(i => new IPEndPoint(i.IPEndPoint.Address, i.IPEndPoint.Port)).ToList();

                // Re-open the port to pickup the new config...
                udpIoChannel.Stop();
                udpIoChannel.Start();
            }
            catch( Exception e )
            {
                // Any failure while assigning or restarting is shown in a message box and
                // swallowed. Settings assigned before the failure stay on the channel.
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error );
            }
        }

        public override void RevertChanges()
        {
            
        }

        public override string ToString()
        {
            return IPEndPoint.ToString();
        }

        public override void Update()
        {
        }
    }
}
