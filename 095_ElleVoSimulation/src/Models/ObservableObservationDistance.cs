/*
 * Provides the two slope-distance sources a target can use, a fixed length and a live distance
 * observation. A factory rebuilds the right one from XML by its Type attribute. Each source writes
 * its own Type string in ToXElement, and those are the strings the factory switches on, so the two
 * must stay in step. The observation source keeps one provider for its lifetime and repoints it
 * when its id is reloaded.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Simulation.Models
{
    internal static class ObservableDistanceFactory
    {
        /// <summary>
        /// A missing element gives a constant of Length.Empty. A missing or unrecognised Type falls
        /// through to the constant source, so only the exact string ObservableObservationDistance
        /// produces a live source.
        /// </summary>
        public static IObservableDistance Create(XElement element)
        {
            if (element == null) return ObservableConstantDistance.Create(Length.Empty);
            switch ((string)element.Attribute("Type"))
            {
                case "ObservableObservationDistance":
                    return ObservableObservationDistance.Create(element);
                case "ObservableConstantDistance":
                default:
                    return ObservableConstantDistance.Create(element);
            }   
        }
    } 
    
    internal class ObservableConstantDistance : IObservableDistance
    {
        public static ObservableConstantDistance Create(Length value)
        {
            return new ObservableConstantDistance(value);
        }

        public static ObservableConstantDistance Create(XElement element)
        {
            var obj = new ObservableConstantDistance();
            obj.FromXElement(element);
            return obj;
        }

        public ObservableConstantDistance(Length? value = null)
        {
            DistanceValue = value ?? Length.Empty;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Type", "ObservableConstantDistance"),
                DistanceValue.ToXElement("Value"));
        }

        /// <summary>
        /// A null element keeps the current value. Otherwise, a null result from the Value cast
        /// resets the value to Length.Empty.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;
            DistanceValue = (Length?)element.Element("Value") ?? Length.Empty;
        }

        public Length DistanceValue { get; private set; }

        /// <summary>
        /// A fixed value has nothing to load or release, so Load and Dispose are empty to satisfy
        /// IObservableDistance.
        /// </summary>
        public void Load()
        {
     
        }

        /// <summary>
        /// maxAge is ignored and the stored value is returned unchanged.
        /// </summary>
        public Length GetDistance(TimeSpan maxAge)
        {
            return DistanceValue;
        }

        public void Dispose()
        {
          
        }
    }

    internal class ObservableObservationDistance : IObservableDistance
    {
        private readonly ObservationDataProvider<DistanceObservation> distanceObservationProvider;

        public static ObservableObservationDistance Create(Guid dataSourceId)
        {
            return new ObservableObservationDistance(dataSourceId);
        }

        public static ObservableObservationDistance Create(XElement element)
        {
            var obj = new ObservableObservationDistance();
            obj.FromXElement(element);
            return obj;
        }

        /// <summary>
        /// A null id becomes Guid.Empty, and the provider is subscribed immediately, so Load is not
        /// required before GetDistance.
        /// </summary>
        public ObservableObservationDistance(Guid? dataSourceId = null)
        {
            DataSourceId = dataSourceId ?? Guid.Empty;
            distanceObservationProvider = new ObservationDataProvider<DistanceObservation>();
            distanceObservationProvider.UpdateSource(DataSourceId);
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Type", "ObservableObservationDistance"),
                new XElement("Source", DataSourceId));
        }

        public void FromXElement(XElement element)
        {
            if (element == null) return;
            // A missing Source child resets the id to Guid.Empty before the provider is repointed.
            DataSourceId = (Guid?)element.Element("Source") ?? Guid.Empty;
            distanceObservationProvider.UpdateSource(DataSourceId);
        }

        public Guid DataSourceId { get; private set; }

        public void Load()
        {
            distanceObservationProvider.UpdateSource(DataSourceId);
        }

        public Length GetDistance(TimeSpan maxAge)
        {
            // Passes the caller's maxAge to the provider, with Length.Invalid as the fallback
            // value.
            return distanceObservationProvider.GetObsValue<Length>(maxAge, o => o.Distance, Length.Invalid);
        }

        public void Dispose()
        {
            distanceObservationProvider?.Dispose();
        }
    }
}
