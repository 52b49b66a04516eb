using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Observation data publisher object
    /// Holds a DataPublisherConfig object and an Observation object.
    /// Converter UpdateProperty as per UpdatePeriod in config.
    /// </summary>
    public class MultiDataPublisher
    {
        public static MultiDataPublisher Create(DataPublisherConfig config, IEnumerable<IDoubleData> dataProvider)
        {
            // One converter is created per provider, all sharing the config's unit type and unit.
            var converters = new List<IPropertyProvider>(dataProvider.Select(s => ValueToUnitConverterFactory.Create(s, config.UnitType, config.Unit)));
            var observationPropertyPublisher = ObservationPropertyPublisherFactory.Create(config.Id, config.Name, converters, config.ObservationType, config.UnitType);
            return new MultiDataPublisher(config, observationPropertyPublisher);
        }

        public MultiDataPublisher(DataPublisherConfig config, IObservationMultiPropertyPublisher observationPropertyPublisher)
        {
            Config = config;

            ObservationPropertyPublisher = observationPropertyPublisher;
        }

        #region Implementation - DataPublisher

        /// <summary>
        /// Get the configuration object for this data publisher
        /// </summary>
        public DataPublisherConfig Config { get; private set; }

        /// <summary>
        /// Get the Observation that holds the latest set of values extracted by this Data Publisher
        /// </summary>
        public IObservationMultiPropertyPublisher ObservationPropertyPublisher { get; set; }

        /// <summary>
        /// Change the configuration of this data publisher
        /// </summary>
        /// <param name="config">Data Publisher configuration</param>
        /// <param name="dataProvider">Data Provider object</param>
        public void UpdateConfig(DataPublisherConfig config, IEnumerable<IDoubleData> dataProvider)
        {
            if (config is null)
            {
                return;
            }

            // The copy is stored before the type check, so the config is replaced even when the
            // update then throws.
            Config = new DataPublisherConfig(config);

            if (ObservationPropertyPublisher.ObservationType != config.ObservationType)
            {
                throw new ArgumentException("MultiDataPublisher observation type has changed");
            }

            // The whole converter list is rebuilt and replaced, so the number of providers may
            // differ from the earlier set.
            var converter = new List<IPropertyProvider>(dataProvider.Select(s => ValueToUnitConverterFactory.Create(s, config.UnitType, config.Unit)));

            ObservationPropertyPublisher.Update(converter);
        }
        #endregion
    }
}
