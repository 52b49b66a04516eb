using ElleVo.NetworkService.Models;

namespace ElleVo.Ais
{
    /// <summary>
    /// Receives the cache used for AIS transmissions.
    /// </summary>
    interface IAisNetworkClient
    {
        /// <summary>
        /// Set the cache object for ais transmissions.
        /// </summary>
        /// <param name="cache"></param>
        void SetCache(IRepositoryCache cache);
    }
}
