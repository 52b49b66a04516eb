/*
 * Chooses between two 2D position streams by elevation and republishes the chosen positions on a
 * timer. Each arriving observation, from source A or B, recompares the current elevation with the
 * configured threshold and keeps the observation as the latest only when its stream is the one
 * selected: A at or above the threshold, B below. The timer takes the latest observation and
 * clears it, so each is published at most once and a tick with nothing new publishes nothing.
 * OnLoaded applies the config, which sets the 500 ms interval, before starting the timer;
 * OnUnloaded stops it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Xml.Linq;

using ElleVo.Calculations.ViewModels;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;


namespace ElleVo.Calculations.Models
{
    public class ThresholdCalculation : Calculation
    {
        private readonly ObservationObserverEx<Geographic2DObservation> geoObsA;
        private readonly ObservationObserverEx<Geographic2DObservation> geoObsB;
        private readonly ObservationDataProviderEx<ElevationObservation, Length> elevationProvider;
        private readonly DataSource<Geographic2DObservation> geographicDataSource;
        private Geographic2DObservation latestObs;
        /// <summary>
        /// Shared by both callbacks and rewritten by each of them; it only decides whether the
        /// observation just received is kept.
        /// </summary>
        private bool useA = false;
        private Timer updateTimer;
        private int hasNewData = 0;
        private TimeSpan updateInterval;

        public static string CalculationType
        {
            get { return "Threshold"; }
        }

        public ThresholdCalculation(Guid id)
            : base(id)
        {
            viewModelFactory = new ConfigThresholdCalcViewModelFactory(this);

            // The observers and elevation provider below are built from this default config;
            // configured source ids are bound later in ApplyConfig.
            Config = new ThresholdCalculationConfig(id);
            dataSource = DataSourceFactory.Create(this);
            geographicDataSource = dataSource.AddChild<Geographic2DObservation>("OutputGeo2D");


            geoObsA = new ObservationObserverEx<Geographic2DObservation>(ObsAReceived);
            geoObsB = new ObservationObserverEx<Geographic2DObservation>(ObsBReceived);

            elevationProvider = new ObservationDataProviderEx<ElevationObservation, Length>(
                Config.ElevationConfig, o => o.Elevation, Length.Invalid);

        }

        public ThresholdCalculation(XElement element)
            : this((Guid)element.Element("Id"))
        {
            Config.FromXElement(element);
        }

        public ThresholdCalculationConfig Config { get; private set; }

        /// <summary>
        /// Rebinds both position observers and the elevation provider to the new config. The
        /// interval field is set directly rather than through UpdateInterval, so the timer is not
        /// restarted here.
        /// </summary>
        public void ApplyConfig(ThresholdCalculationConfig config)
        {
            Config = config;
            Name = config.Name;
            Description = config.Description;
            geoObsA.UpdateSource(Config.OutputPositionSourceAId);
            geoObsB.UpdateSource(Config.OutputPositionSourceBId);
            elevationProvider.UpdateConfig(Config.ElevationConfig);
            updateInterval = TimeSpan.FromMilliseconds(500);

        }

        private void ObsAReceived(Object arg1, Geographic2DObservation arg2)
        {
            // With a threshold of 100 and elevation 120, observations from A are kept and those
            // from B dropped; at elevation 80 the reverse.
            this.useA = elevationProvider.GetObsValue() >= Config.ElevationThreshold;
            if (this.useA)
            {
                Interlocked.Exchange(ref this.latestObs, arg2);
            }
        }
        private void ObsBReceived(Object arg1, Geographic2DObservation arg2)
        {
            this.useA = elevationProvider.GetObsValue() >= Config.ElevationThreshold;
            if (!this.useA)
            {
                Interlocked.Exchange(ref this.latestObs, arg2);
            }
        }

        private void StartTimer()
        {
            StopTimer();
            updateTimer = new Timer(TimerTick, null, UpdateInterval, UpdateInterval);
        }

        private void StopTimer()
        {
            // Exchange clears the field and returns the old timer in one step, so concurrent calls
            // dispose it only once.
            var localTimer = Interlocked.Exchange(ref updateTimer, null);
            if (localTimer != null)
            {
                localTimer.Dispose();
            }
        }

        private void TimerTick(object state)
        {
            try
            {
                // Taking and clearing in one step means an observation stored during the tick
                // waits for the next tick instead of being lost or published twice.
                var o = Interlocked.Exchange(ref latestObs, null);

                if (o != null)
                {
                    // With override on and a valid custom accuracy, the position is republished
                    // with that accuracy in both accuracy arguments and a zero area; otherwise the
                    // observation goes out unchanged.
                    if (Config.OverrideAccuracy)
                    {
                        if (Config.CustomAccuracy.IsValid)
                        {
                            var newObs = new Geographic2DObservation(o.SystemTime, o.Geographic2D, Config.CustomAccuracy,
                                Config.CustomAccuracy, Area.Zero);
                            geographicDataSource.Publish(newObs);
                            return;
                        }
                    }
                    geographicDataSource.Publish(o);
                }

            }
            catch (Exception e)
            {
                // Errors are traced and the tick ends; the timer keeps firing.
                System.Diagnostics.Trace.WriteLine("Error in threshold calc", e.Message);
            }
        }

        public TimeSpan UpdateInterval
        {
            get { return updateInterval; }
            set
            {
                if (updateInterval != value)
                {
                    StopTimer();
                    updateInterval = value;
                    StartTimer();
                }
            }
        }

        public override XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public override void Load()
        {
        }

        public override void OnLoaded()
        {
            this.ApplyConfig(Config);
            StartTimer();
        }

        public override void Unload()
        {
        }

        public override void OnUnloaded()
        {
            StopTimer();
        }
    }
}
