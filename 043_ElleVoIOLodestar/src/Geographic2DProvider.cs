/*
 * Forwards 2D geographic positions from a chosen real-time data source through
 * NewDeviceCrsObservation, converted into the device CRS and with latency and accuracy applied
 * from configuration. The data source is chosen by UpdateConfig, which Initialize calls with the
 * current Config, so settings read by FromXElement take effect only after Initialize. For each
 * position, OnGeographic2DObservation drops null or invalid input and any position outside the
 * working geographic 2D CRS, reprojects the rest through the injected reprojector when the device
 * CRS differs, fills in sigmas, subtracts latency and raises the event. Cleanup disposes the
 * observer.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.IO.Lodestar.Models;
using ElleVo.NavViewCore.Observations.Events;
using System.Xml.Linq;

namespace ElleVo.IO.Lodestar
{
    internal class Geographic2DProvider : OutputDataProvider
    {
        private readonly ElleVo.NavViewCore.Observations.ObservationObserverEx<ElleVo.NavViewCore.Observations.Geographic2DObservation> geographic2DObserver;
        /// <summary>
        /// Supplies the device CRS code and the working-to-device reprojector consulted for each
        /// observation.
        /// </summary>
        private readonly IReprojectObservations reprojectorProvider;
        
        public Geographic2DProvider(IReprojectObservations reprojectorProvider)
        {
            this.reprojectorProvider = reprojectorProvider;
            Config = new Geographic2DProviderConfig();
            geographic2DObserver = new NavViewCore.Observations.ObservationObserverEx<NavViewCore.Observations.Geographic2DObservation>(OnGeographic2DObservation);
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
        /// Reads the settings from the "Config" child that ToXElement writes, or from the given
        /// element itself when that child is absent.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;
            Config.FromXElement(element.Element("Config") ?? element);
        }

        public Geographic2DProviderConfig Config { get; private set; }

        public event EventHandler<ObservationEventArgs<ElleVo.NavViewCore.Observations.Geographic2DObservation>> NewDeviceCrsObservation;

        private void OnGeographic2DObservation(object sender, ElleVo.NavViewCore.Observations.Geographic2DObservation observation)
        {
            if (observation == null)
                return;

            if (!observation.Geographic2D.IsValid)
                return;

            Geographic2D forwardedObsLocation = observation.Geographic2D;

            //Only converts Geographic2D, other projections can accept Projected Coords...
            if (observation.Geographic2D.CrsCode != Geodesy.Instance.Working.Geog2DCrsCode)
                return;

            // Only positions already in the working CRS reach this point; they pass through
            // unchanged when that CRS is also the device CRS.
            if (observation.Geographic2D.CrsCode != reprojectorProvider.DeviceCrs)
            {
                // The cast requires the reprojector to return a Geographic2D; any other result
                // type throws InvalidCastException.
                forwardedObsLocation = (Geographic2D)reprojectorProvider.ReprojectorWorkingToDevice.Reproject(observation.Geographic2D);
            }
            var forwardedSigmaLatitude = observation.SigmaLatitude;
            var forwardedSigmaLongitude = observation.SigmaLongitude;

            // Latitude and longitude sigmas are replaced independently: with OverrideAccuracy
            // false, a valid latitude sigma and an invalid longitude sigma, only longitude takes
            // PositionStdDev.
            if (Config.OverrideAccuracy || !forwardedSigmaLatitude.IsValid)
            {
                forwardedSigmaLatitude = Config.PositionStdDev;
            }

            if (Config.OverrideAccuracy || !forwardedSigmaLongitude.IsValid)
            {
                forwardedSigmaLongitude = Config.PositionStdDev;
            }

            // The timestamp moves back by Latency, so 10.5 s with a 0.2 s latency becomes 10.3 s.
            var forwardedObs = new NavViewCore.Observations.Geographic2DObservation((observation.SystemTime - Config.Latency), forwardedObsLocation, forwardedSigmaLatitude, forwardedSigmaLongitude);
            NewDeviceCrsObservation?.Invoke(this, (ObservationEventArgs<ElleVo.NavViewCore.Observations.Geographic2DObservation>)forwardedObs);
        }

        public void UpdateConfig(Geographic2DProviderConfig config)
        {
            if (config == null)
                return;

            // Keeps the caller's object by reference rather than copying it.
            this.Config = config;

            geographic2DObserver.DataSource = NavViewCore.Observations.RealTimeObservationService.FindDataSource<ElleVo.NavViewCore.Observations.Geographic2DObservation>(config.Geographic2DDataSourceId);
        }

        public override void Initialize()
        {
            try
            {
                // Any exception from the data source lookup is swallowed, leaving the new Config
                // in place and the observer's DataSource unchanged.
                UpdateConfig(Config);
            }
            catch
            {
            }
        }

        public override void Cleanup()
        {
            geographic2DObserver.Dispose();
        }

    }
}
