/*
 * Keeps a handler attached to a data source's NewDataSentence event and passes on only sentences
 * of type T to a callback. An observer is either given a DataSource directly or built from a saved
 * XML description. When built from XML, Load must run to look up the source before any sentences
 * arrive. The static Update replaces an observer held by reference when its source changes, and
 * Unload or Dispose detach the handler.
 */
using ElleVo.NavViewCore.Observations.Events;
using System;
using System.Diagnostics;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public static class DataSentenceObserver
    {
        /// <summary>
        /// Returns true only when a new observer was created. An unchanged source, or a null
        /// observer with a null source, leaves everything as it is and returns false. Exceptions
        /// are written to trace and not rethrown.
        /// </summary>
        public static bool Update<T>(ref DataSentenceObserver<T> observer, DataSource dataSource, Action<object, T> eventHandler)
            where T : DataSentence
        {
            var newDataSource = false;

            try
            {
                if (observer != null)
                {
                    if (observer.DataSource != dataSource)
                    {
                        // Detaching first stops the old source from calling the handler. If the
                        // new source is null, the disposed instance stays in the reference.
                        observer.Dispose();

                        if (dataSource is not null)
                        {
                            observer = new(dataSource, eventHandler);
                            newDataSource = true;
                        }
                    }
                }
                else
                {
                    if (dataSource is not null)
                    {
                        observer = new(dataSource, eventHandler);
                        newDataSource = true;
                    }
                }
            }
            catch (Exception x)
            {
                Trace.WriteLine($@"Failed to setup DataSentence observer: {x.Message}");
            }

            return newDataSource;
        }
    }

    public class DataSentenceObserver<T> where T : class
    {
        /// <summary>
        /// Returns null instead of throwing when the saved description cannot be read.
        /// </summary>
        public static DataSentenceObserver<T> Create(XElement element, Action<object, T> onDataSentenceReceived = null)
        {
            try
            {
                return new DataSentenceObserver<T>(element, onDataSentenceReceived);
            }
            catch {}

            return null;
        }

        public DataSentenceObserver(DataSource dataSource, Action<object, T> onDataSentenceReceived = null)
        {
            this.onDataSentenceReceived = onDataSentenceReceived;

            DataSource = dataSource;
        }

        internal DataSentenceObserver(XElement element, Action<object, T> onDataSentenceReceived = null)
        {
            this.onDataSentenceReceived = onDataSentenceReceived;

            dataSourcePersistence = DataSourcePersistence.Create(element);
        }

        #region Persistence

        public XElement ToXElement(XName name)
        {
            // With no resolved source, the persisted description is written back when there is one;
            // otherwise an empty element is written.
            return dataSource is not null ? new DataSourcePersistence(dataSource).ToXElement(name)
                : dataSourcePersistence is not null ? dataSourcePersistence.ToXElement(name) : new XElement(name);
        }
        #endregion

        public DataSource DataSource
        {
            get => dataSource;
            // The handler is removed from the old source before switching, so a replaced source
            // stops calling this observer. Assigning the same source again unsubscribes and then
            // resubscribes it once.
            protected set
            {
                if (dataSource is not null)
                {
                    dataSource.NewDataSentence -= OnDataSentenceReceived;
                }

                dataSource = value;

                if (dataSource is not null)
                {
                    dataSource.NewDataSentence += OnDataSentenceReceived;
                }
            }
        }

        /// <summary>
        /// Only observers built from XML hold a persisted description, so for the others this does
        /// nothing.
        /// </summary>
        public void Load()
        {
            if (dataSourcePersistence is not null)
            {
                DataSource = dataSourcePersistence.FindDataSource();
            }
        }

        /// <summary>
        /// The persisted description is kept, so a later Load can attach again.
        /// </summary>
        public void Unload()
        {
            DataSource = null;
        }

        #region Implementation

        void OnDataSentenceReceived(object sender, DataSentenceEventArgs e)
        {
            // Filter by instance type only
            if (e.DataSentence is T dataSentence)
            {
                onDataSentenceReceived?.Invoke(sender, dataSentence);
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            DataSource = null;
        }
        #endregion

        #region Data

        Action<object, T> onDataSentenceReceived;

        DataSourcePersistence dataSourcePersistence;

        DataSource dataSource;
        #endregion
    }

}
