using System;
using System.Xml.Linq;
using ElleVo.Common.ViewModel;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Takes observations from a live data source and hands each one to Updated. Built from a
    /// saved element, the source is looked up on Load, once all data sources exist.
    /// </summary>
    public class RealTimeObservationStrategy<T> : IObservationStrategy<T> where T : Observation
    {
        public const string TypeName = "Real-Time";

        private readonly ObservationObserver<T> observer;

        public RealTimeObservationStrategy(DataSource<T> dataSource)
        {
            observer = new ObservationObserver<T>(dataSource, OnObservation);
        }

        public RealTimeObservationStrategy(XElement element)
        {
            observer = new ObservationObserver<T>(element.Element("DataSource"), OnObservation);
        }

        /// <summary>
        /// Null until Load for a strategy built from a saved element.
        /// </summary>
        public DataSource DataSource => observer.DataSource;

        public string Name => DataSource?.FullName ?? TypeName;

        public SaveableViewModelBase ViewModel => null;

        public Action<T> Updated { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Type", TypeName),
                observer.ToXElement("DataSource"));
        }

        private void OnObservation(object sender, T observation)
        {
            Updated?.Invoke(observation);
        }

        public void Load()
        {
            observer.Load();
        }

        public void OnLoaded()
        {
        }

        public void Unload()
        {
            observer.Unload();
        }

        public void OnUnloaded()
        {
        }
    }
}
