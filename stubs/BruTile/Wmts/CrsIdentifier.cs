// Stand-in for BruTile: CrsIdentifier, parsing a CRS name ("EPSG:3857", OGC URN or http URI) into authority and code.
using System;

namespace BruTile.Wmts
{
    public struct CrsIdentifier
    {
        private CrsIdentifier(string authority, string version, string identifier)
        {
            Authority = authority;
            Version = version;
            Identifier = identifier;
        }

        public string Authority { get; }

        internal string Version { get; }

        public string Identifier { get; }

        /// <summary>
        /// Accepts "AUTH:CODE", "urn:ogc:def:crs:AUTH:[VERSION]:CODE" and
        /// "http://www.opengis.net/def/crs/AUTH/VERSION/CODE".
        /// </summary>
        public static bool TryParse(string text, out CrsIdentifier crs)
        {
            crs = default;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            text = text.Trim();

            if (text.StartsWith("urn:", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = text.Split(':');
                // urn:ogc:def:crs:AUTH:VERSION:CODE
                if (parts.Length != 7 || !parts[3].Equals("crs", StringComparison.OrdinalIgnoreCase)
                    || parts[4].Length == 0 || parts[6].Length == 0)
                    return false;
                crs = new CrsIdentifier(parts[4], parts[5], parts[6]);
                return true;
            }

            if (text.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || text.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                int at = text.IndexOf("/crs/", StringComparison.OrdinalIgnoreCase);
                if (at < 0)
                    return false;
                string[] parts = text.Substring(at + 5).Trim('/').Split('/');
                if (parts.Length != 3 || parts[0].Length == 0 || parts[2].Length == 0)
                    return false;
                crs = new CrsIdentifier(parts[0], parts[1], parts[2]);
                return true;
            }

            string[] pair = text.Split(':');
            if (pair.Length != 2 || pair[0].Length == 0 || pair[1].Length == 0)
                return false;
            crs = new CrsIdentifier(pair[0], string.Empty, pair[1]);
            return true;
        }

        public override string ToString() => Authority + ":" + Identifier;
    }
}
