/*
 * Tracks one horizontal velocity data source and exposes the latest observation from it, together
 * with latency and velocity standard deviation settings that are saved to and restored from XML.
 * The observer that feeds OnVelocityHorizontalObservation is created either by FromXElement or by
 * the VelocityHorizontalDataSource setter, and each new observation raises Updated. OnLoaded and
 * Unload pass through to that observer when one exists.
 */
using System;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.IO.IxBlueIns.Models
{
    public class DvlDataProvider : OutputDataProvider
    {
        public static TimeSpan MinLatancy = TimeSpan.Zero;
        public static TimeSpan MaxLatency = TimeSpan.FromSeconds(2);
        public static Length MinStdDev = Length.Empty;
        public static Length MaxStdDev = Length.FromMetres(100.0);
        public static Area MinCovariance = Area.Zero;
        public static Area MaxCovariance = Area.FromSquareMetres(1000.0);

        /// <summary>
        /// Starts with an empty handler so Updated can be raised without a null check.
        /// </summary>
        public event EventHandler<EventArgs> Updated = (e, i) => { };

        #region Fields

        private ObservationObserver<VelocityHorizontalObservation> velocityHorizontalObserver;

        #endregion Fields


        #region Ctor

        public DvlDataProvider()
        {
            // These defaults (0 s latency, 2 m/s deviation) remain whenever FromXElement finds no
            // matching element.
            Latency = TimeSpan.FromSeconds(0);
            VelocityStdDev = Speed.FromMetersPerSecond(2);
        }

        #endregion

        #region Serialization

        public override XElement ToXElement(XName name)
        {
            var e = new XElement(name, new XAttribute("Version", "1.0"));

            // With no data source assigned, the child element is left out, so a later FromXElement
            // gets a missing element for it.
            if (velocityHorizontalObserver != null)
            {
                e.Add(velocityHorizontalObserver.ToXElement("VelocityHorizontalDataSource"));
            }

            e.Add(new XElement("Latency", Latency));
            e.Add(VelocityStdDev.ToXElement("VelocityStdDev"));

            return e;
        }

        public override void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Uses the same callback as the VelocityHorizontalDataSource setter, so a restored
            // source behaves like one assigned in code.
            velocityHorizontalObserver = ObservationObserver<VelocityHorizontalObservation>
                .Create(element.Element("VelocityHorizontalDataSource"), OnVelocityHorizontalObservation);

            // The nullable cast gives null for a missing element, so the current Latency is kept;
            // for example, a fresh instance stays at 0 s.
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            VelocityStdDev = element.GetElementValue("VelocityStdDev", VelocityStdDev);
        }

        #endregion

        #region Public Properties

        public TimeSpan Latency { get; set; }

        public Speed VelocityStdDev { get; set; }

        public VelocityHorizontalObservation VelocityHorizontalObservation { get; private set; }

        public DataSource<VelocityHorizontalObservation> VelocityHorizontalDataSource
        {
            get { return velocityHorizontalObserver == null ? null : velocityHorizontalObserver.DataSource; }
            set {
                ObservationObserver.Update(ref velocityHorizontalObserver, value, OnVelocityHorizontalObservation); }
        }

        #endregion

        #region Private

        /// <summary>
        /// The observation is stored before Updated fires, so handlers can read it through
        /// VelocityHorizontalObservation.
        /// </summary>
        private void OnVelocityHorizontalObservation(object sender, VelocityHorizontalObservation observation)
        {
            VelocityHorizontalObservation = observation;
            Updated(this, EventArgs.Empty);
        }

        #endregion

        #region Livecycle
        public override void OnLoaded()
        {
            if (velocityHorizontalObserver != null) velocityHorizontalObserver.Load();
        }

        public override void Unload()
        {
            if (velocityHorizontalObserver != null) velocityHorizontalObserver.Unload();
        }
        #endregion
    }
}
