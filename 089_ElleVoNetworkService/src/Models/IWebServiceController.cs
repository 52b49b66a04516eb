using System.ServiceModel;

using ElleVo.NetworkService.DataLinks.Models;

namespace ElleVo.NetworkService.Models
{
    /// <summary>
    /// Provides services for handling Wcf network requests
    /// </summary>
    public interface IWebServiceController : INetworkServiceController
    {
        /// <summary>
        /// Creates the asset collection service.
        /// </summary>
        /// <param name="assetTypeNamespace">The asset type namespace.</param>
        IAssetCollectionService CreateAssetCollectionService(string assetTypeNamespace);

        /// <summary>
        /// Closes the channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        void CloseChannel(ICommunicationObject channel);

        /// <summary>
        /// Gets the pub sub client
        /// </summary>
        IPubSubClient PubSubClient { get; }

        /// <summary>
        /// Gets the repository cache
        /// </summary>
        IRepositoryCache RepositoryCache { get; }

        /// <summary>
        /// Builds a key from the given parts.
        /// </summary>
        string GetNamespace(params string[] values);
        string LocalStationdId { get; }

        void ValidateLicense();
    }
}
