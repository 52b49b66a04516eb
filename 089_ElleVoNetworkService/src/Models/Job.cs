/*
 * Declares the AssetServiceType choices, Redis or Mongo, and an interface for injecting a
 * MongoClient.
 */
namespace ElleVo.NetworkService.Models
{
    public enum AssetServiceType
    {
        Redis,

        Mongo,
    }

    public interface IMongoNetworkServiceClient
    {
        /// <param name="client"></param>
        void InjectMongoClient(MongoDB.Driver.MongoClient client);
    }
}
