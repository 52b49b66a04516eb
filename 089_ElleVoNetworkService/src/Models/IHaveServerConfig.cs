using System.Threading.Tasks;
using ElleVo.Framework;

namespace ElleVo.NetworkService.Models
{
    /// <summary>
    /// Owner of the Redis and MongoDB server settings: hands out copies to edit and takes edited
    /// settings back.
    /// </summary>
    public interface IHaveServerConfig
    {
        /// <summary>
        /// A copy of the current settings; changing it changes nothing until it is passed to
        /// <see cref="UpdateServerConfigAsync"/>.
        /// </summary>
        PolyglotServerConfig GetServerConfig();

        /// <summary>
        /// Applies new settings, restarting the connections that depend on them.
        /// </summary>
        Task UpdateServerConfigAsync(PolyglotServerConfig serverConfig);
    }
}
