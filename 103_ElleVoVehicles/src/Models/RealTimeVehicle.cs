/*
 * Drives a vehicle from a live body-state data source. The XML constructor stores the source id
 * and the additional-data settings. OnLoaded then resolves the source and starts three workers: a
 * one-second timer, a channel reader task and a periodic processing loop. The reader applies
 * streamed 2D positions, and the loop pulls fresh observations when the stream has gone quiet;
 * both end in UpdateState, which publishes new valid observations and updates the rigid body
 * state, guidance body and offsets. A lock guards the AdditionalData dictionary that the timer and
 * the key rebuild share. Unload stops all of this and expects OnLoaded to have run.
 */
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Framework.Framework;
using ElleVo.NavViewCore.Observations;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Math = System.Math;


namespace ElleVo.Vehicles.Models;

public class RealTimeVehicle : Vehicle
{
    #region Constants

    /// <summary>
    /// Bounds, in updates per second, that the MaxUpdateRate setter clamps to; 10 allows at most
    /// ten updates a second.
    /// </summary>
    internal static double MaxUpdateRateMin = 0.01;
    internal static double MaxUpdateRateMax = 10;
    /// <summary>
    /// Bounds applied by the MaxObservationAge setter to how old a looked-up observation may be.
    /// </summary>
    internal static TimeSpan MaxObservationAgeMin = TimeSpan.FromSeconds(1);
    internal static TimeSpan MaxObservationAgeMax = TimeSpan.FromMinutes(60);
    /// <summary>
    /// Floor for the processing loop interval, so the pull fallback runs at most once a second.
    /// </summary>
    private static TimeSpan minimumUnsolicitedTimeSpan = TimeSpan.FromSeconds(1.0);

    private static bool DefaultAllowEditingCalculation = true;

    #endregion
    #region Private variables

    /// <summary>
    /// Fires every second to copy formatter strings into AdditionalData; created in OnLoaded and
    /// disposed in Unload.
    /// </summary>
    private System.Threading.Timer dictionaryUpdateTimer;
    /// <summary>
    /// Keeps the timer's value writes apart from the key rebuild in UpdateAdditionalDataKeys.
    /// </summary>
    private object locker;

    private readonly AsyncProcessingLoop _processingLoop;
    /// <summary>
    /// Bounded channel of streamed 2D positions; it stays null when no data source resolves, and
    /// ExecuteAsync then just polls.
    /// </summary>
    private DataSourceChannel<Geographic2DObservation> geo2DDataSourceChannel;

    private double _maxUpdateRate = 1;
    /// <summary>
    /// Derived from _maxUpdateRate; it is also the minimum spacing between streamed positions that
    /// ExecuteAsync applies.
    /// </summary>
    private TimeSpan _minUpdateInterval = TimeSpan.FromSeconds(1.0);
    private TimeSpan _maxObservationAge = TimeSpan.FromSeconds(60);

    private CancellationTokenSource _cts;

    /// <summary>
    /// Raw AdditionalData XML, held until OnLoaded configures the monitor from it.
    /// </summary>
    private XElement monitorElement;

    /// <summary>
    /// Read from XML here and only resolved to CrpPositionDataSource in OnLoaded.
    /// </summary>
    private Guid crpPositionDataSourceId = Guid.Empty;

  
    /// <summary>
    /// 0 when idle and 1 while UpdateState runs; set and cleared with Interlocked.
    /// </summary>
    private int _isUpdating;

    #endregion
    #region Constructors

    public RealTimeVehicle(Guid id, IFileSyncService fileSyncService) : base(id, fileSyncService)
    {
        AllowEditingCalculation = DefaultAllowEditingCalculation;
        AdditionalDataMonitor = new DataMonitor();
        locker = new object();

        // Starts at the one-second floor; the XML constructor instead gets its interval through
        // the MaxUpdateRate setter.
        _processingLoop = new AsyncProcessingLoop()
        {
            Interval = minimumUnsolicitedTimeSpan
        };
    }

