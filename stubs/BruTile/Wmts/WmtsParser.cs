// Stand-in for BruTile: WmtsParser, reading a WMTS 1.0.0 capabilities document into one HttpTileSource per layer and tile matrix set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BruTile.Web;

namespace BruTile.Wmts
{
    /// <summary>
    /// Reads a WMTS capabilities stream into tile sources. Parse indexes the TileMatrixSet elements
    /// by identifier, then adds one HttpTileSource for each Layer and each of its
    /// TileMatrixSetLinks that names a known set; a layer with neither a tile ResourceURL template
    /// nor a KVP GetTile address is skipped. CreateSchema orders a set's TileMatrix elements by
    /// falling ScaleDenominator, so level 0 is the coarsest, and turns each scale into units per
    /// pixel as scale times 0.00028 divided by metres per unit: 559082264 × 0.00028 ≈ 156543 for a
    /// metric CRS. It takes the extent from the coarsest matrix and swaps the TopLeftCorner axes
    /// when the chosen interpretation puts the second coordinate first. Each request closure builds
    /// the tile address when it is called, either by filling template placeholders without regard
    /// to case or by appending KVP GetTile parameters. Elements are matched by local name only, so
    /// XML namespaces are ignored.
    /// </summary>
    public static class WmtsParser
    {
        /// <summary>
        /// OGC standardized rendering pixel size in metres (0.28 mm).
        /// </summary>
        private const double StandardPixelSize = 0.00028;

        /// <summary>
        /// Metres per degree on the WGS84 equator: 6378137 * 2 * pi / 360.
        /// </summary>
        private const double MetersPerDegree = 6378137.0 * 2.0 * Math.PI / 360.0;

        /// <summary>
        /// Layers use their default style (or the first one), the format of their tile
        /// ResourceURL (or their first Format) and the RESTful ResourceURL template; without a
        /// template the KVP GetTile address of OperationsMetadata is used.
        /// </summary>
        public static IEnumerable<HttpTileSource> Parse(Stream source,
            BoundingBoxAxisOrderInterpretation bbaoi = BoundingBoxAxisOrderInterpretation.Natural)
        {
            XDocument document = XDocument.Load(source);
            XElement root = document.Root ?? throw new FormatException("The WMTS capabilities document is empty.");
            XElement contents = Child(root, "Contents") ?? throw new FormatException("The WMTS capabilities have no Contents.");

            var matrixSets = Children(contents, "TileMatrixSet")
                .Where(e => Value(e, "Identifier") != null)
                .GroupBy(e => Value(e, "Identifier"))
                .ToDictionary(g => g.Key, g => g.First());
            string kvpUrl = GetKvpGetTileUrl(root);

            var result = new List<HttpTileSource>();
            foreach (XElement layer in Children(contents, "Layer"))
            {
                string identifier = Value(layer, "Identifier");
                string title = Value(layer, "Title") ?? identifier;
                XElement styleElement = Children(layer, "Style").FirstOrDefault(s => (string)s.Attribute("isDefault") == "true")
                                        ?? Children(layer, "Style").FirstOrDefault();
                string style = styleElement != null ? Value(styleElement, "Identifier") ?? string.Empty : string.Empty;

                XElement resource = Children(layer, "ResourceURL")
                    .FirstOrDefault(r => string.Equals((string)r.Attribute("resourceType"), "tile", StringComparison.OrdinalIgnoreCase));
                string format = (string)resource?.Attribute("format") ?? Value(layer, "Format") ?? "image/png";
                string template = (string)resource?.Attribute("template");
                if (template == null && kvpUrl == null)
                    continue;

                foreach (XElement link in Children(layer, "TileMatrixSetLink"))
                {
                    string setName = Value(link, "TileMatrixSet");
                    if (setName == null || !matrixSets.TryGetValue(setName, out XElement matrixSet))
                        continue;

                    WmtsTileSchema schema = CreateSchema(matrixSet, bbaoi);
                    schema.Identifier = identifier;
                    schema.Title = title;
                    schema.Name = title;
                    schema.Style = style;
                    schema.Format = format;
                    schema.TileMatrixSet = setName;

                    Func<TileInfo, Uri> request = template != null
                        ? CreateRestRequest(template, schema)
                        : CreateKvpRequest(kvpUrl, schema);
                    result.Add(new HttpTileSource(schema, request, title, null, null));
                }
            }
            return result;
        }

