using System.Collections.Generic;

namespace ElleVo.AdcpProfiler.Models
{
    /// <summary>
    /// The set is rebuilt from folder contents, so an empty folder gives an empty sequence.
    /// </summary>
    public interface IAdcpProvider
    {
        /// <summary>
        /// The available adcp profiles set up by the user. This is a sum
        /// of whatever files are in the relevant folders.
        /// </summary>
        IEnumerable<IAdcpProfile> AdcpProfiles { get; }
    }
}
