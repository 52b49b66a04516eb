// Stand-in for BruTile: KnownTileSources, building the HttpTileSource (URL template and web-mercator schema) of a known service.
using BruTile.Cache;
using BruTile.Web;

namespace BruTile.Predefined
{
    public static class KnownTileSources
    {
        private static readonly string[] BingServerNodes = { "0", "1", "2", "3", "4", "5", "6", "7" };

        /// <summary>
        /// Returns null for a value this list does not know.
        /// </summary>
        public static HttpTileSource Create(KnownTileSource source = KnownTileSource.OpenStreetMap, string apiKey = null,
            IPersistentCache<byte[]> persistentCache = null)
        {
            switch (source)
            {
                case KnownTileSource.OpenStreetMap:
                    return new HttpTileSource(new GlobalSphericalMercator("png", 0, 19, source.ToString()),
                        "https://tile.openstreetmap.org/{z}/{x}/{y}.png", null, apiKey, source.ToString(), persistentCache);
                case KnownTileSource.EsriWorldTopo:
                    return Esri(source, "World_Topo_Map", 19, "jpg", apiKey, persistentCache);
                case KnownTileSource.EsriWorldPhysical:
                    return Esri(source, "World_Physical_Map", 8, "jpg", apiKey, persistentCache);
                case KnownTileSource.EsriWorldShadedRelief:
                    return Esri(source, "World_Shaded_Relief", 13, "jpg", apiKey, persistentCache);
                case KnownTileSource.EsriWorldReferenceOverlay:
                    return Esri(source, "Reference/World_Reference_Overlay", 13, "png", apiKey, persistentCache);
                case KnownTileSource.EsriWorldTransportation:
                    return Esri(source, "Reference/World_Transportation", 19, "png", apiKey, persistentCache);
                case KnownTileSource.EsriWorldBoundariesAndPlaces:
                    return Esri(source, "Reference/World_Boundaries_and_Places", 19, "png", apiKey, persistentCache);
                case KnownTileSource.EsriWorldDarkGrayBase:
                    return Esri(source, "Canvas/World_Dark_Gray_Base", 16, "jpg", apiKey, persistentCache);
                case KnownTileSource.BingAerial:
                    return Bing(source, "a", "jpg", apiKey, persistentCache);
                case KnownTileSource.BingHybrid:
                    return Bing(source, "h", "jpg", apiKey, persistentCache);
                case KnownTileSource.BingRoads:
                    return Bing(source, "r", "png", apiKey, persistentCache);
                // A value this list does not know gives null in this stub, unlike BruTile, which
                // throws a NotSupportedException.
                default:
                    return null;
            }
        }

        private static HttpTileSource Esri(KnownTileSource source, string service, int maxZoomLevel, string format,
            string apiKey, IPersistentCache<byte[]> persistentCache)
        {
            return new HttpTileSource(new GlobalSphericalMercator(format, 0, maxZoomLevel, source.ToString()),
                "https://server.arcgisonline.com/ArcGIS/rest/services/" + service + "/MapServer/tile/{z}/{y}/{x}",
                null, apiKey, source.ToString(), persistentCache);
        }

        private static HttpTileSource Bing(KnownTileSource source, string mapType, string format,
            string apiKey, IPersistentCache<byte[]> persistentCache)
        {
            return new HttpTileSource(new GlobalSphericalMercator(format, 1, 19, source.ToString()),
                "https://t{s}.tiles.virtualearth.net/tiles/" + mapType + "{quadkey}." + format + "?g=517&token={k}",
                BingServerNodes, apiKey, source.ToString(), persistentCache);
        }
    }
}