        private static WmtsTileSchema CreateSchema(XElement matrixSet, BoundingBoxAxisOrderInterpretation bbaoi)
        {
            string supportedCrs = Value(matrixSet, "SupportedCRS") ?? string.Empty;
            bool hasCrs = CrsIdentifier.TryParse(supportedCrs, out CrsIdentifier crs);
            bool geographic = hasCrs && IsGeographic(crs);
            bool yFirst = bbaoi == BoundingBoxAxisOrderInterpretation.Geographic
                          || (bbaoi == BoundingBoxAxisOrderInterpretation.CRS && geographic && !IsCrs84(crs));
            double metersPerUnit = geographic ? MetersPerDegree : 1.0;

            var schema = new WmtsTileSchema
            {
                Srs = hasCrs ? crs.Authority.ToUpperInvariant() + ":" + crs.Identifier : supportedCrs,
            };

            var matrices = Children(matrixSet, "TileMatrix")
                .Select(m => new
                {
                    Identifier = Value(m, "Identifier"),
                    Scale = ParseDouble(Value(m, "ScaleDenominator")),
                    TopLeft = ParsePoint(Value(m, "TopLeftCorner"), yFirst),
                    TileWidth = (int)ParseDouble(Value(m, "TileWidth") ?? "256"),
                    TileHeight = (int)ParseDouble(Value(m, "TileHeight") ?? "256"),
                    MatrixWidth = (long)ParseDouble(Value(m, "MatrixWidth") ?? "0"),
                    MatrixHeight = (long)ParseDouble(Value(m, "MatrixHeight") ?? "0"),
                })
                .OrderByDescending(m => m.Scale)
                .ToList();

            int level = 0;
            foreach (var matrix in matrices)
            {
                double unitsPerPixel = matrix.Scale * StandardPixelSize / metersPerUnit;
                schema.Resolutions[level] = new Resolution(level, unitsPerPixel, matrix.TileWidth, matrix.TileHeight,
                    matrix.TopLeft.Item1, matrix.TopLeft.Item2, matrix.MatrixWidth, matrix.MatrixHeight, matrix.Scale);
                schema.MatrixIdentifiers[level] = matrix.Identifier;
                level++;
            }

            // The schema extent is the area of the coarsest matrix.
            if (matrices.Count > 0 && schema.Resolutions[0].MatrixWidth > 0 && schema.Resolutions[0].MatrixHeight > 0)
            {
                Resolution coarsest = schema.Resolutions[0];
                schema.Extent = new Extent(coarsest.Left,
                    coarsest.Top - coarsest.MatrixHeight * coarsest.TileHeight * coarsest.UnitsPerPixel,
                    coarsest.Left + coarsest.MatrixWidth * coarsest.TileWidth * coarsest.UnitsPerPixel,
                    coarsest.Top);
            }
            return schema;
        }

        private static Func<TileInfo, Uri> CreateRestRequest(string template, WmtsTileSchema schema)
        {
            return tileInfo =>
            {
                string url = template
                    .Replace("{TileMatrixSet}", schema.TileMatrixSet, StringComparison.OrdinalIgnoreCase)
                    .Replace("{TileMatrix}", schema.MatrixIdentifiers[tileInfo.Index.Level], StringComparison.OrdinalIgnoreCase)
                    .Replace("{TileRow}", tileInfo.Index.Row.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)
                    .Replace("{TileCol}", tileInfo.Index.Col.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)
                    .Replace("{Style}", schema.Style, StringComparison.OrdinalIgnoreCase);
                return new Uri(url);
            };
        }

