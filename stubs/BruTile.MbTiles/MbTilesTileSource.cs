// Stand-in for BruTile.MbTiles: MbTilesTileSource, a tile source reading the tiles table of an MBTiles (SQLite) file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BruTile.Predefined;
using SQLite;

namespace BruTile.MbTiles
{
    public class MbTilesTileSource : ITileSource
    {
        private const double EarthRadius = 6378137.0;
        private readonly SQLiteConnectionString _connectionString;

        /// <summary>
        /// Reads name, format, bounds and zoom range from the metadata table; without minzoom and
        /// maxzoom the zoom range of the stored tiles is used. The schema is web mercator with
        /// MBTiles' TMS rows (counted from the bottom) turned into top-down rows.
        /// </summary>
        public MbTilesTileSource(SQLiteConnectionString connectionString)
        {
            _connectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));

            using (var connection = new SQLiteConnection(_connectionString))
            {
                Dictionary<string, string> metadata = connection
                    .Query<MetadataRow>("SELECT name, value FROM metadata")
                    .Where(r => r.name != null)
                    .GroupBy(r => r.name)
                    .ToDictionary(g => g.Key, g => g.First().value);

                string format = metadata.TryGetValue("format", out string f) && !string.IsNullOrEmpty(f) ? f : "png";
                Name = metadata.TryGetValue("name", out string n) && !string.IsNullOrEmpty(n) ? n : string.Empty;

                int minZoom = ParseInt(metadata, "minzoom") ?? connection.ExecuteScalar<int>("SELECT MIN(zoom_level) FROM tiles");
                int maxZoom = ParseInt(metadata, "maxzoom") ?? connection.ExecuteScalar<int>("SELECT MAX(zoom_level) FROM tiles");

                var schema = new GlobalSphericalMercator(format, minZoom, Math.Max(minZoom, maxZoom), Name);
                if (metadata.TryGetValue("bounds", out string bounds) && TryParseBounds(bounds, out Extent extent))
                    schema.Extent = extent;
                Schema = schema;
            }
        }

        public ITileSchema Schema { get; }

        public string Name { get; }

        /// <summary>
        /// The stored tile data, or null when the file has no such tile.
        /// </summary>
        public Task<byte[]> GetTileAsync(TileInfo tileInfo)
        {
            TileIndex index = tileInfo.Index;
            int tmsRow = (1 << index.Level) - 1 - index.Row;
            using (var connection = new SQLiteConnection(_connectionString))
            {
                byte[] data = connection.ExecuteScalar<byte[]>(
                    "SELECT tile_data FROM tiles WHERE zoom_level = ? AND tile_column = ? AND tile_row = ?",
                    index.Level, index.Col, tmsRow);
                return Task.FromResult(data);
            }
        }

        private static int? ParseInt(Dictionary<string, string> metadata, string key)
        {
            return metadata.TryGetValue(key, out string text)
                   && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
                ? value
                : null;
        }

        /// <summary>
        /// "left,bottom,right,top" in WGS84 degrees, turned into web mercator metres.
        /// </summary>
        private static bool TryParseBounds(string text, out Extent extent)
        {
            extent = default;
            string[] parts = text.Split(',');
            if (parts.Length != 4)
                return false;
            var values = new double[4];
            for (int i = 0; i < 4; i++)
            {
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return false;
            }
            extent = new Extent(ToMercatorX(values[0]), ToMercatorY(values[1]), ToMercatorX(values[2]), ToMercatorY(values[3]));
            return extent.Width > 0 && extent.Height > 0;
        }

        private static double ToMercatorX(double longitude) => EarthRadius * longitude * Math.PI / 180.0;

        private static double ToMercatorY(double latitude)
        {
            latitude = Math.Max(-85.05112878, Math.Min(85.05112878, latitude));
            return EarthRadius * Math.Log(Math.Tan(Math.PI / 4.0 + latitude * Math.PI / 360.0));
        }

        private class MetadataRow
        {
            // Column names of the MBTiles metadata table.
            public string name { get; set; }
            public string value { get; set; }
        }
    }
}
