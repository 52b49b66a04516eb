// Stand-in for BruTile: HttpTileSource, a web tile service (URL template or WMTS request): tiles come from the persistent cache, else are downloaded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BruTile.Cache;

namespace BruTile.Web
{
    public class HttpTileSource : ITileSource
    {
        private static readonly HttpClient HttpClient = CreateHttpClient();

        private readonly Func<TileInfo, Uri> _request;
        private readonly IPersistentCache<byte[]> _persistentCache;
        private readonly Func<Uri, Task<byte[]>> _tileFetcher;

        /// <summary>
        /// urlFormatter placeholders: {x} column, {y} row, {z} level, {s} server node (taken in
        /// turn from serverNodes), {k} apiKey, {quadkey} the Bing quad key. tileFetcher, when
        /// given, does the download; without it the tile is fetched with an HTTP GET.
        /// </summary>
        public HttpTileSource(ITileSchema tileSchema, string urlFormatter, IEnumerable<string> serverNodes = null,
            string apiKey = null, string name = null, IPersistentCache<byte[]> persistentCache = null,
            Func<Uri, Task<byte[]>> tileFetcher = null)
            : this(tileSchema, CreateUrlRequest(urlFormatter, serverNodes, apiKey), name, persistentCache, tileFetcher)
        {
            if (urlFormatter == null)
                throw new ArgumentNullException(nameof(urlFormatter));
        }

        internal HttpTileSource(ITileSchema tileSchema, Func<TileInfo, Uri> request, string name,
            IPersistentCache<byte[]> persistentCache, Func<Uri, Task<byte[]>> tileFetcher)
        {
            Schema = tileSchema ?? throw new ArgumentNullException(nameof(tileSchema));
            _request = request;
            Name = name ?? string.Empty;
            _persistentCache = persistentCache;
            _tileFetcher = tileFetcher;
        }

        public ITileSchema Schema { get; }

        public string Name { get; }

        public Uri GetUri(TileInfo tileInfo) => _request(tileInfo);

        /// <summary>
        /// The persistent cache is asked first; otherwise the tile fetcher (or an HTTP GET) downloads
        /// it and the bytes are added to the cache.
        /// </summary>
        public async Task<byte[]> GetTileAsync(TileInfo tileInfo)
        {
            byte[] bytes = _persistentCache?.Find(tileInfo.Index);
            if (bytes != null)
                return bytes;

            Uri uri = GetUri(tileInfo);
            bytes = _tileFetcher != null
                ? await _tileFetcher(uri).ConfigureAwait(false)
                : await HttpClient.GetByteArrayAsync(uri).ConfigureAwait(false);
            if (bytes != null)
                _persistentCache?.Add(tileInfo.Index, bytes);
            return bytes;
        }

        public override string ToString() => Name;

        /// <summary>Tile servers (OpenStreetMap's among them) refuse requests without a user agent.</summary>
        private static HttpClient CreateHttpClient()
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.UserAgent.ParseAdd("BruTile");
            return client;
        }

        private static Func<TileInfo, Uri> CreateUrlRequest(string urlFormatter, IEnumerable<string> serverNodes, string apiKey)
        {
            string[] nodes = serverNodes?.ToArray() ?? new string[0];
            int nodeCounter = -1;
            return tileInfo =>
            {
                TileIndex index = tileInfo.Index;
                string url = urlFormatter
                    .Replace("{x}", index.Col.ToString(CultureInfo.InvariantCulture))
                    .Replace("{y}", index.Row.ToString(CultureInfo.InvariantCulture))
                    .Replace("{z}", index.Level.ToString(CultureInfo.InvariantCulture))
                    .Replace("{k}", apiKey ?? string.Empty)
                    .Replace("{quadkey}", QuadKey(index));
                if (nodes.Length > 0)
                {
                    int node = (int)((uint)Interlocked.Increment(ref nodeCounter) % (uint)nodes.Length);
                    url = url.Replace("{s}", nodes[node]);
                }
                return new Uri(url);
            };
        }

        /// <summary>
        /// One digit per level from the coarsest down: bit of the column plus twice the bit of
        /// the row, e.g. col 3, row 5, level 3 gives "213".
        /// </summary>
        private static string QuadKey(TileIndex index)
        {
            var sb = new StringBuilder();
            for (int i = index.Level; i > 0; i--)
            {
                int mask = 1 << (i - 1);
                int digit = 0;
                if ((index.Col & mask) != 0) digit += 1;
                if ((index.Row & mask) != 0) digit += 2;
                sb.Append((char)('0' + digit));
            }
            return sb.ToString();
        }
    }
}
