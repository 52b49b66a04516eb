// Stand-in for BruTile: TileIndex, the column, row and zoom level of one tile (the key of the tile caches).
using System;

namespace BruTile
{
    public struct TileIndex : IEquatable<TileIndex>, IComparable<TileIndex>
    {
        public TileIndex(int col, int row, int level)
        {
            Col = col;
            Row = row;
            Level = level;
        }

        public int Col { get; }
        public int Row { get; }
        public int Level { get; }

        public bool Equals(TileIndex other) => Col == other.Col && Row == other.Row && Level == other.Level;

        public override bool Equals(object obj) => obj is TileIndex other && Equals(other);

        public override int GetHashCode()
        {
            unchecked
            {
                return (((Level * 397) ^ Col) * 397) ^ Row;
            }
        }

        /// <summary>
        /// Orders by level, then column, then row.
        /// </summary>
        public int CompareTo(TileIndex other)
        {
            if (Level != other.Level) return Level.CompareTo(other.Level);
            if (Col != other.Col) return Col.CompareTo(other.Col);
            return Row.CompareTo(other.Row);
        }

        public override string ToString() => $"{Level}/{Col}/{Row}";
    }
}
