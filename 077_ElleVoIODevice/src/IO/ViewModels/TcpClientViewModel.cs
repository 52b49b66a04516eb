/*
 * Edits the remote endpoint and receive timeout of a TCP client channel. The constructor copies
 * the channel's endpoint into a separate IPEndPoint that the view edits. HasChanges compares that
 * copy and the timeout with the channel, SaveChanges writes them back, and RevertChanges reloads
 * them. The open state is a cached flag that changes only through UpdateStatus.
 */
using ElleVo.Common.ViewModel;
using System.Net;

namespace ElleVo.IODevice.IO.ViewModels
{
  public class TcpClientViewModel : IOChannelViewModel
  {
    #region Public Constructors

    public TcpClientViewModel( TcpClientIOChannel tcpClientIoChannel )
    {
      if( tcpClientIoChannel == null )
        throw new System.ArgumentNullException( "tcpClientIoChannel" );

      this.tcpClientIoChannel = tcpClientIoChannel;
      // A new IPEndPoint is built, so IpAddress edits, which change Address in place, do not touch
      // the channel's own endpoint.
      this.IPEndPoint = new IPEndPoint( tcpClientIoChannel.RemoteEndPoint.Address, tcpClientIoChannel.RemoteEndPoint.Port );
      this.DisplayName = "TCP Configuration";
      this.isOpen = tcpClientIoChannel.IsOpen;
      this.receiveTimeout = tcpClientIoChannel.ReceiveTimeout;
    }

    #endregion Public Constructors

    #region Public Properties

    public override bool IsOpen { get { return isOpen; } }
    public override bool IsNotOpen { get { return !this.IsOpen; } }

    public string IpAddress
    {
      get
      {
        return iPEndPoint.Address.ToString();
      }

      set
      {
        // IPAddress.Parse throws FormatException on text that is not an address, leaving the
        // endpoint unchanged; only IpAddress is notified, since the endpoint object itself stays
        // the same.
        this.iPEndPoint.Address = IPAddress.Parse( value );
        this.NotifyOfPropertyChange( () => IpAddress );
      }
    }

    public IPEndPoint IPEndPoint
    {
      get { return this.iPEndPoint; }
      set
      {
        if( this.iPEndPoint != value )
        {
          this.iPEndPoint = value;
          this.NotifyOfPropertyChange( () => IPEndPoint );
        }
      }
    }

    public int ReceiveTimeout
    {
      get { return receiveTimeout; }
      set
      {
        if( receiveTimeout != value )
        {
          receiveTimeout = value;
          this.NotifyOfPropertyChange( () => ReceiveTimeout );
        }
      }
    }

    #endregion Public Properties

    #region Public Methods

    public override bool HasChanges()
    {
      // object.Equals compares the addresses by value, not by reference.
      return !object.Equals( this.IPEndPoint.Address, tcpClientIoChannel.RemoteEndPoint.Address ) ||
          this.IPEndPoint.Port != tcpClientIoChannel.RemoteEndPoint.Port ||
          this.ReceiveTimeout != tcpClientIoChannel.ReceiveTimeout;
    }

    public override void SaveChanges()
    {
      // Update the channel with the new end point, then close it.
      this.tcpClientIoChannel.ReceiveTimeout = receiveTimeout;
      // A fresh copy is passed, so later edits here cannot alter what the channel holds.
      this.tcpClientIoChannel.UpdateRemoteEndPoint( new IPEndPoint( this.IPEndPoint.Address, this.IPEndPoint.Port ) );
    }

    public override void RevertChanges()
    {
      this.IPEndPoint = new IPEndPoint( tcpClientIoChannel.RemoteEndPoint.Address, tcpClientIoChannel.RemoteEndPoint.Port );
      // Replacing the endpoint notifies only IPEndPoint, so IpAddress is raised as well for views
      // bound to the text.
      this.NotifyOfPropertyChange( () => IpAddress );
      this.ReceiveTimeout = tcpClientIoChannel.ReceiveTimeout;
    }

    public override string ToString()
    {
      return string.Format( "Port: {0}", this.IPEndPoint );
    }

    public override void Update()
    {
    }

    public void UpdateStatus( bool isOpen )
    {
      // Both IsOpen and IsNotOpen are notified, and only when the state really changes.
      if( this.isOpen != isOpen )
      {
        this.isOpen = isOpen;
        this.NotifyOfPropertyChange( () => IsOpen );
        this.NotifyOfPropertyChange( () => IsNotOpen );
      }
    }

    #endregion Public Methods

    #region Private Fields

    private readonly TcpClientIOChannel tcpClientIoChannel;
    private bool isOpen;
    private int receiveTimeout;
    private IPEndPoint iPEndPoint;

    #endregion Private Fields
  }
}
