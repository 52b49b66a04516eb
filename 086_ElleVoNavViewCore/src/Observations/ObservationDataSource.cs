using System;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.NavViewCore.Observations
{
    public partial interface IObservationDataSource
    {
        /// <summary>
        ///     Defines the observation Type on the Parent Data Source
        /// </summary>
        Type ObservationType { get; }

        /// <summary>
        ///     Value exposed by all ObservationSourceProperty property values
        /// </summary>
        Type PropertyType { get; }

        /// <summary>
        ///     Source needs to change its configuration
        /// </summary>
        event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// Any updated to the exposed data.
        /// </summary>
        event EventHandler<EventArgs> NewObservationNoType;

        /// <summary>
        /// Called to initialize an ObservationDataSource
        /// </summary>
        void Initialize();

        /// <summary>
        /// Called to cleanup an ObservationDataSource
        /// </summary>
        void Cleanup();

    }

    public interface IObservationSource<T> : IObservationDataSource where T : Observation
    {
        /// <summary>
        /// Raised each time there is new data to make use of
        /// </summary>
        event EventHandler<Common.Events.EventArgs<T>> NewObservation;

        /// <summary>
        /// The Data Source this is based on
        /// </summary>
        DataSource<T> DataSourceT { get; }

        /// <summary>
        /// Most recent Data
        /// </summary>
        T CurrentObservation { get; }
    }

    /// <summary>
    /// Base of all observation data sources, bound to a parent Data Source
    /// </summary>
    public abstract class ObservationDataSource : IObservationDataSource
    {
        private readonly DataSource dataSource;

        protected ObservationDataSource(DataSource dataSource)
        {
            // Every instance gets a fresh Id; subclasses may overwrite it through the protected
            // setter.
            Id = Guid.NewGuid();
            this.dataSource = dataSource;
        }

        public abstract Type PropertyType { get; }

        public abstract void Initialize();

        public abstract void Cleanup();

        /// <summary>
        /// The parent source is saved by Id and FullName. The data source must not be null, or this
        /// throws.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XElement("DisplayName", DisplayName));
            element.Add(new XElement("DataSource",
                new XAttribute("Id", dataSource.Id),
                new XAttribute("Name", dataSource.FullName)));
            return element;
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // A missing DisplayName element falls back to the parent source's full name; a null
            // element leaves DisplayName unchanged.
            DisplayName = (string) element.Element("DisplayName") ?? dataSource.FullName;
        }

        public Guid Id { get; protected set; }

        public DataSource DataSource => dataSource;

        public string DisplayName { get; set; }

        public Type ObservationType => this.DataSource.ObservationType;

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> NewObservationNoType;

        protected void NotifyNewObservationNoType()
        {
            NewObservationNoType?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Stripped down version of abstract ObservationDataSource
    /// </summary>
    /// <typeparam name="T">Observation Type</typeparam>
    public abstract class ObservationDataSource<T> : ObservationDataSource, IObservationSource<T> where T : Observation
    {
        private readonly ObservationObserver<T> observationObserver;

        protected ObservationDataSource(DataSource<T> dataSource) : base(dataSource)
        {
            DataSourceT = dataSource;
            // The observer is created and attached here but stays inactive until Initialize calls
            // Load.
            ObservationObserver.Update(ref observationObserver, dataSource, OnObservation);
        }

        /// <summary>
        /// Publish the latest Value to observers
        /// </summary>
        public void NotifyNewObservation(T obs)
        {
            NewObservation?.Invoke(this, new Common.Events.EventArgs<T>(obs));
        }

        protected void OnObservation(object sender, T observation)
        {
            // Null observations are ignored, so CurrentObservation keeps the last non-null value.
            if (observation == default(T))
                return;
            // CurrentObservation is set before subscribers are notified, so handlers reading it
            // see the new observation. ProcessObservation runs after the NewObservation event.
            CurrentObservation = observation;
            NotifyNewObservation(observation);
            ProcessObservation(observation);
        }

        /// <summary>
        ///     Raised each time there is new data to make use of
        /// </summary>
        public event EventHandler<Common.Events.EventArgs<T>> NewObservation;

        /// <summary>
        ///     The Parent source for the Observation
        /// </summary>
        public DataSource<T> DataSourceT { get; }
        public T CurrentObservation { get; set; }

        /// <summary>
        ///     Raised When Data arrives the data processed and properties updated
        ///     This is an abstract implementation placeholder.
        /// </summary>
        protected virtual void ProcessObservation(T observation)
        {
        }

        /// <summary>
        ///  Called to Initialize the ObservationSource
        /// </summary>
        public override void Initialize()
        {
            // Initialize and Cleanup must be paired so that the observer's subscription to the
            // data source is released.
            observationObserver.Load();
        }

        /// <summary>
        ///  Called to clean up the ObservationSource
        /// </summary>
        public override void Cleanup()
        {
            observationObserver.Unload();
        }
    }
}
