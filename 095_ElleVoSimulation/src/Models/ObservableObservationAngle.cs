/*
 * Supplies an angle read from a live observation feed selected by data source id, and saves and
 * restores that id as XML. The provider is created once and is then repointed by FromXElement and
 * Load, never replaced.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    internal class ObservableObservationAngle : IObservableAngle
    {
        private readonly ObservationDataProvider<AngleObservation> angleObservationProvider;

        public static ObservableObservationAngle Create(Guid dataSourceId)
        {
            return new ObservableObservationAngle(dataSourceId);
        }

        public static ObservableObservationAngle Create(XElement element)
        {
            var obj = new ObservableObservationAngle();
            obj.FromXElement(element);
            return obj;
        }

        /// <summary>
        /// A null id becomes Guid.Empty, and the provider is pointed at the source at once, so the
        /// object works without a call to Load.
        /// </summary>
        public ObservableObservationAngle(Guid? dataSourceId = null)
        {
            DataSourceId = dataSourceId ?? Guid.Empty;
            angleObservationProvider = new ObservationDataProvider<AngleObservation>();
            angleObservationProvider.UpdateSource(DataSourceId);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Type", "ObservableObservationAngle"),
                new XElement("Source", DataSourceId));
        }

        /// <summary>
        /// A null element leaves the current source unchanged. A missing Source child resets the id
        /// to Guid.Empty.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;
            DataSourceId = (Guid?)element.Element("Source") ?? Guid.Empty;
            angleObservationProvider.UpdateSource(DataSourceId);
        }

        public Guid DataSourceId { get; private set; }

        public void Load()
        {
            angleObservationProvider.UpdateSource(DataSourceId);
        }

        /// <summary>
        /// Passes the caller's maxAge to the provider, with Angle.Invalid as the fallback value.
        /// </summary>
        public Angle GetAngle(TimeSpan maxAge)
        {
            return angleObservationProvider.GetObsValue<Angle>(maxAge, o => o.Angle, Angle.Invalid);
        }

        public void Dispose()
        {
            angleObservationProvider?.Dispose();
        }
    }
}
