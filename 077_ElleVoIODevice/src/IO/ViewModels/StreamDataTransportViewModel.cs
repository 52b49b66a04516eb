/*
 * Shows the recent receive and transmit traffic of a stream transport and the datagram rate in
 * each direction. Transport events, on whatever thread raises them, add Datagram entries to a
 * bounded concurrent queue, set a flag, and record timestamps in per-direction queues under a
 * lock. Each periodic UpdateData call queues a background dispatcher job that copies the queue
 * into the bound Datagrams collection when the flag is set, then computes the rates from the
 * timestamps on the calling thread. When built from an IoStrategy it re-subscribes whenever the
 * strategy swaps its transport, and disposal detaches every handler.
 */
using ElleVo.Common.Collections;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ElleVo.IODevice.IO.ViewModels
{
  public class StreamDataTransportViewModel : RealTimeWorkerViewModelBase
  {
    /// <summary>
    /// Capacity given both to the pending queue and to the displayed collection.
    /// </summary>
    private const int MaxDatagramCount = 32;
    /// <summary>
    /// Each timestamp queue keeps only the 25 most recent events, so rates reflect at most the last
    /// 25 datagrams per direction.
    /// </summary>
    private const int RateCalculationLimit = 25;
    private IoStrategy ioStrategy;
    protected Dispatcher currentDispatcher;
    protected DataToStringConverterStrategy dataToStringConverterStrategy;
    private StreamDataTransport streamDataTransport;
    private object padlock;
    private FixedSizedConcurrentQueue<Datagram> currentDatagrams;
    /// <summary>
    /// Timestamps older than 20 seconds are pruned in UpdateRates, so a direction that goes idle
    /// falls to a rate of zero.
    /// </summary>
    private static TimeSpan RateCalculationTimeLimit = TimeSpan.FromSeconds( 20 );
    private Queue<TimeSpan> rxTimes;
    private Queue<TimeSpan> txTimes;
    /// <summary>
    /// Set by event threads and read and cleared on the dispatcher; volatile keeps each side seeing
    /// the other's writes.
    /// </summary>
    private volatile bool currentDatagramsChanged;
    private DataEncoding dataEncoding;
    private long rxOverflowCount;
    private double rxDatagramRate;
    private double txDatagramRate;
    private RelayCommand copyCommand;
    private bool isPaused;
    private string _pauseResumeHeaderValue = "Pause";
    private RelayCommand pauseResumeCommand;

    /// <summary>
    /// Chains to the transport constructor with the strategy's current transport, then listens for
    /// the strategy replacing it.
    /// </summary>
    public StreamDataTransportViewModel( IoStrategy ioStrategy ) : this( ioStrategy.DataTransport )
    {
      this.ioStrategy = ioStrategy;
      this.ioStrategy.DataTransportChanged += OnIoStrategyDataTransportChanged;
    }

    public StreamDataTransportViewModel( StreamDataTransport streamDataTransport )
    {
      UpdateInterval = 1500; // ms

      // Without a running WPF application the dispatcher stays null.
      if( Application.Current != null &&
                    Application.Current.Dispatcher != null )
        this.currentDispatcher = Application.Current.Dispatcher;

      // Set up the data encoding.
      SetDataEncoding( DataEncoding.Ascii );

      // Construct the collections and collection sync objects.
      this.padlock = new object();
      this.currentDatagrams = new FixedSizedConcurrentQueue<Datagram>( MaxDatagramCount );
      this.Datagrams = new AddRangeObservableCollection<Datagram>( MaxDatagramCount );
      this.rxTimes = new Queue<TimeSpan>();
      this.txTimes = new Queue<TimeSpan>();

      // Set up the stream channel.
      this.StreamDataTransport = streamDataTransport;
    }

    protected StreamDataTransport StreamDataTransport
    {
      get => streamDataTransport;
      set
      {
        // Detaching from the old transport before attaching to the new one keeps a replaced
        // transport's events out of this view; assigning null only detaches.
        if( streamDataTransport != null )
        {
          streamDataTransport.DataReceived -= OnDataReceived;
          streamDataTransport.DataTransmitted -= OnDataTransmitted;
        }
        streamDataTransport = value;
        if( streamDataTransport != null )
        {
          streamDataTransport.DataReceived += OnDataReceived;
          streamDataTransport.DataTransmitted += OnDataTransmitted;
        }
      }
    }

    private void OnIoStrategyDataTransportChanged( object sender, EventArgs e )
    {
      if( ioStrategy != null )
        this.StreamDataTransport = ioStrategy.DataTransport;
    }

    private void OnDataReceived( object sender, RawDataReceivedEventArgs e )
    {
      // Data arriving while paused is dropped, not buffered, so resuming shows only newer traffic
      // and the rate queues get nothing for the gap.
      if( IsPaused )
        return;

      // Any exception while building or queuing the datagram is swallowed, so none reaches the
      // transport raising the event.
      try
      {
        // The raw SysTime feeds the rate queue, while the Datagram gets the converted wall time
        // for display.
        var wallTime = TimeController.UtcFromSystem( e.SysTime );
        // The current converter object is handed to each Datagram, so switching encoding affects
        // only datagrams created afterwards.
        currentDatagrams.Enqueue( new Datagram( DataDirection.Receive, wallTime, e.Data, dataToStringConverterStrategy ) );
        currentDatagramsChanged = true;

        // Keep rx time stats.
        lock( padlock )
        {
          // The lock is needed because UpdateRates reads and prunes the same queue from the update
          // thread.
          rxTimes.Enqueue( e.SysTime );
          if( rxTimes.Count > RateCalculationLimit )
            rxTimes.Dequeue();
        }
      }
      catch
      {
        // Catch anything.
      }
    }

    private void OnDataTransmitted( object sender, RawDataTransmittedEventArgs e )
    {
      if( IsPaused )
        return;

      try
      {
        var wallTime = TimeController.UtcFromSystem( e.SysTime );
        // Same steps as on receive, but with the transmit buffer and txTimes.
        currentDatagrams.Enqueue( new Datagram( DataDirection.Transmit, wallTime, e.Buffer, dataToStringConverterStrategy ) );
        currentDatagramsChanged = true;

        // Keep tx time stats.
        lock( padlock )
        {
          txTimes.Enqueue( e.SysTime );
          if( txTimes.Count > RateCalculationLimit )
            txTimes.Dequeue();
        }
      }
      catch
      {
        // Catch anything.
      }
    }

    protected override void UpdateData()
    {
      // Avoid invoking double updates.
      currentDispatcher.BeginInvoke( DispatcherPriority.Background, new Action( () =>
      {
        // The copy runs on the dispatcher thread, so Datagrams is changed only there; if no event
        // arrived since the last copy, nothing is rebuilt.
        if( currentDatagramsChanged )
        {
          var datagrams = this.currentDatagrams.ToArray();
          // An empty snapshot leaves the displayed list as it was; otherwise the snapshot goes to
          // ReverseReset in reversed order.
          if( datagrams.Length > 0 )
            this.Datagrams.ReverseReset( Enumerable.Reverse( datagrams ) );
          this.currentDatagramsChanged = false;
        }
      } ) );

      // Runs on the calling thread right after the copy is queued, not on the dispatcher; it
      // touches only the lock-protected timestamp queues.
      UpdateRates();
    }

    private void UpdateRates()
    {
      TimeSpan rxValue = TimeSpan.Zero, txValue = TimeSpan.Zero;
      int rxCount = 0, txCount = 0;
      var now = TimeController.SystemNow;

      lock( padlock )
      {
        // Calculate the rx stats based on time sliding window. Better than discrete values.
        if( rxTimes.Count > 0 )
        {
          // Span and count are taken before pruning, so stale stamps still count in this call and
          // are gone in the next.
          rxValue = rxTimes.Last() - rxTimes.First();
          rxCount = rxTimes.Count;
          // Removes stamps older than 20 s from the front; the break keeps Peek from running on an
          // empty queue.
          while( now - rxTimes.Peek() > RateCalculationTimeLimit )
          {
            rxTimes.Dequeue();
            if( rxTimes.Count == 0 )
              break;
          }
        }

        // Calculate the tx stats based on time sliding window. Better than discrete values.
        if( txTimes.Count > 0 )
        {
          txValue = txTimes.Last() - txTimes.First();
          txCount = txTimes.Count;
          while( now - txTimes.Peek() > RateCalculationTimeLimit )
          {
            txTimes.Dequeue();
            if( txTimes.Count == 0 )
              break;
          }
        }
      }

      BatchUpdateRateProperties( rxValue, txValue, rxCount, txCount );
    }

    private void BatchUpdateRateProperties( TimeSpan rxTimeSpan, TimeSpan txTimeSpan, int rxCount, int txCount )
    {
      double rxDatagramRate = rxTimeSpan.TotalSeconds;
      // Rate is gaps between stamps over the span. For example, 25 stamps spanning 12 s give (25 -
      // 1) / 12 = 2.0 per second; a single stamp gives a zero span and so a rate of 0.
      double rxDatagramRateValue = rxDatagramRate > 0 ? ( rxCount - 1 ) / rxDatagramRate : 0;
      double txDatagramRate = txTimeSpan.TotalSeconds;
      double txDatagramRateValue = txDatagramRate > 0 ? ( txCount - 1 ) / txDatagramRate : 0;

      var local_RxOverflowCount = this.streamDataTransport.RxOverflowCount;

      // Debounce the changes in the rates to avoid fast changing rates.
      if( Math.Abs( rxDatagramRateValue - this.RxDatagramRate ) > 0.1 )
        this.RxDatagramRate = rxDatagramRateValue;
      // For example, a shown 2.0 stays when the new value is 2.08, but becomes 2.3 when that
      // arrives.
      if( Math.Abs( txDatagramRateValue - this.TxDatagramRate ) > 0.1 )
        this.TxDatagramRate = txDatagramRateValue;

      if( local_RxOverflowCount != this.RxOverflowCount )
        this.RxOverflowCount = local_RxOverflowCount;
    }

    /// <summary>
    /// Hex and any value other than Ascii select the hex converter; DisplayName follows the choice,
    /// so the screen's name tells which decoding is shown.
    /// </summary>
    private void SetDataEncoding( DataEncoding value )
    {
      this.dataEncoding = value;
      switch( value )
      {
        case DataEncoding.Ascii:
          this.dataToStringConverterStrategy = new AsciiDataToStringConverterStrategy();
          this.DisplayName = "ASCII Decode";
          break;

        case DataEncoding.Hex:
        default:
          this.dataToStringConverterStrategy = new HexDataToStringConverterStrategy();
          this.DisplayName = "Binary Decode";
          break;
      }
    }

    public DataEncoding DataEncoding
    {
      get { return dataEncoding; }
      set
      {
        if( this.dataEncoding == value )
          return;
        SetDataEncoding( value );
      }
    }

    public bool IsHex
    {
      get { return this.dataEncoding == DataEncoding.Hex; }
      // Clearing IsHex always selects Ascii.
      set { this.DataEncoding = value ? DataEncoding.Hex : DataEncoding.Ascii; }
    }

    public long RxOverflowCount
    {
      get { return rxOverflowCount; }
      set
      {
        if( value != rxOverflowCount )
        {
          rxOverflowCount = value;
          this.OnPropertyChanged( nameof( RxOverflowCount ) );
        }
      }
    }

    public double RxDatagramRate
    {
      get { return rxDatagramRate; }
      set
      {
        if( value != rxDatagramRate )
        {
          rxDatagramRate = value;
          this.OnPropertyChanged( nameof( RxDatagramRate ) );
        }
      }
    }

    public double TxDatagramRate
    {
      get { return txDatagramRate; }
      set
      {
        if( value != txDatagramRate )
        {
          txDatagramRate = value;
          this.OnPropertyChanged( nameof( TxDatagramRate ) );
        }
      }
    }

    /// <summary>
    /// Only the dispatcher job in UpdateData replaces its contents.
    /// </summary>
    public AddRangeObservableCollection<Datagram> Datagrams { get; private set; }

    public ICommand CopyCommand
    {
      get
      {
        // Built on first use and reused afterwards.
        return copyCommand ?? ( this.copyCommand = new RelayCommand( param => this.Copy() ) );
      }
    }

    private void Copy()
    {
      // Writes one line per displayed datagram, as time, a comma, then the data, in the
      // collection's current order.
      StringBuilder sb = new StringBuilder();
      foreach( var dg in this.Datagrams )
      {
        sb.Append( dg.TimeString );
        sb.Append( ", " );
        sb.Append( dg.FullDataString );
        sb.Append( Environment.NewLine );
      }

      Clipboard.SetText( sb.ToString() );
    }

    public bool IsPaused
    {
      get { return isPaused; }
      set
      {
        if( isPaused != value )
        {
          isPaused = value;
          // The header text follows the state: paused shows Resume, running shows Pause.
          PauseResumeHeaderValue = isPaused ? "Resume" : "Pause";
          this.OnPropertyChanged( nameof( IsPaused ) );
        }
      }
    }

    public string PauseResumeHeaderValue
    {
      get { return _pauseResumeHeaderValue; }
      set
      {
        if( _pauseResumeHeaderValue != value )
        {
          _pauseResumeHeaderValue = value;
          this.OnPropertyChanged( nameof( PauseResumeHeaderValue ) );
        }
      }
    }

    public ICommand PauseResumeCommand
    {
      get { return pauseResumeCommand ?? ( this.pauseResumeCommand = new RelayCommand( param => this.TogglePauseResume() ) ); }
    }

    private void TogglePauseResume()
    {
      this.IsPaused = !this.IsPaused;
    }

    protected override void OnDispose()
    {
      // Detaching the data handlers and the strategy handler stops either source from calling into
      // this view model after disposal.
      this.StreamDataTransport = null;
      if( this.ioStrategy != null )
        this.ioStrategy.DataTransportChanged -= OnIoStrategyDataTransportChanged;
      base.OnDispose();
    }
  }
}
