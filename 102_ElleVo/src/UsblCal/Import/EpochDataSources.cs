using ElleVo.DataArchive.DataModels;

namespace ElleVo.UsblCal.Import
{
    /// <summary>
    /// Holds the data sources that supply the observations of an epoch.
    /// </summary>
    public struct EpochDataSources
    {
        /// <summary>
        /// The position system data source.
        /// </summary>
        public DataSource PositionSystemDataSource;

        /// <summary>
        /// The heading system data source.
        /// </summary>
        public DataSource HeadingSystemDataSource;

        /// <summary>
        /// The pitch roll system data source.
        /// </summary>
        public DataSource PitchRollSystemDataSource;

        /// <summary>
        /// The elevation system data source.
        /// </summary>
        public DataSource ElevationSystemDataSource;

        /// <summary>
        /// The usbl system data source.
        /// </summary>
        public DataSource UsblSystemDataSource;
    }
}
