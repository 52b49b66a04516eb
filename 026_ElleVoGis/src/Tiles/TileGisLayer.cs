/*
 * Builds raster tile layers from a known web source, a WMTS capabilities document or an MBTiles
 * database, and serves decoded tiles for drawing. The tile fetcher is created lazily on the first
 * Fetcher access. It comes with a memory cache and, when an app setting gives a duration, a disk
 * cache. Downloaded tiles arrive through the fetcher's DataChanged event, are marshalled to the UI
 * thread, decoded into frozen bitmaps and stored in both caches. SelectTilesToRender picks the
 * zoom level for the current scale and returns only tiles already in the memory cache.
 */
using BruTile;
using BruTile.Cache;
using BruTile.MbTiles;
using BruTile.Predefined;
using BruTile.Web;
using BruTile.Wmts;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Gis.Layers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using ElleVo.Maps;
using Map = ElleVo.Maps.Map;
using TileSourceType = ElleVo.Gis.Tiles.TileSource;

namespace ElleVo.Gis.Tiles
{
    internal class TileGisLayer : GisLayer
    {
        internal const string LayerType = "Tile";

        public const double DefaultOpacity = 0.6;
        private double opacity;
        private readonly System.Windows.Threading.Dispatcher _dispatcher;
        private Lazy<Fetcher<BitmapImage>> _lazyFetcher;
        private MemoryCache<Tile<BitmapImage>> _tileCache;
        private FileCache _fileCache;

