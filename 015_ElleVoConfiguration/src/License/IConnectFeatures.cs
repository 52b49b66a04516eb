namespace ElleVo.Configuration.License
{
    /// <summary>
    /// Licensed Connect feature flags.
    /// </summary>
    public interface IConnectFeatures
    {
        bool HasPlanning { get; }

        bool HasDataCollection { get; }

        bool HasViewData { get; }

        bool HasCalculation { get; }

        bool HasReporting { get; }

        bool HasEngineering { get; }

        /// <summary>
        /// Clears every Connect feature flag.
        /// </summary>
        void SetAsDemo();
    }
}
