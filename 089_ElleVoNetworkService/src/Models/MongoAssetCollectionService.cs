/*
 * Stores versioned configuration assets of one type in a MongoDB "assets" collection and keeps
 * their attached files in a GridFS bucket named "blobs". The constructor opens the project's
 * "Config" database, makes sure Type is indexed and builds the bucket, so every later call can use
 * them. Items are found by a string key encoded from their Guid, and the summary listing is found
 * by type. Inserts start Version at 0 and each later write raises it by one. Deleting only sets a
 * Deleted flag, which undeleting clears, and versions are always returned as decimal strings.
 */
using ElleVo.Common.Helpers;
using ElleVo.NetworkServices.DataService;
using MongoDB.Driver;
using MongoDB.Driver.GridFS;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ElleVo.NetworkService.Models
{
    internal class MongoAssetCollectionService : IAssetCollectionService
    {


        /// <summary>
        /// Written into each inserted document's Type field and used to filter the summary, so one
        /// collection can hold several asset types side by side; it also picks the notification
        /// channel.
        /// </summary>
        private readonly string assetTypeNamespace;
        private readonly IMongoDatabase db;
        private readonly IMongoCollection<Asset> assets;
        private readonly IMongoClient client;
        private readonly GridFSBucket gridFsBucket;
        private readonly IWebServiceController webServiceController;

        public MongoAssetCollectionService(string assetTypeNamespace, IWebServiceController webServiceController, IMongoClient mongoClient)
        {
            this.assetTypeNamespace = assetTypeNamespace;
            this.webServiceController = webServiceController;
            client = mongoClient;

            db = client.GetDatabase(MongoHelpers.GetProjectDatabaseName("Config"));
            assets = db.GetCollection<Asset>("assets");

            //make type key an index
            var indexModel = new CreateIndexModel<Asset>(Builders<Asset>.IndexKeys.Ascending(x => x.Type));
            // Creating an index whose specification already exists does nothing in MongoDB, so
            // every construction can repeat this; it runs synchronously, so a connection failure
            // surfaces here.
            assets.Indexes.CreateOne(indexModel);

            gridFsBucket = new GridFSBucket(db, new GridFSBucketOptions
            {
                BucketName = "blobs"
            });

        }

        /// <summary>
        /// Documents store the encoded string form of the Guid as Id; GetItemGuid is the reverse
        /// step, used when the summary turns stored keys back into Guids.
        /// </summary>
        private string GetItemKey(System.Guid id)
        {
            return GuidEncoder.Encode(id);
        }

        private System.Guid GetItemGuid(string key)
        {
            return GuidEncoder.Decode(key);
        }

        private static string ToVersionString(int value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Only documents of this service's type that are not marked deleted are listed, and only
        /// Id and Version are fetched from the server; with no matches the result is an empty
        /// array.
        /// </summary>
        public AssetSummaryDTO[] GetAssetSummary()
        {
            webServiceController.ValidateLicense();

            return assets.Find(i => i.Type == assetTypeNamespace && i.Deleted == false)
                         .Project(i => new { i.Id, i.Version })
                         .ToList().Select(i =>
                             new AssetSummaryDTO { Id = GetItemGuid(i.Id), Version = ToVersionString(i.Version) })
                             .ToArray();
        }

        public string AddItem(System.Guid id, string config, IDbBlob[] blobs = null)
        {
            // New items always start at version 0, so AddItem returns "0".
            var version = 0;
            assets.InsertOne(new Asset { 
                Id = GetItemKey(id), 
                Type = assetTypeNamespace, 
                Config = config, 
                Files = MongoDbBlob.AddBlobs(blobs, gridFsBucket), 
                Version = version });

            return ToVersionString(version);
        }

        public string UpdateItem(System.Guid id, string config, IDbBlob[] blobs = null)
        {
            // Config, the file list and the version change in one atomic update; Files is replaced
            // by the newly uploaded blobs rather than merged with the earlier list.
            var update = Builders<Asset>.Update
                .Set(n => n.Config, config)
                .Set(n => n.Files, MongoDbBlob.AddBlobs(blobs, gridFsBucket))
                .Inc(n => n.Version, 1);

            // ReturnDocument.After returns the version as it is after the increment, so a stored 3
            // comes back as "4"; the projection fetches only that field.
            var findOneAndUpdateOptions = new FindOneAndUpdateOptions<Asset>()
            {
                ReturnDocument = ReturnDocument.After,
                Projection = new ProjectionDefinitionBuilder<Asset>().Include(n => n.Version)
            };

            var result = assets.FindOneAndUpdate(n => n.Id == GetItemKey(id), update, findOneAndUpdateOptions);

            return ToVersionString(result.Version);

        }

        public IReadOnlyList<IDbBlob> ReadBlobs(System.Guid id)
        {
            // There is no Deleted filter here, so blobs of a soft-deleted item can still be read;
            // a missing key gives null rather than an empty list.
            var filesIdSubset = assets.Find(i => i.Id == GetItemKey(id))
                                               .Project(i => new { i.Files })
                                               .FirstOrDefault();

            return filesIdSubset != null ? MongoDbBlob.ReadBlobs(filesIdSubset.Files, gridFsBucket) : null;
        }

        public void GetItem(System.Guid id, out string config, out string version)
        {
            var item = assets.Find(i => i.Id == GetItemKey(id)).Project(i => new { i.Config, i.Version }).FirstOrDefault();
            config = item.Config;
            version = ToVersionString(item.Version);
        }


        /// <summary>
        /// FirstOrDefault on the projected bool gives false when no document has this key, so an
        /// unknown id reads as not deleted.
        /// </summary>
        public bool IsDeleted(System.Guid id)
        {
            return assets.Find(i => i.Id == GetItemKey(id)).Project(i => i.Deleted).FirstOrDefault();
        }


        public void DeleteItem(System.Guid id)
        {

            var filter = new FilterDefinitionBuilder<Asset>().Where(x => x.Id == GetItemKey(id));

            // Deleting also raises the version, as every other write does.
            var update = Builders<Asset>.Update.Set(n => n.Deleted, true).Inc(n => n.Version, 1);

            // With no matching document UpdateOne changes nothing and reports nothing to the
            // caller.
            assets.UpdateOne(filter, update);
        }

        public bool UnDeleteItem(System.Guid id, out string version)
        {
            var filter = new FilterDefinitionBuilder<Asset>().Where(x => x.Id == GetItemKey(id));

            var update = Builders<Asset>.Update.Set(n => n.Deleted, false).Inc(n => n.Version, 1);

            var findOneAndUpdateOptions = new FindOneAndUpdateOptions<Asset>()
            {
                ReturnDocument = ReturnDocument.After,
                Projection = new ProjectionDefinitionBuilder<Asset>().Include(n => n.Version)
            };
            var result = assets.FindOneAndUpdate(filter, update, findOneAndUpdateOptions);
            // A null result means no document has this key; the caller then gets false and an
            // empty version.
            if (result != null)
            {
                version = ToVersionString(result.Version);
                return true;
            }
            version = string.Empty;
            return false;
        }

        public string GetNotificationChannel()
        {
            return webServiceController.GetNamespace(assetTypeNamespace);
        }


        public void ThrowIfNotConnected(int timeout)
        {
            var cancellationTokenSource = new CancellationTokenSource(timeout);
            // Listing databases forces a round trip to the server; the token cancels it after the
            // given number of milliseconds, and an exception from the call is what signals no
            // connection.
            client.ListDatabases(cancellationTokenSource.Token);
        }
    }
}
