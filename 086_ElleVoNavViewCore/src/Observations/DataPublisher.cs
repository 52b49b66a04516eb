namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// Observation data publisher object
    /// Holds a DataPublisherConfig object and an Observation object.
    /// Converter UpdateProperty as per UpdatePeriod in config.
    /// </summary>
    public class DataPublisher
    {
        public static DataPublisher Create(DataPublisherConfig config, IDoubleData dataProvider)
        {
            // The converter turns the provider's raw values into the unit set in the config before
            // they are published.
            var converter = ValueToUnitConverterFactory.Create(dataProvider, config.UnitType, config.Unit);
            var observationPropertyPublisher = ObservationPropertyPublisherFactory.Create(
                                                                    config.Id, 
                                                                    config.Name, 
                                                                    converter, 
                                                                    config.ObservationType, 
                                                                    config.UnitType);
            return new DataPublisher(config, observationPropertyPublisher);
        }

        public DataPublisher(DataPublisherConfig config, IObservationPropertyPublisher observationPropertyPublisher)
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
        public IObservationPropertyPublisher ObservationPropertyPublisher { get; set; }

        /// <summary>
        /// Change the configuration of this data publisher
        /// </summary>
        /// <param name="config">Data Publisher configuration</param>
        /// <param name="dataProvider">Data Provider object</param>
        public void UpdateConfig(DataPublisherConfig config, IDoubleData dataProvider)
        {
            if (config is null)
            {
                return;
            }

            // The config is copied and stored before the type check below, so a rejected update
            // still leaves the new config in place.
            Config = new DataPublisherConfig(config);

            // The observation type cannot change on an existing publisher; to change it, create a
            // new one with Create.
            if (ObservationPropertyPublisher.ObservationType != config.ObservationType)
            {
                throw new System.ArgumentException("MultiDataPublisher observation type has changed");
            }

            var converter = ValueToUnitConverterFactory.Create(dataProvider, config.UnitType, config.Unit);

            // Only the converter is replaced; the publisher keeps its Id and name from creation.
            ObservationPropertyPublisher.Update(converter);
        }
        #endregion
    }
}
