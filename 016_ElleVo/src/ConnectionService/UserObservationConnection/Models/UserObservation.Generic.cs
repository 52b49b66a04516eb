using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.ConnectionService.UserObservationConnection.Models
{
    /// <summary>
    /// UserObservation acts like a conduit where changes made on one end, show up on the other end magically.
    /// </summary>
    internal class UserObservation<T, TU> : UserObservation
        where T : Observation
    {
        public UserObservation(UserObservationConfig config) : base(config)
        {
            DataSource = DataSource<T>.Create(this);
            
            // Converts the configured value from its unit; Unit must be non-null here.
            Property = ToProperty(config);
        }

        public DataSource<T> DataSource { get; }
        public TU Property { get; private set; }

        public static TU ToProperty(UserObservationConfig config)
        {
            return config.Unit.GetValueConverter<TU>()(config.Value);
        }

        /// <summary>
        /// Publishes the current value as a new T; T is built through its (TimeSpan, TU) constructor.
        /// </summary>
        public override void Publish(System.TimeSpan systemTime)
        {
            DataSource.Publish((T)System.Activator.CreateInstance(typeof(T), systemTime, Property));
        }

        public override DataSource GetDataSource()
        {
            return DataSource;
        }

        /// <summary>
        /// A changed observation type cannot be applied in place because T is fixed, so it throws
        /// and the caller rebuilds the observation.
        /// </summary>
        public override void UpdateConfig(UserObservationConfig config)
        {
            if (config.Id != Id)
                throw new System.ArgumentException(nameof(config.Id));
            if (config.ObservationType != typeof(T))
                throw new System.ArgumentException(nameof(config.ObservationType));

            // Converted before Config is assigned, so a failed conversion leaves the old config
            // and property in place.
            Property = ToProperty(config);
            Config = config;
        }
    }
}
