/*
 * Supplies a MongoDB driver IMongoClient through one read-only property.
 */
using MongoDB.Driver;

namespace ElleVo.NetworkService.Models
{
    public interface IMongoClientProvider
    {
        IMongoClient MongoClient { get; }
    }
}
