/*
 * Keeps the one asset of a given type in a single Redis hash, keyed by that type's project
 * namespace, with one field for the config and one for a version counter. Blobs go through
 * RedisBlob under the same key. The factory builds the service from the controller's repository
 * cache, and the hash key also serves as the notification channel.
 */
using System.Collections.Generic;
using ElleVo.NetworkServices.DataService;
using StackExchange.Redis;

namespace ElleVo.NetworkService.Models
{
    public static class SingleAssetServiceFactory
    {
        public static ISingleAssetService CreateRedis(string assetTypeNamespace, IWebServiceController webServiceController)
        {
            // The controller must be a WebServiceController; otherwise the as-cast gives null and
            // reading RepositoryCache throws.
            return new RedisSingleAssetService(assetTypeNamespace, (webServiceController as WebServiceController).RepositoryCache);
        }
    }


    internal class RedisSingleAssetService : ISingleAssetService
    {
        private static readonly RedisValue ConfigField = "cfg";
        private static readonly RedisValue VersionField = "_ver";

        private readonly IDatabase db;
        private readonly string assetKey;


        public RedisSingleAssetService(string assetTypeNamespace, IRepositoryCache repositoryCache)
        {
            assetKey = repositoryCache.GetProjectNamespace(assetTypeNamespace);
            db = repositoryCache.GetDatabase();
        }
        private static string ToVersionString(RedisValue value)
        {
            // A missing field gives an empty string; otherwise the stored integer is printed, for
            // example "3".
            return value.IsNull ? string.Empty : ((long)value).ToString();
        }

        public string GetNotificationChannel()
        {
            return assetKey;
        }

        public string AddItem(string config, FileBlob[] blobs = null)
        {


            if (blobs != null)
                RedisBlob.AddBlobs(assetKey, blobs, db);

            // Both fields are written together, so adding again resets the version to 0 even if
            // the hash already existed.
            db.HashSet(assetKey, new[] { new HashEntry(ConfigField, config), new HashEntry(VersionField, 0) });
            return ToVersionString(0);

        }


        public string UpdateItem(string config, FileBlob[] blobs = null)
        {
            db.HashSet(assetKey, ConfigField, config);

            if (blobs != null)
                RedisBlob.AddBlobs(assetKey, blobs, db);

            // HashIncrement is atomic and returns the new value, so version 0 becomes "1"; a
            // missing field counts as 0.
            return ToVersionString(db.HashIncrement(assetKey, VersionField));

        }

        public IReadOnlyList<IDbBlob> ReadBlobs()
        {
            return RedisBlob.ReadBlobs(assetKey, db);
        }

        public string GetVersion()
        {
            return ToVersionString(db.HashGet(assetKey, VersionField));
        }


        public string GetConfig()
        {
            // If the hash or field is missing, the cast yields a null string.
            return (string)db.HashGet(assetKey, ConfigField);
        }

        
    }
}
