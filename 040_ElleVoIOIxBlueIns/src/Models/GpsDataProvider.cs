/*
 * Keeps the latest 2D geographic and elevation observations received from two bindable data
 * sources. Each incoming 2D position is also passed through the injected reprojector into a second
 * observation, and Updated is raised after every 2D observation. GPS quality, latency and accuracy
 * settings sit beside the observations and are written to and read back from XML together with
 * both data-source bindings. FromXElement rebuilds the observers, and OnLoaded and Unload then
 * pass Load and Unload on to whichever observers exist.
 */
using ElleVo.Common.Coordinates;
using static ElleVo.Common.Extensions.XLinq;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using Area = ElleVo.Common.Units.Area;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;
namespace ElleVo.IO.IxBlueIns.Models
{
    public class GpsDataProvider : OutputDataProvider
    {
        public static TimeSpan MinLatancy = TimeSpan.Zero;
        public static TimeSpan MaxLatency = TimeSpan.FromSeconds(2.0);
        public static Length MinStdDev = Length.Empty;
        public static Length MaxStdDev = Length.FromMetres(100.0);
        public static Area MinCovariance = Area.Zero;
        public static Area MaxCovariance = Area.FromSquareMetres(1000.0);
        /// <summary>
        /// Pairs the 2D data source with OnGeographic2DObservation as its callback; null while no
        /// source is bound, which makes the getter return null.
        /// </summary>
        private ObservationObserver<Geographic2DObservation> geographic2DObserver;
        private ObservationObserver<ElevationObservation> elevationObserver;
        private IReprojector reprojector;
        public DataSource<Geographic2DObservation> Geographic2DDataSource
        {
            get
            {
                return geographic2DObserver?.DataSource;
            }
            set
            {
                // The field is passed by reference so the helper can replace the observer bound to
                // the new source, keeping OnGeographic2DObservation as its handler.
                ObservationObserver.Update(ref geographic2DObserver, value, OnGeographic2DObservation);
            }
        }
        public DataSource<ElevationObservation> ElevationDataSource
        {
            get
            {
                return elevationObserver?.DataSource;
            }
            set
            {
                ObservationObserver.Update(ref elevationObserver, value, OnElevationObservation);
            }
        }
        /// <summary>
        /// Starting with an empty delegate lets OnGeographic2DObservation raise the event without a
        /// null check even when nobody subscribed.
        /// </summary>
        public event EventHandler<EventArgs> Updated = delegate
        {
        };
        public Geographic2DObservation Geographic2DObservation { get; private set; }
        public Geographic2DObservation InsWorkingCrsObservation { get; private set; }
        public ElevationObservation ElevationObservation { get; private set; }
        public GpsQuality GpsQuality { get; set; }
        public TimeSpan Latency { get; set; }
        public bool OverrideAccuracy { get; set; }
        public Length LatitudeStdDev { get; set; }
        public Length LongitudeStdDev { get; set; }
        public Area LatLonCovariance { get; set; }
        public Length ElevationStdDev { get; set; }
        /// <summary>
        /// The defaults set here are differential quality, zero latency, 10 m standard deviations
        /// and a 10 m² covariance. They survive FromXElement for any setting whose element is
        /// missing.
        /// </summary>
        public GpsDataProvider(IReprojector reprojector)
        {
            this.reprojector = reprojector;
            GpsQuality = GpsQuality.Differential;
            Latency = TimeSpan.FromSeconds(0.0);
            LatitudeStdDev = Length.FromMetres(10.0);
            LongitudeStdDev = Length.FromMetres(10.0);
            LatLonCovariance = Area.FromSquareMetres(10.0);
            ElevationStdDev = Length.FromMetres(10.0);
        }
        /// <summary>
        /// The raw observation is stored even when null. In that case InsWorkingCrsObservation
        /// keeps its previous value, yet Updated is still raised. The cast requires the reprojector
        /// to return a Geographic2D, otherwise an InvalidCastException is thrown.
        /// </summary>
        private void OnGeographic2DObservation(object sender, Geographic2DObservation observation)
        {
            Geographic2DObservation = observation;
            if (observation != null)
            {
                Geographic2D position = (Geographic2D)reprojector.Reproject(observation.Geographic2D);
                // The reprojected copy keeps the source observation's SystemTime, so both
                // observations carry the same timestamp.
                InsWorkingCrsObservation = new Geographic2DObservation(observation.SystemTime, position);
            }
            this.Updated(this, EventArgs.Empty);
        }
        /// <summary>
        /// Elevation only replaces the stored value and raises no Updated event, so subscribers see
        /// it on the next 2D update.
        /// </summary>
        private void OnElevationObservation(object sender, ElevationObservation observation)
        {
            ElevationObservation = observation;
        }
        /// <summary>
        /// Data-source elements appear only for bound observers. The element names written here are
        /// the ones FromXElement looks up.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            XElement xElement = new XElement(name, new XAttribute("Version", "1.0"));
            if (geographic2DObserver != null)
            {
                xElement.Add(geographic2DObserver.ToXElement("Geographic2DDataSource"));
            }
            if (elevationObserver != null)
            {
                xElement.Add(elevationObserver.ToXElement("ElevationDataSource"));
            }
            xElement.Add(new XElement("GpsQuality", GpsQuality));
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
            if (element != null)
            {
                // Both observers are replaced regardless of what they held before. The child
                // element passed to Create is null when it is absent.
                geographic2DObserver = ObservationObserver<Geographic2DObservation>.Create(element.Element("Geographic2DDataSource"), OnGeographic2DObservation);
                elevationObserver = ObservationObserver<ElevationObservation>.Create(element.Element("ElevationDataSource"), OnElevationObservation);
                // Like the settings below, a missing element keeps the current value.
                if (element.Element("GpsQuality") != null)
                {
                    GpsQuality = element.GetElementValue<GpsQuality>("GpsQuality");
                }
                // The nullable cast yields null when the element is absent, and the current value
                // is then substituted. For example, with no Latency element a default of 0 s stays
                // 0 s, so GetValueOrDefault never falls back to the type default here.
                TimeSpan? latency = (TimeSpan?)element.Element("Latency");
                if (!latency.HasValue)
                {
                    latency = Latency;
                }
                Latency = latency.GetValueOrDefault();
                bool? overrideAccuracy = (bool?)element.Element("OverrideAccuracy");
                if (!overrideAccuracy.HasValue)
                {
                    overrideAccuracy = OverrideAccuracy;
                }
                OverrideAccuracy = overrideAccuracy.GetValueOrDefault();
                Length? latitudeStdDev = (Length?)element.Element("LatitudeStdDev");
                if (!latitudeStdDev.HasValue)
                {
                    latitudeStdDev = LatitudeStdDev;
                }
                LatitudeStdDev = latitudeStdDev.GetValueOrDefault();
                Length? longitudeStdDev = (Length?)element.Element("LongitudeStdDev");
                if (!longitudeStdDev.HasValue)
                {
                    longitudeStdDev = LongitudeStdDev;
                }
                LongitudeStdDev = longitudeStdDev.GetValueOrDefault();
                Area? latLonCovariance = (Area?)element.Element("LatLonCovariance");
                if (!latLonCovariance.HasValue)
                {
                    latLonCovariance = LatLonCovariance;
                }
                LatLonCovariance = latLonCovariance.GetValueOrDefault();
                Length? elevationStdDev = (Length?)element.Element("ElevationStdDev");
                if (!elevationStdDev.HasValue)
                {
                    elevationStdDev = ElevationStdDev;
                }
                ElevationStdDev = elevationStdDev.GetValueOrDefault();
            }
        }
        /// <summary>
        /// Expected after FromXElement, since that call replaces the observers this method loads.
        /// </summary>
        public override void OnLoaded()
        {
            geographic2DObserver?.Load();
            elevationObserver?.Load();
        }
        /// <summary>
        /// Null observers are skipped, so this is harmless when no source was ever bound.
        /// </summary>
        public override void Unload()
        {
            geographic2DObserver?.Unload();
            elevationObserver?.Unload();
        }

        /// <summary>
        /// Only observations arriving after this call use the new reprojector. The existing
        /// InsWorkingCrsObservation is not recomputed.
        /// </summary>
        public void SetReprojector(IReprojector reprojectorIn)
        {
            reprojector = reprojectorIn;
        }
    }
}