    public RealTimeVehicle(XElement element, IFileSyncService fileSyncService)
        : base(element, fileSyncService)
    {
        locker = new object();

        _processingLoop = new AsyncProcessingLoop();

        // This line always assigns, so the setter runs and sets the loop interval even when the
        // element is missing; the fallback is the current rate of 1.
        MaxUpdateRate = element.Element(nameof(MaxUpdateRate)) is { } updateElement ? (double)updateElement : MaxUpdateRate;
        MaxObservationAge = element.Element(nameof(MaxObservationAge)) is { } ageElement ? (TimeSpan)ageElement : MaxObservationAge;
        AllowEditingCalculation = DefaultAllowEditingCalculation;
        AdditionalDataMonitor = new DataMonitor();
        monitorElement = element.Element("AdditionalData");

        // Reads the same BodyDataSource/Item layout that ToXElement writes, so a saved vehicle
        // reloads its source id; any missing level gives Guid.Empty.
        crpPositionDataSourceId = element.Element("BodyDataSource")?.Element("Item")?.Attribute("Id") is { } idElement ? (Guid)idElement : Guid.Empty;
    }

    #endregion
    #region XML Methods

    public override XElement ToXElement(XName name)
    {
        XElement element = base.ToXElement(name);

        element.Add(new XElement(nameof(MaxUpdateRate), MaxUpdateRate));

        element.Add(new XElement(nameof(MaxObservationAge), MaxObservationAge));

        // Written only when a source was resolved, so a vehicle whose id did not resolve is saved
        // without it.
        if (CrpPositionDataSource is not null)
        {
            element.Add(new XElement("BodyDataSource",
                new XElement("Item",
                    new XAttribute("Id", CrpPositionDataSource.Id),
                    new XAttribute("Name", CrpPositionDataSource.FullName)
                )));
        }

        if (AdditionalDataMonitor is not null)
        {
            element.Add(AdditionalDataMonitor.ToXElement("AdditionalData"));
        }


        return element;
    }

    #endregion
    #region Private Properties


    internal bool AllowEditingCalculation { get; set; }

    #endregion
    #region Public Properties

    public BodyStateDataSource CrpPositionDataSource { get;internal set; }

    public double MaxUpdateRate
    {
        get => _maxUpdateRate;
        internal set
        {
            // Clamp to limits and store
            _maxUpdateRate = MathHelpers.Clamp(value, MaxUpdateRateMin, MaxUpdateRateMax);

            // determine interval
            _minUpdateInterval = TimeSpan.FromSeconds(1 / _maxUpdateRate);

            // The loop interval is twice the minimum update interval, with a floor of one second.
            // Example: rate 10 gives 0.1 s, doubled to 0.2 s and raised to 1 s; rate 0.25 gives 4
            // s and a loop interval of 8 s.
            var interval = TimeSpan.FromTicks(_minUpdateInterval.Ticks * 2);
            if (interval < minimumUnsolicitedTimeSpan)
            {
                interval = minimumUnsolicitedTimeSpan;
            }
            _processingLoop.Interval = interval;
        }
    }

    public TimeSpan MaxObservationAge
    {
        get => _maxObservationAge;
        internal set => _maxObservationAge = MathHelpers.Clamp(value, MaxObservationAgeMin, MaxObservationAgeMax);
    }

    public DataMonitor AdditionalDataMonitor { get; protected set; }
    
    #endregion
    #region Public Methods

