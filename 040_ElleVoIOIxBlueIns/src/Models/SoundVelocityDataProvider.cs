/*
 * Keeps the latest speed observation from an assignable data source, along with a latency and a
 * velocity standard deviation setting. Assigning SpeedDataSource rebinds the observer, and each
 * observation it delivers is stored and then announced through Updated. OnLoaded and Unload pass
 * through to the observer, and ToXElement and FromXElement round-trip the settings as XML.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.Models
{
    public class SoundVelocityDataProvider : OutputDataProvider
    {
        #region Properties
        /// <summary>
        /// Static, mutable bounds for Latency; the Latency setter does not enforce them.
        /// </summary>
        public static TimeSpan MinLatancy = TimeSpan.Zero;

        public static TimeSpan MaxLatency = TimeSpan.FromSeconds(2.0);

        public TimeSpan Latency { get; set; }
        #endregion


        #region Properties

        public static Length MinStdDev = Length.Empty;

        public static Length MaxStdDev = Length.FromMetres(100.0);

        public static Area MinCovariance = Area.Zero;

        public static Area MaxCovariance = Area.FromSquareMetres(1000.0);

        #endregion

        #region Properties
        public Speed VelocityStdDev { get; set; }
        #endregion

        #region SpeedDataSource
        /// <summary>
        /// Starts with an empty delegate so OnSpeedObservation can raise Updated without a null
        /// check.
        /// </summary>
        public event EventHandler<EventArgs> Updated = delegate { };

        #region ObservationObserver<SpeedObservation>
        public SpeedObservation SpeedObservation { get; private set; }

        public DataSource<SpeedObservation> SpeedDataSource
        {
            get { return speedObserver?.DataSource; }
            // The field is passed by reference so the helper can replace it with an observer bound
            // to the new source and OnSpeedObservation.
            set { ObservationObserver.Update(ref speedObserver, value, OnSpeedObservation); }
        }
        private ObservationObserver<SpeedObservation> speedObserver;
        #endregion

        private void OnSpeedObservation(object sender, SpeedObservation observation)
        {
            // Stored before raising Updated so handlers that read SpeedObservation see the new
            // value.
            SpeedObservation = observation;
            Updated(this, EventArgs.Empty);
        }

        /// <summary>
        /// With no source assigned, both loading and unloading do nothing.
        /// </summary>
        public override void OnLoaded() { speedObserver?.Load(); }

        public override void Unload() { speedObserver?.Unload(); }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public SoundVelocityDataProvider()
        {
            Latency = TimeSpan.FromSeconds(0.0);
            VelocityStdDev = Speed.FromMetersPerSecond(2.0);
        }
        #endregion

        #region XElement Serialization
        public override XElement ToXElement(XName name)
        {
            var e = new XElement(name, new XAttribute("Version", "1.0"));
            // The source is written only when an observer exists, so a document may lack this
            // element.
            if (speedObserver != null) { e.Add(speedObserver.ToXElement("SpeedDataSource")); }
            e.Add(new XElement("Latency", Latency));
            e.Add(VelocityStdDev.ToXElement("VelocityStdDev"));
            return e;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null) { return; }
            // Falls back to an element named SpeedObserver, and replaces the observer even when
            // neither element exists.
            speedObserver = ObservationObserver<SpeedObservation>.Create(element.Element("SpeedDataSource") ?? element.Element("SpeedObserver"), OnSpeedObservation);
            // The nullable cast gives null when Latency is missing, so the current value is kept,
            // for example the constructor's zero.
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            VelocityStdDev = element.GetElementValue("VelocityStdDev", VelocityStdDev);
        }
        #endregion

    }
}
