/*
 * Builds a live hex-and-ASCII dump of the bytes a stream resource receives and transmits, both
 * mixed into one dump. The event handlers copy each chunk and push it onto a bounded concurrent
 * stack. The periodic Update pops the stack, keeps the newest chunks up to about 512 bytes, and
 * feeds them oldest first into HexData. HexData lays bytes out in rows of 16 and keeps at most 32
 * full rows plus the row being filled, each row a HexItem whose text grows in string builders.
 * Subscriptions are made on activation and on resume, and dropped on pause and on close.
 */
using ElleVo.Common.Commands;
using ElleVo.Framework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace ElleVo.IODevice.IO.ViewModels
{
  /// <summary>
  /// The last element of HexItems is always the row being filled, and i counts the bytes it already
  /// holds, carried from one call to the next.
  /// </summary>
  internal class HexData
  {
    #region Private Fields

    private HexItem hexItem;
    private int i;
    private readonly int maxBytes;

    #endregion Private Fields

    #region Public Constructors

    public HexData( int rows, int columns )
    {
      this.Rows = rows;
      this.Columns = columns;
      // Total bytes the full rows can show: 32 × 16 = 512 for StreamResourceViewModel.
      this.maxBytes = rows * columns;
      this.HexItems = new Common.ViewModel.AddRangeObservableCollection<HexItem>( rows );
      this.hexItem = new HexItem();
      this.HexItems.Add( this.hexItem );
    }

    #endregion Public Constructors

    #region Public Properties

    public int Rows { get; private set; }
    public int Columns { get; private set; }

    public Common.ViewModel.AddRangeObservableCollection<HexItem> HexItems { get; private set; }

    #endregion Public Properties

    #region Public Methods

    private void InitilizeItems()
    {
    }

    public void AppendData( byte[] buffer )
    {
      // A buffer bigger than all rows together would scroll every earlier row out anyway, so the
      // rows are cleared and only its tail is written: a 600-byte buffer with 512 maxBytes keeps
      // bytes 88 to 599.
      if( buffer.Length > this.maxBytes )
      {
        this.HexItems.Clear();
        this.hexItem = new HexItem();
        this.HexItems.Add( this.hexItem );

        var newBuffer = new byte[this.maxBytes];
        Array.Copy( buffer, buffer.Length - this.maxBytes, newBuffer, 0, this.maxBytes );
        AddData( newBuffer );
      }
      else
      {
        AddData( buffer );
      }
    }

    private void AddData( byte[] buffer )
    {
      foreach( var b in buffer )
      {
        // Each byte adds three hex characters (two digits and a space) and one ASCII character, so
        // a full 16-byte row holds 48 and 16 characters.
        hexItem.HexData.Append( b.ToString( "X2" ) );
        hexItem.HexData.Append( " " );
        hexItem.AsciiData.Append( ConvertToChar( b ) );
        i++;
        // A full row is refreshed and a new one started; once there are more than Rows + 1 items
        // the oldest row is removed.
        if( i == this.Columns )
        {
          hexItem.Refresh();
          hexItem = new HexItem();
          this.HexItems.Add( hexItem );
          if( this.HexItems.Count > this.Rows + 1 )
            this.HexItems.RemoveAt( 0 );
          i = 0;
        }
      }

      // Refreshing the partial row at the end lets the view show bytes that have not yet filled a
      // row.
      hexItem.Refresh();
    }

    private static char ConvertToChar( byte b )
    {
      // CR and LF become dots so each row stays on one line; every other byte maps to the char
      // with the same code, other control characters included.
      if( b == '\n' || b == '\r' )
        return '.';
      else
        return Convert.ToChar( b );
    }

    #endregion Public Methods
  }

  internal class StreamResourceViewModel : DispatcherPeriodicScreen
  {
    #region Private Fields

    private const int Columns = 16;
    private const int Rows = 32;
    private readonly StreamResource streamResource;
    private readonly ConcurrentStack<byte[]> bufferStack;
    /// <summary>
    /// At most 10 chunks wait between updates; see AddDataToBuffer.
    /// </summary>
    private const int MaxBuffers = 10;
    private bool isPaused;
    private bool isOverflowing;
    private RelayCommand copyCommand;

    #endregion Private Fields

    #region Public Constructors

    public StreamResourceViewModel( StreamResource streamResource )
    {
      this.streamResource = streamResource;
      this.DisplayName = streamResource.DisplayName;
      this.HexData = new HexData( Rows, Columns );
      this.bufferStack = new ConcurrentStack<byte[]>();
    }

    #endregion Public Constructors

    #region Public Properties

    public StreamResource StreamResource { get { return this.streamResource; } }

    public HexData HexData { get; private set; }

    public bool IsPaused
    {
      get { return this.isPaused; }
      set
      {
        if( isPaused != value )
        {
          isPaused = value;
          // Pausing unsubscribes, so data during a pause is never seen; resuming subscribes again.
          if( isPaused )
          {
            if( this.streamResource != null )
            {
              this.streamResource.DataReceived -= OnDataReceived;
              this.streamResource.DataTransmitted -= OnDataTransmitted;
            }
          }
          else
          {
            if( this.streamResource != null )
            {
              this.streamResource.DataReceived += OnDataReceived;
              this.streamResource.DataTransmitted += OnDataTransmitted;
            }
          }
        }
      }
    }

    #endregion Public Properties

    #region Private Methods

    private void OnDataReceived( object sender, RawDataReceivedEventArgs e )
    {
      // Only Count bytes from Offset are copied into a new array, so the stored chunk no longer
      // depends on the event's buffer.
      var data = new byte[e.Count];
      Buffer.BlockCopy( e.Data, e.Offset, data, 0, e.Count );
      AddDataToBuffer( data );
    }

    private void OnDataTransmitted( object sender, RawDataTransmittedEventArgs e )
    {
      var data = new byte[e.Count];
      Buffer.BlockCopy( e.Buffer, e.Offset, data, 0, e.Count );
      AddDataToBuffer( data );
    }

    private void AddDataToBuffer( byte[] data )
    {
      // Once 10 chunks are waiting, every further chunk is dropped until Update drains the stack
      // and clears this flag.
      if( this.isOverflowing )
        return;

      if( bufferStack.Count >= MaxBuffers )
      {
        this.isOverflowing = true;
        return;
      }

      bufferStack.Push( data );
    }

    #endregion Private Methods

    #region ICommand

    public ICommand CopyCommand
    {
      get
      {
        return copyCommand ?? ( this.copyCommand = new RelayCommand( param => this.Copy() ) );
      }
    }

    private void Copy()
    {
      StringBuilder sb = new StringBuilder();
      // One line per row: hex text, four spaces, then ASCII.
      foreach( var item in this.HexData.HexItems )
      {
        sb.Append( item.HexString );
        sb.Append( "    " );
        sb.Append( item.AsciiString );
        sb.Append( Environment.NewLine );
      }

      System.Windows.Clipboard.SetText( sb.ToString() );
    }

    #endregion ICommand

    #region Overrides

    protected override void OnActivate()
    {
      // Removing before adding leaves one subscription even when activation repeats.
      streamResource.DataReceived -= OnDataReceived;
      streamResource.DataTransmitted -= OnDataTransmitted;
      streamResource.DataReceived += OnDataReceived;
      streamResource.DataTransmitted += OnDataTransmitted;
      base.OnActivate();
    }

    protected override void OnDeactivate( bool close )
    {
      // Plain deactivation keeps the subscriptions, so chunks keep collecting while the screen is
      // hidden; only closing removes them.
      if( close )
      {
        streamResource.DataReceived -= OnDataReceived;
        streamResource.DataTransmitted -= OnDataTransmitted;
      }
      base.OnDeactivate( close );
    }

    public override void Update()
    {
      var buffers = new byte[MaxBuffers][];
      // Pops up to 10 chunks, newest first; items is how many were taken.
      var items = this.bufferStack.TryPopRange( buffers, 0, MaxBuffers );
      var dappBuffers = new List<byte[]>();

      var size = 512;
      int cummulativeSize = 0;
      int i = 0;
      // Takes newest chunks until at least 512 bytes are gathered and drops any popped chunks past
      // that. Example: newest-first sizes 300, 300 and 100 take the two 300-byte chunks (600) and
      // drop the 100-byte one.
      while( cummulativeSize < size && i < items )
      {
        dappBuffers.Add( buffers[i] );
        cummulativeSize += buffers[i].Length;
        i++;
      }

      i = dappBuffers.Count - 1;
      // Walking backwards appends the taken chunks oldest first, so the dump keeps arrival order.
      while( i >= 0 )
      {
        this.HexData.AppendData( dappBuffers[i] );
        i--;
      }

      // Cleared only after draining, so new chunks are accepted again.
      this.isOverflowing = false;
    }

    #endregion Overrides
  }

  /// <summary>
  /// One dump row; the string properties rebuild their text from the builders on each read.
  /// </summary>
  internal class HexItem : ElleVo.Common.ViewModel.BindableObject
  {
    public HexItem()
    {
      this.HexData = new StringBuilder();
      this.AsciiData = new StringBuilder();
    }

    public StringBuilder HexData { get; private set; }
    public StringBuilder AsciiData { get; private set; }

    public string HexString { get { return this.HexData.ToString(); } }
    public string AsciiString { get { return this.AsciiData.ToString(); } }
  }
}
