/*
 * Lists the selectable tile sources as name and factory pairs. There is one pair for each
 * KnownTileSource value, then three web map variants that fetch tiles through a custom function
 * with extra request headers.
 */
using BruTile;
using BruTile.Predefined;
using BruTile.Web;
using ElleVo.Gis.Tiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace ElleVo.Gis.Tiles
{
    internal static class TileSourceFactory
    {
        public static IEnumerable<Tuple<string, Func<ITileSource>>> GetTileSources()
        {
            foreach (var knownSource in ((KnownTileSource[])Enum.GetValues(typeof(KnownTileSource))).Cast<KnownTileSource>())
            {
                // The known source is created once per value during enumeration, and its factory
                // returns that same instance on every call.
                var tileSource = KnownTileSources.Create(knownSource);
                yield return Tuple.Create<string, Func<ITileSource>>(knownSource.ToString(), () => tileSource);
            }
            // These factories build a new source on every call.
            yield return Tuple.Create<string, Func<ITileSource>>("Google Map",  () => CreateGoogleTileSource("https://mt{s}.google.com/vt/lyrs=m@130&hl=en&x={x}&y={y}&z={z}"));
            yield return Tuple.Create<string, Func<ITileSource>>("Google Hybrid", () => CreateGoogleTileSource("https://mt{s}.google.com/vt/lyrs=y@130&hl=en&x={x}&y={y}&z={z}"));
            yield return Tuple.Create<string, Func<ITileSource>>("Google Terrain", () => CreateGoogleTileSource("https://mt{s}.google.com/vt/lyrs=t@125,r@130&hl=en&x={x}&y={y}&z={z}"));
        }

        private static ITileSource CreateGoogleTileSource(string urlFormatter)
        {
            // Uses a spherical Mercator schema; the {s} placeholder takes server values 0 to 3.
            return new HttpTileSource(new GlobalSphericalMercator(), urlFormatter, new[] { "0", "1", "2", "3" }, null, null, null, FetchGoogleTileAsync);
        }

        private static async Task<byte[]> FetchGoogleTileAsync(Uri uri)
        {
            HttpClient client = HttpClientBuilder.Build();
            // TryAddWithoutValidation adds the headers without format checks, and a new client is
            // built for each tile.
            client.DefaultRequestHeaders.TryAddWithoutValidation("Referer", "http://maps.google.com/");
            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla / 5.0(Windows; U; Windows NT 6.0; en - US; rv: 1.9.1.7) Gecko / 20091221 Firefox / 3.5.7");
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context.
            return await client.GetByteArrayAsync(uri).ConfigureAwait(false);
        }
    }
}