    public override void OnLoaded()
    {
        base.OnLoaded();
     

        // A zero id means no source was saved; the channel then stays null.
        if (crpPositionDataSourceId != Guid.Empty)
        {
            CrpPositionDataSource = RealTimeObservationService.FindBodyStateDataSource(crpPositionDataSourceId);

            if (CrpPositionDataSource is not null)
            {
                geo2DDataSourceChannel =
                    DataSourceChannel<Geographic2DObservation>.CreateBounded(CrpPositionDataSource.Geo2DDataSource, 5);
            }

        }

        if (monitorElement != null)
        {
            // A malformed monitor element is traced and ignored; the monitor is still initialized
            // and its keys are built below.
            try
            {
                AdditionalDataMonitor.FromXElement(monitorElement);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
        }
      
        AdditionalDataMonitor.Initialize();
        UpdateAdditionalDataKeys();

        // Due time 0 and period 1000 ms: the first run is immediate, then one every second on a
        // thread-pool thread, hence the lock in UpdateData.
        dictionaryUpdateTimer = new System.Threading.Timer(
            t => 
            {
                UpdateData();
            },
            null,
            0,
            1000);

        AdditionalDataMonitor.ConfigChanged += AdditionalDataChanged;

        // The token is read by ExecuteAsync and is cancelled first in Unload.
        _cts = new CancellationTokenSource();

        Task.Run(() =>
        {
            return ExecuteAsync(_cts.Token);
        });

        // Runs ObservationUpdateLoop every Interval as a fallback alongside the streaming reader.
        _processingLoop.Start(ObservationUpdateLoop);

    }

    /// <summary>
    /// Drains the channel and applies each position spaced at least _minUpdateInterval from the
    /// last stored one, then waits for more. With no channel it sleeps for that interval and checks
    /// again.
    /// </summary>
    private async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                if(geo2DDataSourceChannel is null)
                {
                    await Task.Delay(_minUpdateInterval, stoppingToken);
                    continue;
                }

                while (geo2DDataSourceChannel.Reader.TryRead(out var observation))
                {
                    // Example: with a 1 s interval and the last stored position at 10.0 s, a
                    // position at 10.4 s is skipped and one at 11.0 s is applied; the absolute
                    // value makes earlier times count the same way.
                    if (Math.Abs((observation.SystemTime - (rigidBodyState.Geographic2DObservation?.SystemTime ?? TimeSpan.Zero)).Ticks) >= _minUpdateInterval.Ticks)
                    {
                        UpdateState(observation);
                    }
                }

                // Wait for a new observation
                await geo2DDataSourceChannel.Reader.WaitToReadAsync(stoppingToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Cancellation from Unload ends the loop; any other exception is ignored and the
                // loop goes on.
                break;
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Both the reader task and the processing loop call this. A call that arrives while another is
    /// running returns at once and is dropped, not queued.
    /// </summary>
    private void UpdateState(Geographic2DObservation geographic2DObservation)
    {
        if (CrpPositionDataSource is null)
        {
            return;
        }

        if (Interlocked.CompareExchange(ref _isUpdating, 1, 0) != 0)
        {
            return;
        }

        try
        {

            // A null argument means a pull from the loop: the current time is used, and the 2D
            // position is looked up no older than MaxObservationAge.
            var systemTime = geographic2DObservation?.SystemTime ?? TimeController.SystemNow;

            geographic2DObservation ??=
                CrpPositionDataSource.Geo2DDataSource.GetObservation(systemTime, MaxObservationAge);

            var elevationObservation = CrpPositionDataSource.ElevationDataSource.GetObservation(systemTime, MaxObservationAge);

            var headingObservation = CrpPositionDataSource.HeadingDataSource.GetObservation(systemTime, MaxObservationAge);
            // Each channel is published only if its SystemTime differs from the one already stored
            // and its values are valid, so repeated lookups of the same sample are not published
            // again.
            if (headingObservation is not null && headingObservation.SystemTime != rigidBodyState.HeadingSystemTime)
            {
                if (headingObservation.Heading.IsValid)
                {
                    dataSource.PublishObservation(headingObservation);
                }
            }

            var pitchRollObservation = CrpPositionDataSource.PitchRollDataSource.GetObservation(systemTime, MaxObservationAge);
            if (pitchRollObservation is not null && pitchRollObservation.SystemTime != rigidBodyState.PitchRollSystemTime)
            {
                if (pitchRollObservation.Pitch.IsValid && pitchRollObservation.Roll.IsValid)
                {
                    dataSource.PublishObservation(pitchRollObservation);
                }
            }

            if (elevationObservation is not null && elevationObservation.SystemTime != rigidBodyState.ElevationSystemTime)
            {
                if (elevationObservation.Elevation.IsValid)
                {
                    dataSource.PublishObservation(elevationObservation);
                }
            }

            var linearVelocityObservation = CrpPositionDataSource.LinearVelocityDataSource.GetObservation(systemTime, MaxObservationAge);
            if (linearVelocityObservation is not null && linearVelocityObservation.SystemTime != rigidBodyState.LinearVelocitySystemTime)
            {
                if (linearVelocityObservation.XVelocity.IsValid && linearVelocityObservation.YVelocity.IsValid && linearVelocityObservation.ZVelocity.IsValid)
                {
                    dataSource.PublishObservation(linearVelocityObservation);
                }
            }

            var angularVelocityObservation = CrpPositionDataSource.AngularVelocityDataSource.GetObservation(systemTime, MaxObservationAge);
            if (angularVelocityObservation is not null && angularVelocityObservation.SystemTime != rigidBodyState.AngularVelocitySystemTime)
            {
                if (angularVelocityObservation.PitchVelocity.IsValid && angularVelocityObservation.RollVelocity.IsValid && angularVelocityObservation.HeadingVelocity.IsValid)
                {
                    dataSource.PublishObservation(angularVelocityObservation);
                }
            }

            if (geographic2DObservation is not null && geographic2DObservation.SystemTime != rigidBodyState.Geographic2DSystemTime && geographic2DObservation.Geographic2D.IsValid)
            {
                dataSource.PublishObservation(geographic2DObservation);
            }

            // All six lookups are stored after publishing, invalid ones included, and then the
            // guidance body and offsets are derived from the state.
            rigidBodyState.WithHeadingObservation(headingObservation);
            rigidBodyState.WithPitchRollObservation(pitchRollObservation);
            rigidBodyState.WithGeographic2DObservation(geographic2DObservation);
            rigidBodyState.WithElevationObservation(elevationObservation);
            rigidBodyState.WithLinearVelocityObservation(linearVelocityObservation);
            rigidBodyState.WithAngularVelocityObservation(angularVelocityObservation);

            GuidanceBody.UpdateFromBodyState(rigidBodyState);

            UpdateOffsetLocations(rigidBodyState);

            OnStateUpdated();
        }
        catch (Exception)
        {
        }
        finally
        {
            // Cleared in finally so that an exception cannot lock out later updates.
            Interlocked.Exchange(ref _isUpdating, 0);
        }
    }

    /// <summary>
    /// Skips the pull while the last stored position is younger than the loop interval. Example:
    /// with a 2 s interval, a position 0.5 s old means a skip, and one 3 s old means
    /// UpdateState(null).
    /// </summary>
    private Task ObservationUpdateLoop()
    {
        var timeDelta = TimeController.SystemNow - (rigidBodyState.Geographic2DObservation?.SystemTime ?? TimeSpan.Zero);
       
        if (Math.Abs(timeDelta.Ticks) < _processingLoop.Interval.Ticks)
        {
            return Task.CompletedTask;
        }

        UpdateState(null);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Stops the reader and the loop before disposing the channel and calling base.Unload; the
    /// timer must exist, so OnLoaded has to come first.
    /// </summary>
    public override void Unload()
    {
        _cts?.Cancel();

        _processingLoop.Stop();

        geo2DDataSourceChannel?.Dispose();

        base.Unload();
        
        dictionaryUpdateTimer.Dispose();
        dictionaryUpdateTimer = null;

        AdditionalDataMonitor.ConfigChanged -= AdditionalDataChanged;

        AdditionalDataMonitor.Cleanup();

    }

    private void AdditionalDataChanged(object sender, EventArgs e)
    {
        UpdateAdditionalDataKeys();
    }

    /// <summary>
    /// Rebuilds the keys from the monitor's source items with empty values; the timer fills in real
    /// values on its next tick, up to a second later.
    /// </summary>
    private void UpdateAdditionalDataKeys()
    {
        lock(locker)
        {
            AdditionalData.Clear();

            foreach (var item in AdditionalDataMonitor.SourceItems)
            {
                AdditionalData.Add(item.Key, string.Empty);
            }

            NotifyDataKeysChanged();

        }
    }

    /// <summary>
    /// Only refreshes keys already present; source items added since the last rebuild wait for
    /// UpdateAdditionalDataKeys.
    /// </summary>
    private void UpdateData()
    {
        lock (locker)
        {
            foreach (var item in AdditionalDataMonitor.SourceItems)
            {
                var key = item.Key;
                if(AdditionalData.ContainsKey(key))
                {
                    AdditionalData[key] = item.Value.Formatter.CurrentString;
                }
            }
        }
    }

    #endregion


  
}
