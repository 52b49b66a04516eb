/*
 * Forwards elevation observations from a chosen real-time data source through the NewObservation
 * event, re-stamped and with an accuracy filled in from configuration. Settings come from
 * FromXElement or UpdateConfig, but the data source is looked up only in UpdateConfig, which
 * Initialize calls with the current Config, so settings loaded from XML take effect on Initialize.
 * For each incoming item the observer calls OnElevationObservation, which drops null or invalid
 * elevations before building the forwarded copy. Cleanup disposes the observer.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.Events;
using System.Xml.Linq;

namespace ElleVo.IO.Lodestar
{
    internal class ElevationProvider : OutputDataProvider
    {
        private readonly ElleVo.NavViewCore.Observations.ObservationObserverEx<ElleVo.NavViewCore.Observations.ElevationObservation> elevationObserver;

        public ElevationProvider()
        {
            Config = new ElevationProviderConfig();
            // The observer has no data source until UpdateConfig assigns one, so nothing arrives
            // before Initialize or UpdateConfig runs.
            elevationObserver = new NavViewCore.Observations.ObservationObserverEx<NavViewCore.Observations.ElevationObservation>(OnElevationObservation);
        }

        public override XElement ToXElement(XName name)
        {
            return new XElement(name, new object[]
            {
                new XAttribute("Version", "1.0"),
                Config.ToXElement("Config")
            });
        }

        /// <summary>
        /// Reads the settings from the "Config" child written by ToXElement, or from the given
        /// element itself when that child is absent.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;
            Config.FromXElement(element.Element("Config") ?? element);
        }

        public ElevationProviderConfig Config { get; private set; }

        public event EventHandler<ObservationEventArgs<ElleVo.NavViewCore.Observations.ElevationObservation>> NewObservation;

        private void OnElevationObservation(object sender, ElleVo.NavViewCore.Observations.ElevationObservation observation)
        {
            if (observation == null)
                return;

            if (!observation.Elevation.IsValid)
                return;

            var forwardedSigmaElevation = observation.SigmaElevation;
            
            // With OverrideAccuracy false and a valid incoming sigma, that sigma is kept;
            // otherwise the configured ElevationStdDev, 3 m by default, is used.
            if (Config.OverrideAccuracy || !forwardedSigmaElevation.IsValid)
            {
                forwardedSigmaElevation = Config.ElevationStdDev;
            }
            
            // Latency moves the timestamp back: a SystemTime of 10.5 s with a Latency of 0.2 s
            // gives 10.3 s.
            var newObsTime = observation.SystemTime - Config.Latency;
            var forwardedObs = new NavViewCore.Observations.ElevationObservation(newObsTime, observation.Elevation, forwardedSigmaElevation);
            NewObservation?.Invoke(this, (ObservationEventArgs<ElleVo.NavViewCore.Observations.ElevationObservation>)forwardedObs);

        }

        public void UpdateConfig(ElevationProviderConfig config)
        {
            if (config == null)
                return;

            // Stores the caller's object itself, so later changes made through that reference are
            // seen here.
            this.Config = config;

            elevationObserver.DataSource = NavViewCore.Observations.RealTimeObservationService.FindDataSource<ElleVo.NavViewCore.Observations.ElevationObservation>(config.ElevationDataSourceId);
        }

        public override void Initialize()
        {
            try
            {
                // An exception from the lookup is swallowed; Config has already been replaced and
                // the observer's DataSource keeps its previous value.
                UpdateConfig(Config);
            }
            catch
            {
            }
        }

        public override void Cleanup()
        {
            elevationObserver.Dispose();
        }
    }
}
