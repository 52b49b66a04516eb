/*
 * Sends UTC time, GPS, USBL and depth telegrams to the INS AUV port, and republishes each sent
 * position or depth as an observation on its own child data source. The constructor builds the
 * child sources and the five providers; the four position providers share one reprojector. Each
 * provider's Updated event sets a pending flag and queues a token. A single long-running consumer
 * started in OnLoaded wakes on each token and sends every pending item in a fixed order. A
 * one-second timer adds UTC requests, and Unload stops the timer and completes the queue, which
 * ends the consumer.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.Models
{
  /// <summary>
  /// Only the consumer thread builds and writes telegrams; the event handlers and the timer just
  /// flag work and queue a token.
  /// </summary>
  public class IxSeaAuvOutput
  {
    /// <summary>
    /// Supplies port state, configuration, the decode and write strategies, and the depth-threshold
    /// update used by SendElevation.
    /// </summary>
    private readonly IxBlueIns ixBlueIns;
    /// <summary>
    /// Child sources hold what was actually sent, with the accuracy that went into the telegram, so
    /// they can differ from the providers' input.
    /// </summary>
    private readonly DataSource<Geographic2DObservation> gpsOutDataSource;
    private readonly DataSource<DoubleObservation> gpsCovarDataSource;
    private readonly DataSource<Geographic2DObservation> usbl1DataSource;
    private readonly DataSource<DoubleObservation> usbl1CovarDataSource;
    private readonly DataSource<Geographic2DObservation> usbl2DataSource;
    private readonly DataSource<DoubleObservation> usbl2CovarDataSource;
    private readonly DataSource<Geographic2DObservation> usbl3DataSource;
    private readonly DataSource<DoubleObservation> usbl3CovarDataSource;
    private readonly DataSource<ElevationObservation> elevationOutDataSource;

    public IxSeaAuvOutput(IxBlueIns ixBlueIns)
    {
      if (ixBlueIns == null)
      {
        // A null instrument is rejected here because every send and the reprojector lookup read
        // from it.
        throw new ArgumentNullException();
      }
      this.ixBlueIns = ixBlueIns;

      // The parent source is named under the instrument's id, so several instruments each get
      // their own Output tree.
      DataSource = DataSourceFactory.Create(UniqueName.CreateForNamespace(ixBlueIns.Id, "Output"));
      gpsOutDataSource = DataSource.AddChild<Geographic2DObservation>("GPS");
      gpsCovarDataSource = DataSource.AddChild<DoubleObservation>("GPS-Covariance");
      usbl1DataSource = DataSource.AddChild<Geographic2DObservation>("USBL1");
      usbl1CovarDataSource = DataSource.AddChild<DoubleObservation>("USBL1-Covar");
      usbl2DataSource = DataSource.AddChild<Geographic2DObservation>("USBL2");
      usbl2CovarDataSource = DataSource.AddChild<DoubleObservation>("USBL2-Covar");
      usbl3DataSource = DataSource.AddChild<Geographic2DObservation>("USBL3");
      usbl3CovarDataSource = DataSource.AddChild<DoubleObservation>("USBL3-Covar");
      elevationOutDataSource = DataSource.AddChild<ElevationObservation>("Elevation");

      // The elevation provider takes no reprojector, and UpdateReprojector leaves it alone.
      reprojector = GetReprojector(ixBlueIns.Config);

      Gps1DataProvider = new GpsDataProvider(reprojector);
      Usbl1DataProvider = new UsblDataProvider(reprojector);
      Usbl2DataProvider = new UsblDataProvider(reprojector);
      Usbl3DataProvider = new UsblDataProvider(reprojector);
      ElevationDataProvider = new ElevationDataProvider();

      // The flag is set before the token is queued, so the pass woken by that token finds it set.
      // Several updates that land before one pass merge into one send of the latest data. The
      // consumer never reads the token text; it only wakes a pass.
      Gps1DataProvider.Updated += (sender, args) =>
        {
          sendGps1 = true;
          TriggerSend("GPS1");
        };

      Usbl1DataProvider.Updated += (sender, args) =>
        {
          sendUsbl1 = true;
          TriggerSend("USBL1");
        };

      Usbl2DataProvider.Updated += (sender, args) =>
        {
          sendUsbl2 = true;
          TriggerSend("USBL2");
        };

      Usbl3DataProvider.Updated += (sender, args) =>
        {
          sendUsbl3 = true;
          TriggerSend("USBL3");
        };

      ElevationDataProvider.Updated += (sender, args) =>
        {
          sendElevation = true;
          TriggerSend("Elevation");
        };
    }

    /// <summary>
    /// Finds the CRS whose code matches the configured one and builds a reprojector from the
    /// working geographic CRS to it. If building fails, it logs and returns a placeholder that maps
    /// every input to Geographic2D.Invalid, so the constructor and UpdateReprojector still succeed
    /// and outputs become invalid positions.
    /// </summary>
    private static IReprojector GetReprojector(IxBlueInsConfig config)
    {
      try
      {
        var toGeographic2DCrs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == config.Geodetic2dCRS);
        return
          ReprojectorFactory.CreateFromCrs(Geodesy.Instance.Working.SourceGeographic2DCrs, toGeographic2DCrs,
            Geodesy.Instance);
      }
      catch
      {
        System.Diagnostics.Trace.WriteLine(string.Format("Cannot create reprojector from working to {0}", config.Geodetic2dCRS));
        return new Reprojector(o => Geographic2D.Invalid, Geodesy.Instance.Working.Geog2DCrsCode, config.Geodetic2dCRS, "Placeholder reprojector for invalid geodesy settings");
      }
    }

    /// <summary>
    /// Replaces the shared reprojector and pushes it to all four position providers, so they keep
    /// using the same instance.
    /// </summary>
    public void UpdateReprojector(IxBlueInsConfig config)
    {
      reprojector = GetReprojector(config);
      Gps1DataProvider.SetReprojector(reprojector);
      Usbl1DataProvider.SetReprojector(reprojector);
      Usbl2DataProvider.SetReprojector(reprojector);
      Usbl3DataProvider.SetReprojector(reprojector);
    }

    public DataSource DataSource { get; }

    #region phinSENSOR Data

    public GpsDataProvider Gps1DataProvider { get; private set; }
    
    public UsblDataProvider Usbl1DataProvider { get; private set; }
    
    public UsblDataProvider Usbl2DataProvider { get; private set; }
    
    public UsblDataProvider Usbl3DataProvider { get; private set; }
    
    public ElevationDataProvider ElevationDataProvider { get; private set; }

    #endregion

    /// <summary>
    /// The child element names written here must match the names FromXElement looks up.
    /// </summary>
    public XElement ToXElement(XName name)
    {
      var e = new XElement(name);

      e.Add(Gps1DataProvider.ToXElement("GPS1Provider"));
      e.Add(Usbl1DataProvider.ToXElement("USBL1Provider"));
      e.Add(Usbl2DataProvider.ToXElement("USBL2Provider"));
      e.Add(Usbl3DataProvider.ToXElement("USBL3Provider"));
      e.Add(ElevationDataProvider.ToXElement("ElevationProvider"));

      return e;
    }

    /// <summary>
    /// A null element leaves every provider as it is. Each child is looked up by name, so the order
    /// of these calls does not have to match ToXElement.
    /// </summary>
    public void FromXElement(XElement element)
    {
      if (element == null)
      {
        return;
      }

      Gps1DataProvider.FromXElement(element.Element("GPS1Provider"));
      Usbl1DataProvider.FromXElement(element.Element("USBL1Provider"));
      ElevationDataProvider.FromXElement(element.Element("ElevationProvider"));
      Usbl2DataProvider.FromXElement(element.Element("USBL2Provider"));
      Usbl3DataProvider.FromXElement(element.Element("USBL3Provider"));
    }

    public void Load()
    {
    }

    /// <summary>
    /// Providers are loaded first, then the queue and consumer, then the timer, so the first UTC
    /// tick already has a queue. Updates raised before this point hit a null queue in TriggerSend
    /// and are dropped, but their flags stay set and are sent on the first later pass.
    /// </summary>
    public void OnLoaded()
    {
      Gps1DataProvider.OnLoaded();
      Usbl1DataProvider.OnLoaded();
      Usbl2DataProvider.OnLoaded();
      Usbl3DataProvider.OnLoaded();
      ElevationDataProvider.OnLoaded();

      queue = new BlockingCollection<string>();
      Task.Factory.StartNew(RunConsumer, TaskCreationOptions.LongRunning);
      
      StartUtcOutputTimer();
    }

    /// <summary>
    /// The timer stops first so no new UTC tokens arrive. CompleteAdding lets the consumer drain
    /// the tokens already queued and then leave its loop.
    /// </summary>
    public void Unload()
    {
      StopUtcOutputTimer();
      Gps1DataProvider.Unload();
      Usbl1DataProvider.Unload();
      Usbl2DataProvider.Unload();
      Usbl3DataProvider.Unload();
      ElevationDataProvider.Unload();
      queue.CompleteAdding();
    }

    public void OnUnloaded()
    {
    }

    #region Transmit Function

    /// <summary>
    /// Used as both the due time and the period, so the first UTC request comes one second after
    /// the timer starts.
    /// </summary>
    private static readonly TimeSpan UtcOutputInterval = TimeSpan.FromSeconds(1);

    private void StartUtcOutputTimer()
    {
      utcOutputTimer = new Timer(s => { OutputUtc(); },
                                 null, UtcOutputInterval, UtcOutputInterval);
    }

    private void StopUtcOutputTimer()
    {
      // The compare-exchange lets only one caller clear the field and dispose the timer, even if
      // two stops race.
      var timer = utcOutputTimer;
      if (timer != null &&
          Interlocked.CompareExchange(ref utcOutputTimer, null, timer) == timer)
      {
        timer.Dispose();
      }
    }
    
    /// <summary>
    /// Add fails while the queue is null before OnLoaded, or after CompleteAdding in Unload. Those
    /// failures are swallowed so the callers on event or timer threads never see them.
    /// </summary>
    private void TriggerSend(string value)
    {
      try
      {
        queue.Add(value);
      }
      catch
      {
      }
    }

    private void OutputUtc()
    {
      // Runs on a thread-pool timer thread; like the provider handlers, it only flags work and
      // queues a token.
      sendUtc = true;
      TriggerSend("UTC");
    }

    /// <summary>
    /// Because one task drains the queue, sends never overlap and each pass follows the same order:
    /// UTC, GPS, USBL1, USBL2, USBL3, then elevation. One token can serve several flags, and tokens
    /// that find no flag set give an empty pass.
    /// </summary>
    private void RunConsumer()
    {
      try
      {
        foreach (var log in queue.GetConsumingEnumerable())
        {
          try
          {
            // UTC goes first in a pass, so a pending time telegram is written before any position
            // or depth data in the same pass.
            if (sendUtc)
            {
              TrySend(SendUtc);
              sendUtc = false;
            }

            // Each flag is cleared after its send returns or fails. A send that leaves early because
            // the port is down or sync is off still counts as handled, and the data is not
            // retried.
            if (sendGps1)
            {
              TrySend(() => SendGps(Gps1DataProvider, GpsTelegramId.Gps1));
              sendGps1 = false;
            }

            if (sendUsbl1)
            {
              TrySend(() => SendUsbl(Usbl1DataProvider));
              sendUsbl1 = false;
            }

            if (sendUsbl2)
            {
              TrySend(() => SendUsbl(Usbl2DataProvider));
              sendUsbl2 = false;
            }

            if (sendUsbl3)
            {
              TrySend(() => SendUsbl(Usbl3DataProvider));
              sendUsbl3 = false;
            }

            if (sendElevation)
            {
              TrySend(() => SendElevation(ElevationDataProvider));
              sendElevation = false;
            }

          }
          catch (Exception ex)
          {
            // Catching here keeps the loop alive after any unexpected error in a pass.
            System.Diagnostics.Trace.WriteLine(string.Format("AUV output pass failed: {0}", ex));
          }
        }
      }
      catch (OperationCanceledException ex)
      {
      }
    }

    /// <summary>
    /// Wraps each send so one failing telegram is logged and the remaining flags in the pass are
    /// still handled.
    /// </summary>
    private void TrySend(Action send)
    {
      try
      {
        send();
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("AUV output send failed: {0}", ex));
      }
    }
    
    /// <summary>
    /// Sends time only when the AUV port is up and the decode strategy syncs to UTC; otherwise the
    /// request is dropped.
    /// </summary>
    private void SendUtc()
    {
      if (!ixBlueIns.IsIxSeaAuvPortOk())
      {
        return;
      }

      if (!ixBlueIns.IxBlueInsDecodeStrategy.SyncToUtcTime)
      {
        return;
      }

      // The time comes from TimeController at send time, not when the timer fired, so a delayed
      // pass sends the current time.
      var telegram = new UtcTimeTelegram()
        {
          UtcTime = TimeController.UtcNow
        };

      var payload = telegram.FormatPayload();
      ixBlueIns.IxSeaAuvStrategy.WriteData(payload, 0, payload.Length, false);

      if (this.ixBlueIns.Config.DebugMode)
      {
        System.Diagnostics.Trace.WriteLine(telegram.ToString());
      }
    }

    private void SendGps(GpsDataProvider dataProvider, GpsTelegramId telegramId)
    {
      if (!ixBlueIns.IsIxSeaAuvPortOk())
      {
        return;
      }

      // Position comes from the reprojected working-CRS observation, and the time of day comes
      // from the source observation's UTC time. Quality is fixed at Differential, geoidal
      // separation is empty, and the flag is always Valid. With OverrideAccuracy on, each of the
      // four accuracy fields uses the provider's configured value instead of the observation's
      // sigma or covariance.
      var telegram = new GpsAuvTelegram
      {
        TelegramId = telegramId,
        DataValidityTime = dataProvider.Geographic2DObservation.UtcTime.TimeOfDay,
        GpsQuality = GpsQuality.Differential,
        Latitude = dataProvider.InsWorkingCrsObservation.Latitude,
        Longitude = dataProvider.InsWorkingCrsObservation.Longitude,
        Altitude = dataProvider.ElevationObservation.Elevation,
        GeoidalSeparation = Length.Empty,
        LatStdDev = dataProvider.OverrideAccuracy ? dataProvider.LatitudeStdDev : dataProvider.Geographic2DObservation.SigmaLatitude,
        LonStdDev = dataProvider.OverrideAccuracy ? dataProvider.LongitudeStdDev : dataProvider.Geographic2DObservation.SigmaLongitude,
        AltStdDev = dataProvider.OverrideAccuracy ? dataProvider.ElevationStdDev : dataProvider.ElevationObservation.SigmaElevation,
        LatLonCovar = dataProvider.OverrideAccuracy ? dataProvider.LatLonCovariance : dataProvider.Geographic2DObservation.CovarianceLatLon,
        RealtimeLatency = dataProvider.Latency,
        ValidityFlag = ValidityFlag.Valid
      };

      var payload = telegram.FormatPayload();
      ixBlueIns.IxSeaAuvStrategy.WriteData(payload, 0, payload.Length, false);

      if (this.ixBlueIns.Config.DebugMode)
      {
        System.Diagnostics.Trace.WriteLine(telegram.ToString());
      }

      // The sigmas and covariance are read back from the telegram, so the published observation
      // carries the same accuracy that was sent. It is stamped with the source observation's
      // system time.
      gpsOutDataSource.Publish(new Geographic2DObservation(dataProvider.Geographic2DObservation.SystemTime,
                                                           dataProvider.InsWorkingCrsObservation.Geographic2D,
                                                           telegram.LatStdDev,
                                                           telegram.LonStdDev,
                                                           telegram.LatLonCovar));
      // Republishes the lat/lon covariance as a plain value in square metres.
      gpsCovarDataSource.Publish(new DoubleObservation(dataProvider.Geographic2DObservation.SystemTime,
                                                       telegram.LatLonCovar.SquareMetres));
    }

    /// <summary>
    /// Works like SendGps but adds the beacon code, and it has no quality or geoidal separation
    /// fields.
    /// </summary>
    private void SendUsbl(UsblDataProvider dataProvider)
    {
      if (!ixBlueIns.IsIxSeaAuvPortOk())
      {
        return;
      }

      var telegram = new UsblAuvTelegram
      {
        BeaconId = dataProvider.UsblBeacon.UsblSensor.Code,
        DataValidityTime = dataProvider.Geographic2DObservation.UtcTime.TimeOfDay,
        Latitude = dataProvider.InsWorkingCrsObservation.Latitude,
        Longitude = dataProvider.InsWorkingCrsObservation.Longitude,
        Altitude = dataProvider.ElevationObservation.Elevation,
        LatStdDev = dataProvider.OverrideAccuracy ? dataProvider.LatitudeStdDev : dataProvider.Geographic2DObservation.SigmaLatitude,
        LonStdDev = dataProvider.OverrideAccuracy ? dataProvider.LongitudeStdDev : dataProvider.Geographic2DObservation.SigmaLongitude,
        AltStdDev = dataProvider.OverrideAccuracy ? dataProvider.ElevationStdDev : dataProvider.ElevationObservation.SigmaElevation,
        LatLonCovar = dataProvider.OverrideAccuracy ? dataProvider.LatLonCovariance : dataProvider.Geographic2DObservation.CovarianceLatLon,
        RealtimeLatency = dataProvider.Latency,
        ValidityFlag = ValidityFlag.Valid
      };

      var payload = telegram.FormatPayload();
      ixBlueIns.IxSeaAuvStrategy.WriteData(payload, 0, payload.Length, false);

      if (this.ixBlueIns.Config.DebugMode)
      {
        System.Diagnostics.Trace.WriteLine(telegram.ToString());
      }


      // The telegram is already written by this point, so a provider with no matching pair is
      // still sent but nothing is published.
      var (geographic2DDataSource, doubleDataSource) = GetOutputDataSources(dataProvider);

      if (geographic2DDataSource != null && doubleDataSource != null)
      {
        geographic2DDataSource.Publish(new Geographic2DObservation(dataProvider.Geographic2DObservation.SystemTime,
                                                                   dataProvider.InsWorkingCrsObservation.Geographic2D,
                                                                   telegram.LatStdDev,
                                                                   telegram.LonStdDev,
                                                                   telegram.LatLonCovar));
        doubleDataSource.Publish(new DoubleObservation(dataProvider.Geographic2DObservation.SystemTime,
                                                         telegram.LatLonCovar.SquareMetres));
      }
    }

    /// <summary>
    /// Matches by reference against the three USBL providers; any other instance returns (null,
    /// null).
    /// </summary>
    private (DataSource<Geographic2DObservation> geographic2DDataSource, DataSource<DoubleObservation> doubleDataSource) GetOutputDataSources(UsblDataProvider dataProvider)
    {
      if (dataProvider == Usbl1DataProvider)
      {
        return (usbl1DataSource, usbl1CovarDataSource);
      }

      if (dataProvider == Usbl2DataProvider)
      {
        return (usbl2DataSource, usbl2CovarDataSource);
      }

      if (dataProvider == Usbl3DataProvider)
      {
        return (usbl3DataSource, usbl3CovarDataSource);
      }

      return (null, null);
    }
    
    /// <summary>
    /// Sends depth with its own sigma, or the configured value when OverrideAccuracy is on. It
    /// publishes the sent depth and, when the control port is open and auto mode is on, feeds the
    /// depth threshold logic.
    /// </summary>
    private void SendElevation(ElevationDataProvider dataProvider)
    {
      if (!ixBlueIns.IsIxSeaAuvPortOk())
      {
        return;
      }

      var telegram = new DepthAuvTelegram
      {
        DataValidityTime = dataProvider.ElevationObservation.UtcTime.TimeOfDay,
        Depth = dataProvider.ElevationObservation.Depth,
        DepthStdDev = dataProvider.OverrideAccuracy ? dataProvider.ElevationStdDev : dataProvider.ElevationObservation.SigmaElevation,
        RealtimeLatency = dataProvider.Latency,
        ValidityFlag = ValidityFlag.Valid
      };

      var payload = telegram.FormatPayload();
      ixBlueIns.IxSeaAuvStrategy.WriteData(payload, 0, payload.Length, false);

      if (this.ixBlueIns.Config.DebugMode)
      {
        System.Diagnostics.Trace.WriteLine(telegram.ToString());
      }

      // The output observation carries the depth and sigma taken from the telegram, stamped with
      // the source's system time.
      elevationOutDataSource.Publish(new ElevationObservation(dataProvider.ElevationObservation.SystemTime,
                                                              telegram.Depth,
                                                              telegram.DepthStdDev));
      if (ixBlueIns.IsControlPortOpen() && ixBlueIns.AutoModeEnabled)
      {
        // The one-sigma value is scaled by K_1D_95 to a one-dimensional 95% confidence value. For
        // example, a 0.5 m deviation becomes 0.5 m times K_1D_95.
        var sigma = (dataProvider.OverrideAccuracy ? dataProvider.ElevationStdDev : dataProvider.ElevationObservation.SigmaElevation).Multiply(ConfidenceLevels.K_1D_95);
        // The async update is started and not awaited, so this send returns without waiting for
        // it.
        ixBlueIns.UpdatePositionSourceFromThresholdAsync(dataProvider.ElevationObservation.Depth, sigma);
      }
    }

    #endregion

    #region fields
    
    /// <summary>
    /// Null until OnLoaded and again after StopUtcOutputTimer clears it.
    /// </summary>
    private Timer utcOutputTimer;
    /// <summary>
    /// Created in OnLoaded and completed in Unload; until it is created, TriggerSend drops its
    /// tokens.
    /// </summary>
    private BlockingCollection<string> queue;

    /// <summary>
    /// Each flag is set by its provider handler or the timer and cleared by the consumer once its
    /// send has run.
    /// </summary>
    private bool sendGps1;
    private bool sendUsbl1;
    private bool sendUsbl2;
    private bool sendUsbl3;
    private bool sendUtc;
    private bool sendElevation;

    /// <summary>
    /// Shared with the four position providers and replaced by UpdateReprojector.
    /// </summary>
    private IReprojector reprojector;

    #endregion
  }
}
