// Stand-in for BruTile: WmtsTileSchema, the tile schema of one WMTS layer in one tile matrix set.
using System.Collections.Generic;

namespace BruTile.Wmts
{
    public class WmtsTileSchema : TileSchema
    {
        /// <summary>
        /// The layer identifier of the capabilities document.
        /// </summary>
        public string Identifier { get; internal set; }

        internal string Title { get; set; }
        internal string Style { get; set; }
        internal string TileMatrixSet { get; set; }

        /// <summary>
        /// The TileMatrix identifier of each level.
        /// </summary>
        internal IDictionary<int, string> MatrixIdentifiers { get; } = new Dictionary<int, string>();
    }
}
