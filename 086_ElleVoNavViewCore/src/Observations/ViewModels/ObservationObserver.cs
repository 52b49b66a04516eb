using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// Represents a property on a data <see cref="Observation"/>
    /// </summary>
    /// <typeparam name="T">The type of the data <see cref="Observation"/></typeparam>
    public class ObservationPropertyObserver<T> : IObservableProperty
        where T : class
    {
        /// <summary>
        /// Holds the latest item. It is read and written only through Interlocked.Exchange, so each
        /// value is handed over once across threads.
        /// </summary>
        private object item;

        /// <summary>
        /// Creates a new instance of the <see cref="ObservationPropertyObserver{T}"/> class
        /// </summary>
        /// <param name="parent">The parent <see cref="ObservableDataSource"/></param>
        /// <param name="descriptor">The current <see cref="PropertyDescriptor"/></param>
        public ObservationPropertyObserver(IObservableDataSource parent, PropertyDescriptor descriptor)
        {
            // Value, GetValue, FullName and the subscription calls all go through the parent, so
            // it must not be null.
            this.ObservableParent = parent;
            this.Descriptor = descriptor;
        }

        /// <summary>
        /// Gets Name of the Property
        /// </summary>
        public string Name => Descriptor.DisplayName ?? Descriptor.Name;

        /// <summary>
        /// Returns the Full Name of the Observation Property
        /// </summary>
        public string FullName => $"{ObservableParent.FullName}:{Descriptor.Name}";

        /// <summary>
        /// Gets or Sets the <see cref="PropertyDescriptor"/>
        /// </summary>
        public PropertyDescriptor Descriptor { get; set; }

        /// <summary>
        /// Gets (and clears) or sets the <see cref="Item"/>
        /// </summary>
        public object Item
        {
            // Reading swaps the field to null. A second read returns null until a new value is
            // set, so there is only one consumer per update.
            get
            {
                return Interlocked.Exchange(ref this.item, null);
            }

            set
            {
                Interlocked.Exchange(ref this.item, value);
            }
        }

        /// <summary>
        /// Gets the value of the Observation
        /// </summary>
        public object Value =>  Descriptor.GetValue(ObservableParent.Item);
        /// <summary>
        /// Returns null when the parent holds no Observation or when its Age is greater than
        /// maxAge. For example, with maxAge at 5 s, an observation 6 s old gives null.
        /// </summary>
        public object GetValue(TimeSpan maxAge)
        {
            if (!(ObservableParent.Item is Observation observation) || observation.Age > maxAge)
                return null;

            return Descriptor.GetValue(observation);
        }

        /// <summary>
        /// Gets ObservableParent from <see cref="IObservableDataSource"/>
        /// </summary>
        public IDataSourceObject Parent => ObservableParent;

        /// <summary>
        /// gets or sets the parent <see cref="IObservableDataSource"/>
        /// </summary>
        public IObservableDataSource ObservableParent { get; protected set; }
        /// <summary>
        /// Calls the <see cref="Subscribe"/> method
        /// </summary>
        public void Subscribe()
        {
            // Subscription belongs to the parent data source, so every property of one observer
            // shares a single subscription.
            this.ObservableParent.Subscribe();
        }

        /// <summary>
        /// Calls the <see cref="Unsubscribe"/> method
        /// </summary>
        public void Unsubscribe()
        {
            // Unsubscribing here ends the parent's subscription for all sibling properties as
            // well.
            this.ObservableParent.Unsubscribe();
        }
    }

    /// <summary>
    /// Represents an Observer for a <see cref="DataSource"/>
    /// </summary>
    public class ObservationObserver<T> : IObservableDataSource
        where T : Observation
    {
        /// <summary>
        /// Set only while subscribed; it is null again after Unsubscribe.
        /// </summary>
        private IDataSourceObserver<T> observer;
        private string name;
        private DataSource dataSource;
        private IList<IObservableProperty> propertyObservers;

        /// <summary>
        /// Creates a new instance of the <see cref="ObservationObserver{T}"/> class
        /// </summary>
        /// <param name="dataSource"></param> <see cref="DataSource{T}"/>
        public ObservationObserver(DataSource<T> dataSource)
        {
            this.DataSource = dataSource;
        }

        /// <summary>
        /// Gets the name of the observation observer
        /// </summary>
        public string Name
        {
            // Resolved once and cached. The DisplayName attribute on T wins, and the type name is
            // used otherwise.
            get
            {
                if (this.name == null)
                {
                    foreach (object o in typeof(T).GetCustomAttributes(false))
                    {
                        if (o is DisplayNameAttribute att)
                        {
                            this.name = att.DisplayName;
                            break;
                        }
                    }

                    // Reached when T has no DisplayNameAttribute.
                    if (this.name == null)
                    {
                        this.name = typeof(T).Name;
                    }
                }

                return this.name;
            }
        }

        /// <summary>
        /// Gets the full name of the observation observer
        /// </summary>
        public string FullName => $"{this.DataSource.FullName}:{Name}";

        /// <summary>
        /// Gets the observation observer type
        /// </summary>
        public Type ItemType => typeof(T);

        /// <summary>
        /// Gets or sets the data source for the observation observer
        /// </summary>
        public DataSource DataSource
        {
            get
            {
                return this.dataSource;
            }

            set
            {
                if (this.dataSource != value)
                {
                    this.dataSource = value;
                }
            }
        }

        /// <summary>
        /// Returns the list of <see cref="ObservationPropertyObserver{T}"/>
        /// </summary>
        public IList<IObservableProperty> PropertyObservers
        {
            get
            {
                // Built on first access and cached. Properties added to T at run time after this
                // point are not picked up.
                if (this.propertyObservers == null)
                {
                    List<IObservableProperty> observersList = new List<IObservableProperty>();
                    foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(typeof(T)))
                    {
                        // Only browsable properties get observers, so members marked
                        // Browsable(false), such as the view models' Name, are left out.
                        if (descriptor != null && descriptor.IsBrowsable)
                        {
                            ObservationPropertyObserver<T> observer = new ObservationPropertyObserver<T>(this, descriptor);
                            observersList.Add(observer);
                        }
                    }

                    this.propertyObservers = observersList;
                }

                return this.propertyObservers;
            }
        }

        /// <summary>
        /// Gets the list of <see cref="IDataSourceProperty"/> for the Observer
        /// </summary>
        public IEnumerable<IDataSourceProperty> Properties =>  PropertyObservers.Cast<IDataSourceProperty>();

        /// <summary>
        /// Gets or sets the item for the observer
        /// </summary>
        public object Item { get; set; }

        /// <summary>
        /// Subscribes to an observer
        /// </summary>
        public void Subscribe()
        {
            // A repeated call while already subscribed does nothing, so Subscribe and Unsubscribe
            // do not nest or count.
            if (this.observer == null)
            {
                // The callback is registered before the cache is read, so an observation that
                // arrives meanwhile is not lost; the cached one may then overwrite a newer value.
                this.observer = this.DataSource.CreateObservationObserver<T>(OnNewObservation);

                // check for cached values /////////////////////////////////////
                if (this.dataSource is ICachedObservation<T> cache && cache.LastObservation != null)
                {
                    // Fills Item straight away with the last cached observation instead of waiting
                    // for the next one to arrive.
                    OnNewObservation(this, cache.LastObservation);
                }

                // Loading starts only after the callback and the cached value are in place.
                this.observer.Load();
            }
        }

        /// <summary>
        /// Unsubscribes to an observer
        /// </summary>
        public void Unsubscribe()
        {
            if (this.observer != null)
            {
                // The observer is unloaded before its reference is dropped, so no further
                // callbacks reach this instance.
                this.observer.Unload();
                this.observer = null;
            }
        }

        /// <summary>
        /// Event fires every time there is a new Observation
        /// </summary>
        /// <param name="sender">The Instance of an <see cref="ObservationObserver{T}" /></param>
        /// <param name="value">The value of the observation</param>
        private void OnNewObservation(object sender, T value)
        {
            // Plain assignment; the latest observation replaces the previous one.
            this.Item = value;
        }
    }
}
