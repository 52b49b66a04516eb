/*
 * Edits the settings of one serial port in two steps: each setter writes only into a staged copy
 * (configOut), while the getters keep reading the live port, and a second copy (configIn) records
 * the port as it was. HasChanges compares the two copies. SaveChanges suspends the shared port
 * monitor, closes the port, pushes the staged values into it, reopens it and resumes the monitor,
 * then rebuilds both copies from the port. The port-name list is refreshed when the screen
 * activates or when availability checking is switched on, and the selected name and its status
 * entry keep each other in step.
 */
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using MessageBox = ElleVo.Framework.MessageBox;
using MessageBoxButton = ElleVo.Framework.MessageBoxButton;
using MessageBoxImage = ElleVo.Framework.MessageBoxImage;

namespace ElleVo.IODevice.IO.ViewModels
{
  public class SerialPortViewModel : IOChannelViewModel
  {
    #region Public Constructors

    public SerialPortViewModel( SerialPort serialPort )
    {
      if( serialPort == null )
        throw new System.ArgumentNullException( "serialPort" );
      // Both copies start from the same port snapshot, so on an open port HasChanges stays false
      // until a setter stages a different value.
      this.serialPort = serialPort;
      this.configIn = new SerialPortConfig( serialPort );
      this.configOut = new SerialPortConfig( serialPort );
      this.DisplayName = "Serial Configuration";

      PortNameOptions = new AddRangeObservableCollection<PortNameAndStatus>();
    }

    #endregion Public Constructors

    #region Public Properties

    /// <summary>
    /// Reads the port directly, so the value is always current, but the view is only told about a
    /// change when SaveChanges raises the notifications.
    /// </summary>
    public override bool IsOpen { get { return serialPort.IsOpen; } }
    public override bool IsNotOpen { get { return !serialPort.IsOpen; } }

    public string PortName
    {
      // The getter shows the live port name, not the staged one; a staged name is visible only
      // through PortNameAndStat until SaveChanges applies it.
      get { return serialPort.PortName; }
      set
      {
        // The comparison is against the staged value, so setting a field back to the port's
        // current value replaces any earlier staged edit.
        if( value == this.configOut.PortName ) return;
        // After staging, the matching status entry is selected; with no entry of that name the
        // selection becomes null. That assignment calls back into this setter only when the names
        // differ, and since configOut already holds the name, the loop stops there.
        this.configOut.PortName = value;

        // Also update the port status to reflect the new port.
        if( PortNameAndStat == null || PortNameAndStat.Name != value )
          PortNameAndStat = PortNameOptions.FirstOrDefault( s => s.Name == value );
      }
    }

    public PortNameAndStatus PortNameAndStat
    {
      get { return portNameAndStat; }
      set
      {
        if( portNameAndStat != value )
        {
          portNameAndStat = value;
          // Picking an entry stages its name through PortName. A null selection leaves the staged
          // name as it was.
          if( portNameAndStat != null &&
            this.configOut.PortName != portNameAndStat.Name )
            PortName = portNameAndStat.Name;
          this.NotifyOfPropertyChange( nameof( PortNameAndStat ) );
        }
      }
    }

    public int BaudRate
    {
      get { return serialPort.BaudRate; }
      set
      {
        // Same staging rule as PortName: only configOut changes, and no change notification is
        // raised here.
        if( value == this.configOut.BaudRate ) return;
        this.configOut.BaudRate = value;
      }
    }

    public int DataBits
    {
      get { return serialPort.DataBits; }
      set
      {
        if( value == this.configOut.DataBits ) return;
        this.configOut.DataBits = value;
      }
    }

    public Parity Parity
    {
      get { return serialPort.Parity; }
      set
      {
        if( value == this.configOut.Parity ) return;
        this.configOut.Parity = value;
      }
    }

    public StopBits StopBits
    {
      get { return serialPort.StopBits; }
      set
      {
        if( value == this.configOut.StopBits ) return;
        this.configOut.StopBits = value;
      }
    }

    public Handshake Handshake
    {
      get { return serialPort.Handshake; }
      set
      {
        if( value == this.configOut.Handshake ) return;
        this.configOut.Handshake = value;
      }
    }

    private void UpdatePortNameOptions()
    {
      // Rebuilds the list, then reselects the entry for the port's live name, not the staged one.
      // When that entry differs from the current selection, PortNameAndStat restages the live
      // name. With no matching entry the old selection is kept.
      this.PortNameOptions.Reset( SerialPortExtensions.GetAvailablePorts( this.serialPort, ShouldUpdateAvailability ) );
      var pns = PortNameOptions.FirstOrDefault( s => s.Name == this.PortName );
      if( pns != null )
        PortNameAndStat = pns;
    }

    public AddRangeObservableCollection<PortNameAndStatus> PortNameOptions { get; }

    public bool ShouldUpdateAvailability
    {
      get { return shouldUpdateAvailability; }
      set
      {
        if( shouldUpdateAvailability == value )
          return;

        // The backing field is static, so this switch is shared by every instance; turning it on
        // refreshes only this instance's list, and turning it off does nothing at once.
        shouldUpdateAvailability = value;
        if( shouldUpdateAvailability )
        {
          UpdatePortNameOptions();
        }
      }
    }

    public int[] BaudRateOptions { get { return baudRateOptions; } }
    public int[] DataBitsOptions { get { return dataBitsOptions; } }
    /// <summary>
    /// Lists every Parity value, computed again on each read.
    /// </summary>
    public System.Array ParityOptions { get { return System.Enum.GetValues( typeof( Parity ) ); } }

