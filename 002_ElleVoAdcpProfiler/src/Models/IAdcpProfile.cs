using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models
{
    /// <summary>
    /// Combines configuration change notification, serialization and query access in one profile
    /// contract.
    /// </summary>
    public interface IAdcpProfile : IConfigChanged, IXSerializable, IQueryableAdcpProfile
    {
        /// <summary>
        /// data source for the
        /// </summary>
        DataSource DataSource { get; }

        /// <summary>
        /// Loads profiles from
        /// </summary>
        void Load();

        /// <summary>
        /// Unload this vessel's data from all lists etc
        /// </summary>
        void Unload();
    }
}
