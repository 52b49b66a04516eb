/*
 * A contract for a client that is given an IRepositoryCache through a method call.
 */
namespace ElleVo.NetworkService.Models
{
    public interface IRedisNetworkServiceClient
    {
        void InjectRepositoryCache(IRepositoryCache cache);
    }
}