    /// <summary>
    /// Pairs each StopBits value with its display label; a fresh iterator is produced on each read.
    /// </summary>
    public System.Collections.Generic.IEnumerable<System.Tuple<StopBits, string>> StopBitsOptions
    {
      get
      {
        yield return System.Tuple.Create( StopBits.None, "0" );
        yield return System.Tuple.Create( StopBits.One, "1" );
        yield return System.Tuple.Create( StopBits.OnePointFive, "1.5" );
        yield return System.Tuple.Create( StopBits.Two, "2" );
      }
    }

    public System.Array HandshakeOptions { get { return System.Enum.GetValues( typeof( Handshake ) ); } }

    #endregion Public Properties

    protected override void OnActivate()
    {
      UpdatePortNameOptions();
      base.OnActivate();
    }

    public override bool HasChanges()
    {
      // A closed port counts as a change, so a closed port can be saved (opened) even with nothing
      // staged.
      return this.configOut != this.configIn || !serialPort.IsOpen;
    }

    public override void SaveChanges()
    {
      try
      {
        // The monitor is suspended around the close, reconfigure and open steps; the finally block
        // resumes it even if any step throws.
        SerialPortMonitor.Instance.Suspend();

        // Settings are changed while the port is closed. If any step throws, the port is left
        // closed and the error appears only in the message box.
        serialPort.Close();

        serialPort.PortName = this.configOut.PortName;
        serialPort.BaudRate = this.configOut.BaudRate;
        serialPort.DataBits = this.configOut.DataBits;
        serialPort.Parity = this.configOut.Parity;
        // SerialPort rejects StopBits.None, so choosing None keeps the port's current stop bits.
        if( this.configOut.StopBits != StopBits.None )
          serialPort.StopBits = this.configOut.StopBits;
        serialPort.Handshake = this.configOut.Handshake;

        serialPort.Open();
      }
      catch( System.Exception ex )
      {
        MessageBox.Show( ex.Message, "Error",
          MessageBoxButton.OKCancel,
          MessageBoxImage.Error );
      }
      finally
      {
        SerialPortMonitor.Instance.Resume();
      }
      // Runs after success or failure alike. Both copies are rebuilt from the port as it now is,
      // so a failed save drops the staged edits, and HasChanges then only reports whether the port
      // is closed.
      this.NotifyOfPropertyChange( () => IsOpen );
      this.NotifyOfPropertyChange( () => IsNotOpen );
      this.configIn = new SerialPortConfig( serialPort );
      this.configOut = new SerialPortConfig( serialPort );
    }

    public override void RevertChanges()
    {
    }

    public override string ToString()
    {
      // Gives, for example, COM3: 9600,8,None,One from the live port; Handshake is not included.
      return string.Format( "{0}: {1},{2},{3},{4}",
          this.PortName, this.BaudRate, this.DataBits, this.Parity, this.StopBits );
    }

    public override void Update()
    {
    }

    /// <summary>
    /// A plain value snapshot of the six settings; its equality operators are what HasChanges uses
    /// to compare staged and original settings.
    /// </summary>
    public class SerialPortConfig
    {
      public SerialPortConfig( SerialPort serialPort )
      {
        this.PortName = serialPort.PortName;
        this.BaudRate = serialPort.BaudRate;
        this.DataBits = serialPort.DataBits;
        this.Parity = serialPort.Parity;
        this.StopBits = serialPort.StopBits;
        this.Handshake = serialPort.Handshake;
      }

      public string PortName
      {
        get;
        set;
      }

      public int BaudRate
      {
        get;
        set;
      }

      public int DataBits
      {
        get;
        set;
      }

      public Parity Parity
      {
        get;
        set;
      }

      public StopBits StopBits
      {
        get;
        set;
      }

      public Handshake Handshake
      {
        get;
        set;
      }

      public override bool Equals( object obj )
      {
        SerialPortConfig rhs = obj as SerialPortConfig;
        if( rhs == null )
        {
          return false;
        }
        return Equals( rhs );
      }

      public bool Equals( SerialPortConfig rhs )
      {
        if( ( object ) rhs == null )
        {
          return false;
        }
        // All six fields must match, so two configs that differ only in Handshake are unequal.
        return ( ( this.PortName == rhs.PortName ) &&
            ( this.BaudRate == rhs.BaudRate ) &&
            ( this.DataBits == rhs.DataBits ) &&
            ( this.Parity == rhs.Parity ) &&
            ( this.StopBits == rhs.StopBits ) &&
            ( this.Handshake == rhs.Handshake ) );
      }

      public static bool operator ==( SerialPortConfig a, SerialPortConfig b )
      {
        // If both are null, or both are same instance, return true.
        if( System.Object.ReferenceEquals( a, b ) )
        {
          return true;
        }

        // If one is null, but not both, return false.
        if( ( ( object ) a == null ) || ( ( object ) b == null ) )
        {
          return false;
        }

        return a.Equals( b );
      }

      public static bool operator !=( SerialPortConfig a, SerialPortConfig b )
      {
        return !( a == b );
      }

      public override int GetHashCode()
      {
        // Hashing PortName alone stays consistent with Equals, because equal configs always share
        // a PortName.
        return this.PortName.GetHashCode();
      }
    }

    #region Private Fields
    private SerialPortConfig configIn;
    private SerialPortConfig configOut;
    private readonly SerialPort serialPort;
    /// <summary>
    /// Choices offered to the view; the BaudRate setter accepts any int regardless of this list.
    /// </summary>
    private int[] baudRateOptions = new int[] { 300, 600, 1200, 2400, 4800, 9600, 14400, 19200, 28800, 38400, 57600, 115200, 230400, 460800, 576000, 921600, 250000, 500000, 1000000, 2000000 };
    private int[] dataBitsOptions = new int[] { 5, 6, 7, 8 };
    private PortNameAndStatus portNameAndStat;
    private static bool shouldUpdateAvailability;
    #endregion Private Fields
  }
}
