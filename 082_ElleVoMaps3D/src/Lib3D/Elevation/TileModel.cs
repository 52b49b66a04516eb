/*
 * Mirrors a Tile tree node for node, pairing each tile with a settable IsVisible flag. The
 * constructor follows tile.HasChildren recursively, so the whole model tree exists, with the same
 * shape as the tiles, as soon as the root is created.
 */
namespace ElleVo.Maps3D.Lib3D.Elevation
{
    #region

    using System.Collections;
    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// Tile Model
    /// </summary>
    public class TileModel : IEnumerable<TileModel>
    {
        public TileModel(Tile tile)
        {
            Tile = tile;
            if (tile.HasChildren)
            {
                Child00 = new TileModel(tile.Child00);
                Child10 = new TileModel(tile.Child10);
                Child01 = new TileModel(tile.Child01);
                Child11 = new TileModel(tile.Child11);
            }
        }

        public Tile Tile { get; private set; }

        public TileModel Child00 { get; private set; }

        public TileModel Child10 { get; private set; }

        public TileModel Child01 { get; private set; }

        public TileModel Child11 { get; private set; }

        public bool HasChildren => Child00 != null;

        /// <summary>
        /// Starts false on every node; nothing in this class changes it.
        /// </summary>
        public bool IsVisible { get; set; }

        #region

        /// <summary>
        /// Yields the child models in the same 00, 10, 01, 11 order as Tile, or nothing for a leaf.
        /// </summary>
        public IEnumerator<TileModel> GetEnumerator()
        {
            if (!HasChildren)
                yield break;

            yield return Child00;
            yield return Child10;
            yield return Child01;
            yield return Child11;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #endregion
    }
}