        public static Task<TileGisLayer> CreateAsync(XElement element) => CreateAsync(TileLayerConfig.Create(element));
        public static async Task<TileGisLayer> CreateAsync(TileLayerConfig config)
        {
            // The None and Google source types give null, as does a known source that cannot be
            // created; an unlisted enum value throws.
            switch (config.TileSource)
            {
                case TileSourceType.Known:
                    HttpTileSource knownTileSource = KnownTileSources.Create(config.KnownTileSource);
                    if (knownTileSource == null)
                    {
                        return null;
                    }

                    return new TileGisLayer(config, knownTileSource);
                case TileSourceType.Wmts:
                    // The capabilities document is downloaded and parsed on each call. The layer
                    // whose schema identifier matches WmtsLayerIdentifier is used, otherwise the
                    // first one; First throws if the document lists no layers.
                    List<HttpTileSource> wmtsTileSources = WmtsParser.Parse(await HttpClientBuilder.Build().GetStreamAsync(config.WmtsUrl)).ToList();
                    HttpTileSource httpTileSource = wmtsTileSources.FirstOrDefault(i => ((WmtsTileSchema)i.Schema).Identifier == config.WmtsLayerIdentifier) ?? wmtsTileSources.First();

                    return new TileGisLayer(config, httpTileSource);
                case TileSourceType.MbTiles:
                    MbTilesTileSource mbTilesTileSource = new MbTilesTileSource(new SQLite.SQLiteConnectionString(config.MbtilesDatabasePath, false));

                    return new TileGisLayer(config, mbTilesTileSource);
                case TileSourceType.None:
                case TileSourceType.Google:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static string MimeToFormat(string mimeType)
        {
            // Splits on either slash: "image/png" gives "png", "jpeg" stays "jpeg", and three or
            // more parts fall back to "png".
            string[] strings = mimeType.Split('/', '\\');
            switch (strings.Length)
            {
                case 1:
                {
                    return strings[0];
                }
                case 2:
                {
                    return strings[1];
                }
                default:
                {
                    return "png";
                }
            }
        }

        private static BitmapImage TileToImage(byte[] tile)
        {
            MemoryStream memoryStream = new MemoryStream(tile);
            BitmapImage result = new BitmapImage();
            result.BeginInit();
            result.StreamSource = memoryStream;
            result.EndInit();
            // Freezing lets the bitmap be used from threads other than the one that decoded it.
            result.Freeze();

            return result;
        }

        public TileGisLayer(TileLayerConfig config, ITileSource tileSource) : base(config)
        {
            TileSource = tileSource;

            // Captures the application dispatcher, so the layer must be built while
            // Application.Current exists.
            _dispatcher = System.Windows.Application.Current.Dispatcher;
            this._lazyFetcher = new Lazy<Fetcher<BitmapImage>>(CreateFetcher);
        }

        private Fetcher<BitmapImage> CreateFetcher()
        {
            // The disk cache is created only when cacheTilesDuration parses as a number of days;
            // otherwise _fileCache stays null and the fetcher runs without it. The cache folder is
            // named after the layer, and file names use the format taken from the schema's MIME
            // type.
            if (double.TryParse(ConfigurationManager.AppSettings["cacheTilesDuration"] , out double cacheDurationDays))
            {
                _fileCache = new FileCache(global::ElleVo.Common.Config.SharedDataProjectFolder + "\\Tiles\\Cache\\" +  LayerName, MimeToFormat(this.TileSource.Schema.Format), TimeSpan.FromDays(cacheDurationDays));
            }
            // Keeps between 200 and 500 tiles in memory.
            _tileCache = new MemoryCache<Tile<BitmapImage>>(200, 500);
            Fetcher<BitmapImage> fetcher = new Fetcher<BitmapImage>(this.TileSource, _tileCache, _fileCache);

            fetcher.DataChanged += FetcherOnDataChanged;
            return fetcher;
        }

        private void FetcherOnDataChanged(object sender, DataChangedEventArgs<BitmapImage> e)
        {
            // Events may arrive on worker threads. The handler re-enters itself on the UI thread
            // and blocks the raising thread until it is done.
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(() => FetcherOnDataChanged(sender, e));
                return;
            }

            // Failed or empty tiles are skipped, so they are neither shown nor cached.
            if (e.Error == null && e.Tile != null && e.Tile.Data != null)
            {
                e.Tile.Image = TileToImage(e.Tile.Data);
                _tileCache.Add(e.Tile.Info.Index, e.Tile);
                _fileCache?.Add(e.Tile.Info.Index, e.Tile.Data);
            }
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = Config.ToXElement(name);

            element.Add(new XAttribute(nameof(Type), LayerType));

            return element;
        }

        public TileLayerConfig Config
        {
            get { return GisLayerConfig as TileLayerConfig; }
            protected set { GisLayerConfig = value; }
        }

        public ITileSource TileSource { get; }
        public Fetcher<BitmapImage> Fetcher => _lazyFetcher.Value;
        public ITileCache<Tile<BitmapImage>> TileCache => _tileCache;
      
        /// <summary>
        /// Returns only cached tiles that have decoded images; missing tiles are not requested
        /// here. It relies on _tileCache, which exists only after Fetcher has been read.
        /// </summary>
        public IEnumerable<Tile<BitmapImage>> SelectTilesToRender(Extent extent, double unitsPerPixel)
        {
            int level = Utilities.GetNearestLevel(TileSource.Schema.Resolutions, unitsPerPixel);
            IEnumerable<TileInfo> tileInfoEnumerable = TileSource.Schema.GetTileInfos(extent, level);
            foreach (TileInfo tileInfo in tileInfoEnumerable)
            {
                Tile<BitmapImage> tile = _tileCache.Find(tileInfo.Index);
                if (tile != null && tile.Image != null)
                {
                    yield return tile;
                }
            }
        }

        public void UpdateConfig(TileLayerConfig config, bool isRemoteUpdate = false)
        {
            // An equal config skips the copy, the update flag and the change notice.
            if (Config.Equals(config))
            {
                return;
            }

            Config = new TileLayerConfig(config);
            ApplyConfig();

            // Local changes set IsUpdated; network changes clear it.
            IsUpdated = !isRemoteUpdate;

            NotifyConfigChanged();
        }

        private void ApplyConfig()
        {
          
        }

        public override void ApplyNetworkConfigConfig(XElement element, string rowVersion)
        {
            // The parse and update are handed to the application dispatcher rather than run on the
            // calling thread.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                TileLayerConfig layerConfig = TileLayerConfig.Create(element);
                
                layerConfig.RowVersion = rowVersion;

                UpdateConfig(layerConfig, true);
            });
        }

        public override MapEntityLayer CreateMapEntityLayer(Map map, MapLayer parentLayer = null)
        {
            try
            {
                return new TileMapEntityLayer(map, this, parentLayer);
            }
            catch (Exception )
            {
                // Any failure while building the map layer yields null.
                return null;
            }
        }
    }

    internal class XyzTileConfig
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string MimeType { get; set; }
    }
}