        private static Func<TileInfo, Uri> CreateKvpRequest(string baseUrl, WmtsTileSchema schema)
        {
            return tileInfo =>
            {
                string separator = baseUrl.Contains("?") ? (baseUrl.EndsWith("?") || baseUrl.EndsWith("&") ? string.Empty : "&") : "?";
                string url = baseUrl + separator + string.Join("&",
                    "SERVICE=WMTS",
                    "REQUEST=GetTile",
                    "VERSION=1.0.0",
                    "LAYER=" + Uri.EscapeDataString(schema.Identifier ?? string.Empty),
                    "STYLE=" + Uri.EscapeDataString(schema.Style ?? string.Empty),
                    "TILEMATRIXSET=" + Uri.EscapeDataString(schema.TileMatrixSet ?? string.Empty),
                    "TILEMATRIX=" + Uri.EscapeDataString(schema.MatrixIdentifiers[tileInfo.Index.Level] ?? string.Empty),
                    "TILEROW=" + tileInfo.Index.Row.ToString(CultureInfo.InvariantCulture),
                    "TILECOL=" + tileInfo.Index.Col.ToString(CultureInfo.InvariantCulture),
                    "FORMAT=" + Uri.EscapeDataString(schema.Format ?? string.Empty));
                return new Uri(url);
            };
        }

        private static string GetKvpGetTileUrl(XElement root)
        {
            XElement operations = Child(root, "OperationsMetadata");
            XElement getTile = operations == null ? null : Children(operations, "Operation").FirstOrDefault(o => (string)o.Attribute("name") == "GetTile");
            XElement get = getTile?.Descendants().FirstOrDefault(e => e.Name.LocalName == "Get");
            return (string)get?.Attributes().FirstOrDefault(a => a.Name.LocalName == "href");
        }

        private static bool IsGeographic(CrsIdentifier crs)
        {
            if (IsCrs84(crs))
                return true;
            if (!crs.Authority.Equals("EPSG", StringComparison.OrdinalIgnoreCase))
                return false;
            // EPSG codes 4000-4999 are the geographic 2D/3D CRSs (4326 WGS84, 4258 ETRS89, ...).
            return int.TryParse(crs.Identifier, NumberStyles.Integer, CultureInfo.InvariantCulture, out int code)
                   && code >= 4000 && code < 5000;
        }

        private static bool IsCrs84(CrsIdentifier crs)
        {
            return crs.Authority.Equals("OGC", StringComparison.OrdinalIgnoreCase)
                   && crs.Identifier.Equals("CRS84", StringComparison.OrdinalIgnoreCase);
        }

        private static Tuple<double, double> ParsePoint(string text, bool yFirst)
        {
            string[] parts = (text ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
                throw new FormatException($"Invalid TopLeftCorner '{text}'.");
            double a = ParseDouble(parts[0]);
            double b = ParseDouble(parts[1]);
            return yFirst ? Tuple.Create(b, a) : Tuple.Create(a, b);
        }

        private static double ParseDouble(string text)
        {
            return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string Replace(this string text, string oldValue, string newValue, StringComparison comparison)
        {
            int at = text.IndexOf(oldValue, comparison);
            while (at >= 0)
            {
                text = text.Substring(0, at) + newValue + text.Substring(at + oldValue.Length);
                at = text.IndexOf(oldValue, at + newValue.Length, comparison);
            }
            return text;
        }

        private static XElement Child(XElement parent, string localName) => Children(parent, localName).FirstOrDefault();

        private static IEnumerable<XElement> Children(XElement parent, string localName) =>
            parent.Elements().Where(e => e.Name.LocalName == localName);

        private static string Value(XElement parent, string localName) => ((string)Child(parent, localName))?.Trim();
    }
}
