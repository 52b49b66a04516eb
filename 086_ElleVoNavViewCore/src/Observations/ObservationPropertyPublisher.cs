/*
 * Turns property values from one or more providers into observations and publishes them on a data
 * source owned by the publisher. The factory closes the generic publisher over an observation type
 * and a property type at run time, and each publisher creates its typed DataSource in its
 * constructor. On each Publish call, the publisher reads the current property value or values and
 * passes them with the system time to the observation type's constructor. It then pushes the new
 * observation to that data source. Update swaps providers without replacing the publisher or its
 * data source.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Observations
{
    public static class ObservationPropertyPublisherFactory
    {
        /// <summary>
        /// Builds ObservationPropertyPublisher&lt;observationType, propertyType&gt; and passes id,
        /// name and propertySource to its constructor; the result is null when the created object
        /// does not implement the interface.
        /// </summary>
        public static IObservationPropertyPublisher Create(Guid id, string name, IPropertyProvider propertySource, Type observationType, Type propertyType)
        {
            return Activator.CreateInstance(typeof(ObservationPropertyPublisher<,>).MakeGenericType(observationType, propertyType), id, name, propertySource) as
                       IObservationPropertyPublisher;
        }
        /// <summary>
        /// Same as above for the multi-provider publisher, whose constructor copies the list it is
        /// given.
        /// </summary>
        public static IObservationMultiPropertyPublisher Create(Guid id, string name, List<IPropertyProvider> propertySource, Type observationType, Type propertyType)
        {
            return Activator.CreateInstance(typeof(ObservationMultiPropertyPublisher<,>).MakeGenericType(observationType, propertyType), id, name, propertySource) as
                       IObservationMultiPropertyPublisher;
        }
    }

    /// <summary>
    ///     Abstract Observation Publisher - Used as a DataSource for streaming
    ///     property values to Navigation Observation datasources
    /// </summary>
    public abstract class ObservationPropertyPublisher : IObservationPropertyPublisher
    {
        protected ObservationPropertyPublisher(Guid id, string name, IPropertyProvider propertySource)
        {
            this.Id = id;
            this.Name = name;
            this.PropertySource = propertySource;
        }

        public Guid Id { get; protected set; }
        public string Name { get; protected set; }
        public DataSource DataSource { get; protected set; }

        public IPropertyProvider PropertySource { get; private set; }
        public abstract Type ObservationType { get; }

        /// <summary>
        /// Replaces the provider read on the next Publish; the DataSource and its subscribers stay
        /// the same.
        /// </summary>
        public void Update(IPropertyProvider valueToUnit)
        {
            this.PropertySource = valueToUnit;
        }

        public abstract void Publish(TimeSpan systemTime);
    }

    /// <summary>
    ///     Abstract Observation Publisher - Used as a DataSource for streaming, from multiple Observation providers,
    ///     property values to one Navigation Observation datasources
    /// </summary>
    public abstract class ObservationMultiPropertyPublisher : IObservationMultiPropertyPublisher
    {
        protected ObservationMultiPropertyPublisher(Guid id, string name, List<IPropertyProvider> propertySource)
        {
            this.Id = id;
            this.Name = name;
            // Copied, so later changes to the caller's list do not change what is published.
            this.PropertySource = new List<IPropertyProvider>(propertySource);
        }

        public Guid Id { get; protected set; }
        public string Name { get; protected set; }
        public DataSource DataSource { get; protected set; }
        public List<IPropertyProvider> PropertySource { get; }
        public abstract Type ObservationType { get; }

        /// <summary>
        /// Replaces the contents in place, so the list instance exposed by PropertySource stays the
        /// same.
        /// </summary>
        public void Update(List<IPropertyProvider> valueToUnits)
        {
            this.PropertySource.Clear();
            this.PropertySource.AddRange(valueToUnits);
        }

        /// <summary>
        ///     Update source to publish
        /// </summary>
        public void UpdateSource()
        {
        }

        public abstract void Publish(TimeSpan systemTime);
    }

    /// <summary>
    ///     Observation Publisher - Used as a DataSource for streaming
    ///     property values to Navigation Observation datasources
    /// </summary>
    public class ObservationPropertyPublisher<T, TU> : ObservationPropertyPublisher where T : Observation
    {
        public ObservationPropertyPublisher(Guid id, string name, IPropertyProvider propertySource) : base(id, name, propertySource)
        {
            this.DataSource = new DataSource<T>(new Common.Helpers.UniqueName(id, name));
        }

        public override Type ObservationType => typeof(T);

        public DataSource<T> TypedDataSource => this.DataSource as DataSource<T>;

        /// <summary>
        /// Null when the provider does not implement IPropertyProvider&lt;TU&gt;; Publish then
        /// throws inside its try block and nothing is published.
        /// </summary>
        public IPropertyProvider<TU> TypedPropertyProvider => PropertySource as IPropertyProvider<TU>;

        public override void Publish(TimeSpan systemTime)
        {
            try
            {
                var property = TypedPropertyProvider.CurrentProperty;
                // Requires T to have a constructor taking (TimeSpan, TU). Any exception from
                // reading, constructing or publishing is caught below, so a failed call publishes
                // nothing and reports nothing.
                var observation = Activator.CreateInstance(ObservationType, systemTime, property) as T;
                this.TypedDataSource.Publish(observation);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    ///     Observation Publisher - Used as a DataSource for streaming, from multiple Observation providers,
    ///     property values to one Navigation Observation datasources
    /// </summary>
    public class ObservationMultiPropertyPublisher<T, TU> : ObservationMultiPropertyPublisher where T : Observation
    {
        public ObservationMultiPropertyPublisher(Guid id, string name, List<IPropertyProvider> propertySource) : base(id, name, propertySource)
        {
            this.DataSource = new DataSource<T>(Common.Helpers.UniqueName.CreateForNamespace(id, name));
        }

        public override Type ObservationType => typeof(T);

        public DataSource<T> TypedDataSource => this.DataSource as DataSource<T>;

        public override void Publish(TimeSpan systemTime)
        {
            try
            {
                // Argument array for T's constructor: slot 0 holds the system time and slot i
                // holds the current value of provider i-1. With two providers the array is
                // [systemTime, p0, p1], so T needs a constructor taking (TimeSpan, TU, TU) in
                // provider order.
                var properties = new object[PropertySource.Count + 1];
                properties[0] = systemTime;
                for (var i = 1; i < properties.Length; ++i)
                    properties[i] = ((IPropertyProvider<TU>) PropertySource[i - 1]).CurrentProperty;

                // A provider of another type throws on the cast above and is caught like a missing
                // constructor, so nothing is published on that call.
                var observation = Activator.CreateInstance(ObservationType, properties) as T;
                this.TypedDataSource.Publish(observation);
            }
            catch (Exception)
            {
            }
        }
    }
}
