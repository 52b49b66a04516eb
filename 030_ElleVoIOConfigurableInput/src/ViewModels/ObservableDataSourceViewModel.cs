/*
 * Wraps an observable data source for display and keeps only those property observers whose
 * declared type is in a fixed supported set. The filtered list is rebuilt whenever a different,
 * non-null source is assigned. Name and ItemType read straight from the current source.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Coordinates;

namespace ElleVo.IO.ConfigurableInput.ViewModels
{
    public class ObservableDataSourceViewModel
    {
        private IObservableDataSource observableDataSource;

        public ObservableDataSourceViewModel(IObservableDataSource observableDataSource)
        {
            ObservableDataSource = observableDataSource;
        }

        public IObservableDataSource ObservableDataSource
        {
            get { return observableDataSource; }
            protected set
            {
                // Assigning the same source again does nothing, and assigning null keeps the
                // previous ObservableProperties list.
                if (observableDataSource != value)
                {
                    observableDataSource = value;

                    if (observableDataSource != null)
                    {
                        var observableProps = new List<IObservableProperty>();
                        foreach (var ots in observableDataSource.PropertyObservers)
                        {
                            // Observers are kept in the order the source lists them.
                            if (IsPropertySupported(ots))
                            {                                
                                observableProps.Add(ots);
                            }
                        }
                        ObservableProperties = observableProps;
                    }
                }
            }
        }

        public String Name { get { return observableDataSource.Name; } }

        public Type ItemType { get { return observableDataSource.ItemType; } }

        /// <summary>
        /// Null until a non-null source has been assigned. After that it is the list fixed at that
        /// assignment.
        /// </summary>
        public IEnumerable<IObservableProperty> ObservableProperties { get; protected set; }

        // just filter out types that we don't currently support observations for
        private static bool IsPropertySupported(IObservableProperty property)
        {
            var descriptorType = property.Descriptor.PropertyType;
            // Matches exact types only, so a derived type or a nullable DateTime is filtered out.
            if (descriptorType == typeof(Length) ||
                descriptorType == typeof(Angle) ||
                descriptorType == typeof(Geographic2D) ||
                descriptorType == typeof(Projected2D) ||
                descriptorType == typeof(DateTime) ||
                descriptorType == typeof(Speed))
            {
                return true;
            }
            return false;
        }

    }
}
