/*
 * Wraps an observable data source for selection and exposes its name, its item type and those of
 * its property observers whose property type is in a fixed list. The property list is rebuilt
 * whenever a different non-null source is assigned. Name and ItemType read straight through to the
 * wrapped source.
 */
using System;

using Caliburn.Micro;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.ConfigurableOutput.ViewModels
{
    public class ObservableDataSourceViewModel
    {
        IObservableDataSource observableDataSource;
        public ObservableDataSourceViewModel(IObservableDataSource observableDataSource)
        {
            // The collection is created before ObservableDataSource is assigned because the setter
            // fills it.
            ObservableProperties = new BindableCollection<IObservableProperty>();
            ObservableDataSource = observableDataSource;
        }
        public IObservableDataSource ObservableDataSource
        {
            get
            {
                return observableDataSource;
            }
            protected set
            {
                if (observableDataSource != value)
                {
                    observableDataSource = value;
                    if (observableDataSource != null)
                    {
                        // It is cleared first so that switching sources does not mix properties
                        // from both.
                        ObservableProperties.Clear();
                        foreach (var p in observableDataSource.PropertyObservers)
                        {
                            // Unsupported properties are left out of ObservableProperties.
                            if (IsPropertySupported(p))
                            {
                                ObservableProperties.Add(p);
                            }
                        }
                    }
                }
            }
        }
        public string Name { get { return this.observableDataSource.Name; } }
        public Type ItemType { get { return this.observableDataSource.ItemType; } }

        public BindableCollection<IObservableProperty> ObservableProperties { get; protected set; }
        /// <summary>
        /// The descriptor's property type is matched exactly against the listed types, so a derived
        /// type or a nullable such as double? is not accepted.
        /// </summary>
        static bool IsPropertySupported(IObservableProperty property)
        {
            var typ = property.Descriptor.PropertyType;
            if (typ == typeof(Length) || typ == typeof(Angle) ||
                typ == typeof(Geographic2D) || typ == typeof(Projected2D) ||
                typ == typeof(double) || typ == typeof(DateTime) || typ == typeof(Speed) || typ == typeof(Pressure) || typ == typeof(Density) ||
                typ == typeof(LinearAcceleration) || typ == typeof(AngularVelocity) || typ == typeof(AngularAcceleration) || typ == typeof(Force) ||
                typ == typeof(TimeSpan) || typ == typeof(int) || typ == typeof(double) || typ == typeof(string) ||
                typ == typeof(Temperature) || typ == typeof(Conductivity) || typ == typeof(bool) || typ == typeof(MagneticField))
            {
                return true;
            }
            return false;
        }
    }
}
