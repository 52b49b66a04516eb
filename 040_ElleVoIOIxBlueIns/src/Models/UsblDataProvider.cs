/*
 * Feeds fixes from a beacon's USBL sensor into an INS output, holding the latest horizontal fix, a
 * copy reprojected into the INS working CRS and the latest elevation, together with latency and
 * accuracy settings. FromXElement stores the element and reads the settings, but the beacon is
 * resolved only later in OnLoaded through the IoC beacon service, which attaches the observers
 * that OnLoaded then loads. Each horizontal observation raises Updated; elevation observations are
 * only stored.
 */
using Caliburn.Micro;
using ElleVo.Acoustics;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using Area = ElleVo.Common.Units.Area;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.IO.IxBlueIns.Models
{
    public class UsblDataProvider : OutputDataProvider
    {
        /// <summary>
        /// Bounds in the unit types: latency 0 to 2 s, standard deviation 1 cm to 100 m, covariance
        /// 0 to 1000 m².
        /// </summary>
        public static TimeSpan MinLatency = TimeSpan.Zero;
        public static TimeSpan MaxLatency = TimeSpan.FromSeconds(2.0);
        public static Length MinStdDev = Length.FromMetres(0.01);
        public static Length MaxStdDev = Length.FromMetres(100.0);
        public static Area MinCovariance = Area.Zero;
        public static Area MaxCovariance = Area.FromSquareMetres(1000.0);

        private Beacon usblBeacon;

        /// <summary>
        /// Kept so OnLoaded can look up the beacon after FromXElement has run.
        /// </summary>
        private XElement configElement;

        private ObservationObserver<Geographic2DObservation> geographic2DObserver;

        private ObservationObserver<ElevationObservation> elevationObserver;

        private IReprojector reprojector;

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler<EventArgs> Updated = (e, i) => { };

        /// <summary>
        /// Defaults are zero latency, 10 m standard deviations and 100 m² covariance, which is 10 m
        /// times 10 m; OverrideAccuracy starts false.
        /// </summary>
        public UsblDataProvider(IReprojector reprojector)
        {
            this.reprojector = reprojector;
            Latency = TimeSpan.FromSeconds(0.0);
            LatitudeStdDev = Length.FromMetres(10.0);
            LongitudeStdDev = Length.FromMetres(10.0);
            LatLonCovariance = Area.FromSquareMetres(100.0);
            ElevationStdDev = Length.FromMetres(10.0);
        }

        public override XElement ToXElement(XName name)
        {
            XElement xElement = new XElement(name, new XAttribute("Version", "1.0"));
            // With no beacon the UsblBeacon child is omitted, so a later OnLoaded leaves the
            // beacon unset.
            if (usblBeacon != null)
            {
                xElement.Add(usblBeacon.ToIdXElement("UsblBeacon"));
            }
            xElement.Add(new XElement("Latency", Latency));
            xElement.Add(new XElement("OverrideAccuracy", OverrideAccuracy));
            xElement.Add(LatitudeStdDev.ToXElement("LatitudeStdDev"));
            xElement.Add(LongitudeStdDev.ToXElement("LongitudeStdDev"));
            xElement.Add(LatLonCovariance.ToXElement("LatLonCovariance"));
            xElement.Add(ElevationStdDev.ToXElement("ElevationStdDev"));
            return xElement;
        }

        public override void FromXElement(XElement element)
        {
            // A null element leaves every setting and the stored element unchanged.
            if (element == null)
            {
                return;
            }
            configElement = element;
            // Each read passes the current value as the default argument, so the constructor
            // defaults are the fallback for each setting.
            Latency = element.Element("Latency").GetValueOrDefault(Latency);
            OverrideAccuracy = element.Element("OverrideAccuracy").GetValueOrDefault(OverrideAccuracy);
            LatitudeStdDev = element.Element("LatitudeStdDev").GetValueOrDefault(LatitudeStdDev);
            LongitudeStdDev = element.Element("LongitudeStdDev").GetValueOrDefault(LongitudeStdDev);
            LatLonCovariance = element.Element("LatLonCovariance").GetValueOrDefault(LatLonCovariance);
            ElevationStdDev = element.Element("ElevationStdDev").GetValueOrDefault(ElevationStdDev);
        }

        public Beacon UsblBeacon
        {
            get
            {
                return usblBeacon;
            }
            set
            {
                // Assigning the same beacon again does nothing, so observers are not
                // re-subscribed.
                if (usblBeacon != value)
                {
                    // Passing null detaches the old beacon's observers before the field is
                    // switched.
                    ObservationObserver.Update(ref geographic2DObserver, null, OnGeographic2DObservation);
                    ObservationObserver.Update(ref elevationObserver, null, OnElevationObservation);
                    usblBeacon = value;
                    // A beacon without a USBL sensor leaves both observers detached, so no
                    // observations arrive.
                    if (usblBeacon != null && usblBeacon.HasUsblSensor)
                    {
                        ObservationObserver.Update(ref geographic2DObserver, usblBeacon.UsblSensor.Geographic2DDataSource, OnGeographic2DObservation);
                        ObservationObserver.Update(ref elevationObserver, usblBeacon.UsblSensor.ElevationDataSource, OnElevationObservation);
                    }
                }
            }
        }

        public Geographic2DObservation Geographic2DObservation { get; private set; }

        public Geographic2DObservation InsWorkingCrsObservation { get; private set; }

        public ElevationObservation ElevationObservation { get; private set; }

        public TimeSpan Latency { get; set; }

        public bool OverrideAccuracy { get; set; }

        public Length LatitudeStdDev { get; set; }

        public Length LongitudeStdDev { get; set; }

        public Area LatLonCovariance { get; set; }

        public Length ElevationStdDev { get; set; }

        private void OnGeographic2DObservation(object sender, Geographic2DObservation observation)
        {
            // A null observation clears this property but leaves InsWorkingCrsObservation at its
            // last value, and Updated is still raised.
            Geographic2DObservation = observation;
            if (observation != null)
            {
                // The reprojected point keeps the source observation's system time.
                Geographic2D coordinate = (Geographic2D)(object)reprojector.Reproject(observation.Geographic2D);
                InsWorkingCrsObservation = new Geographic2DObservation(observation.SystemTime, coordinate);
            }

            Updated(this, EventArgs.Empty);
        }

        private void OnElevationObservation(object sender, ElevationObservation observation)
        {
            ElevationObservation = observation;
        }

        public override void OnLoaded()
        {
            // Needs FromXElement to have stored an element with a UsblBeacon child; otherwise only
            // observers already attached are loaded.
            if (configElement != null && configElement.Element("UsblBeacon") != null)
            {
                IBeaconService service = IoC.Get<IBeaconService>();
                if (service != null)
                {
                    try
                    {
                        // If the lookup throws, the setter is never reached and the current beacon
                        // stays in place.
                        UsblBeacon = service.FindBeacon(configElement.Element("UsblBeacon"));
                    }
                    catch
                    {

                    }
                }
            }
            if (geographic2DObserver != null)
            {
                geographic2DObserver.Load();
            }
            if (elevationObserver != null)
            {
                elevationObserver.Load();
            }
        }

        /// <summary>
        /// Observers stay assigned after unloading, so a later OnLoaded can load them again.
        /// </summary>
        public override void Unload()
        {
            if (geographic2DObserver != null)
            {
                geographic2DObserver.Unload();
            }
            if (elevationObserver != null)
            {
                elevationObserver.Unload();
            }
        }

        /// <summary>
        /// Only observations received after this call use the new reprojector; the stored
        /// InsWorkingCrsObservation is not recomputed.
        /// </summary>
        public void SetReprojector(IReprojector reprojectorIn)
        {
            reprojector = reprojectorIn;
        }
    }
}
