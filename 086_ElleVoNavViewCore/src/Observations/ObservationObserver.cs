/*
 * Attaches a callback to the NewObservation event of a DataSource<T>. The static Update helper
 * swaps an observer held by reference when its source changes and disposes the old one.
 * ObservationObserver<T> is built either from a live source, which subscribes at once, or from
 * XML, which only keeps a DataSourcePersistence until Load resolves the source and subscribes.
 * Unload and Dispose detach the handler, and ToXElement writes the source back.
 * ObservationObserverEx<T> is driven by its DataSource property: setting it detaches from the old
 * source, replays the cached last observation and subscribes to the new source.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public static class ObservationObserver
    {
        /// <summary>
        /// Returns true only when a new observer was built and assigned to the reference.
        /// </summary>
        public static bool Update<T>(ref ObservationObserver<T> observer, DataSource<T> dataSource, Action<object, T> eventHandler) where T : Observation
        {
            var updated = false;
            try
            {

                if (observer != null)
                {
                    if (observer.DataSource != dataSource)
                    {
                        observer.Dispose();
                        // If the new source is null, the old observer is disposed but the
                        // reference still points at it, and the method returns false.
                        if (dataSource != null)
                        {
                            observer = new ObservationObserver<T>(dataSource, eventHandler);
                            updated = true;
                        }
                    }
                }
                else if (dataSource != null)
                {
                    observer = new ObservationObserver<T>(dataSource, eventHandler);
                    updated = true;
                }
            }
            catch (Exception e)
            {
                // Any exception is written to the trace instead of thrown. updated stays false
                // unless the new observer was already assigned.
                Trace.WriteLine($"Failed to setup observation observer: {e.Message}");
            }
            return updated;
        }
    }
    /// <summary>
    /// Class for observing or processing an observation type at run time. This class uses the publish-subscribe pattern
    /// ensure that the difference cast as the same message processsing method
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservationObserver<T>  : IDataSourceObserver<T>  where T : Observation
    {
        private readonly Action<object, T> onObservationReceived;
        private DataSourcePersistence dataSourcePersistence;

        [SuppressMessage("ReSharper", "CatchAllClause")]
        public static ObservationObserver<T> Create(XElement element, Action<object, T> onObservationReceived)
        {
            try
            {
                // A missing element gives an observer on DataSource<T>.None, and any exception
                // gives null.
                if (element == null)
                    return new ObservationObserver<T>(DataSource<T>.None, onObservationReceived);

                return new ObservationObserver<T>(element, onObservationReceived);
            }
            catch
            {
            }
            return null;
        }

        [SuppressMessage("ReSharper", "CatchAllClause")]
        public static ObservationObserver<T> Create(Guid dataSourceId, Action<object, T> onObservationReceived)
        {
            try
            {
                // A source that is not found, or is of another observation type, becomes null
                // through the as cast. The constructor then replaces that null with None.
                return new ObservationObserver<T>(DataSourceFactory.FindDataSource(dataSourceId) as DataSource<T>, onObservationReceived);
            }
            catch
            {
            }
            return null;
        }

        public ObservationObserver(DataSource<T> dataSource, Action<object, T> onObservationReceived)
        {
            if (onObservationReceived == null)
                throw new ArgumentNullException("onObservationReceived");

            this.onObservationReceived = onObservationReceived;

            // A null source becomes DataSource<T>.None. AddEventHandlers skips None, so such an
            // observer never subscribes.
            DataSource = dataSource ?? ElleVo.NavViewCore.Observations.DataSource<T>.None;

            AddEventHandlers();
        }

        internal ObservationObserver(XElement element, Action<object, T> onObservationReceived)
        {
            if (onObservationReceived == null)
                throw new ArgumentNullException("onObservationReceived");

            this.onObservationReceived = onObservationReceived;

            // DataSource stays null here; Load resolves it from the persisted data later.
            this.dataSourcePersistence = DataSourcePersistence.Create(element);
        }

        public XElement ToXElement(XName name)
        {
            if (DataSource != null)
                return new DataSourcePersistence(DataSource).ToXElement(name);

            // A live DataSource takes priority. An observer with neither a source nor persisted
            // data writes an empty element with the given name.
            return this.dataSourcePersistence != null ? this.dataSourcePersistence.ToXElement(name) : new XElement(name);
        }

        public DataSource<T> DataSource { get; protected set; }

        /// <summary>
        /// Resolves the source only while DataSource is still null. A source that cannot be found
        /// or has the wrong type becomes None.
        /// </summary>
        public void Load()
        {
            if (DataSource == null && this.dataSourcePersistence != null)
            {
                DataSource = this.dataSourcePersistence.FindDataSource() as DataSource<T>
                    ?? ElleVo.NavViewCore.Observations.DataSource<T>.None;
            }
            AddEventHandlers();
        }

        public void Unload()
        {
            ClearEventHandlers();
        }

        public bool IsNone => DataSource == null || DataSource == ElleVo.NavViewCore.Observations.DataSource<T>.None;

        private void AddEventHandlers()
        {
            if (this.DataSource == null || this.DataSource == ElleVo.NavViewCore.Observations.DataSource<T>.None)
                return;

            // Removing the handler before adding it means repeated Load calls leave only one
            // subscription; removing a handler that is not attached does nothing.
            this.DataSource.NewObservation -= OnNewObservation;
            this.DataSource.NewObservation += OnNewObservation;
        }

        private void ClearEventHandlers()
        {
            if (this.DataSource != null)
            {
                this.DataSource.NewObservation -= OnNewObservation;
            }
        }

        private void OnNewObservation(object sender, Events.ObservationEventArgs<T> e)
        {
            if (e != null && e.Observation != null)
            {
                this.onObservationReceived(sender, e.Observation);
            }
        }

        /// <summary>
        /// Only detaches the handler. A later Load call would subscribe the observer again.
        /// </summary>
        public void Dispose()
        {
            ClearEventHandlers();
        }
    }

    /// <summary>
    /// Unlike ObservationObserver&lt;T&gt;, this class has no XML persistence and subscribes as
    /// soon as its DataSource property is set.
    /// </summary>
    public class ObservationObserverEx<T> : IDisposable where T : Observation
    {
        private DataSource<T> dataSource;
        private readonly Action<object, T> onObservationReceived;


        public ObservationObserverEx(Action<object, T> onObservationReceived)
        {
            if (onObservationReceived == null) throw new ArgumentNullException();

            this.onObservationReceived = onObservationReceived;
        }

        public DataSource<T> DataSource
        {
            get { return this.dataSource; }
            set
            {
                // Setting the same source again returns here, so the handler is not subscribed
                // twice and the last observation is not replayed.
                if (this.dataSource == value)
                    return;

                if (this.dataSource != null)
                {
                    this.dataSource.NewObservation -= OnNewObservation;
                }

                this.dataSource = value;

                if (this.dataSource != null)
                {
                    //Process the last observation received
                    var observable = this.dataSource as ICachedObservation<T>;
                    // The cached observation is delivered with this observer as the sender, so the
                    // callback gets a current value before the next event arrives.
                    if (observable?.LastObservation != null)
                        this.onObservationReceived(this, observable.LastObservation);

                    this.dataSource.NewObservation += OnNewObservation;
                }
            }
        }


        public Guid DataSourceId
        {
            get
            {
                // Gives Guid.Empty when no source is set.
                return dataSource?.Id ?? Guid.Empty;
            }
            set
            {
                UpdateSource(value);
            }
        }

        private void OnNewObservation(object sender, Events.ObservationEventArgs<T> e)
        {
            if (e.Observation != null)
            {
                this.onObservationReceived(sender, e.Observation);
            }
        }

        public void Dispose()
        {
            DataSource = null;
        }

        public void UpdateSource(Guid dataSourceId)
        {
            // The source is looked up by id, and each lookup goes through the DataSource setter
            // and its detach, replay and attach steps.
            this.DataSource = RealTimeObservationService.FindDataSource<T>(dataSourceId);
        }
    }
}
