// Stand-in for BruTile: Extent, an axis-aligned rectangle in the units of a tile schema.
using System;

namespace BruTile
{
    public struct Extent : IEquatable<Extent>
    {
        /// <summary>
        /// Takes minX, minY, maxX, maxY; swapped bounds are put in order.
        /// </summary>
        public Extent(double minX, double minY, double maxX, double maxY)
        {
            MinX = Math.Min(minX, maxX);
            MinY = Math.Min(minY, maxY);
            MaxX = Math.Max(minX, maxX);
            MaxY = Math.Max(minY, maxY);
        }

        public double MinX { get; }
        public double MinY { get; }
        public double MaxX { get; }
        public double MaxY { get; }

        public double CenterX => (MinX + MaxX) / 2.0;
        public double CenterY => (MinY + MaxY) / 2.0;
        public double Width => MaxX - MinX;
        public double Height => MaxY - MinY;

        /// <summary>
        /// True when the two rectangles overlap (touching edges do not count).
        /// </summary>
        public bool Intersects(Extent other)
        {
            return !(other.MinX >= MaxX || other.MaxX <= MinX || other.MinY >= MaxY || other.MaxY <= MinY);
        }

        /// <summary>
        /// The overlap of the two rectangles; callers check Intersects first.
        /// </summary>
        public Extent Intersect(Extent other)
        {
            return new Extent(
                Math.Max(MinX, other.MinX), Math.Max(MinY, other.MinY),
                Math.Min(MaxX, other.MaxX), Math.Min(MaxY, other.MaxY));
        }

        public bool Equals(Extent other)
        {
            return MinX == other.MinX && MinY == other.MinY && MaxX == other.MaxX && MaxY == other.MaxY;
        }

        public override bool Equals(object obj) => obj is Extent other && Equals(other);

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = MinX.GetHashCode();
                hash = (hash * 397) ^ MinY.GetHashCode();
                hash = (hash * 397) ^ MaxX.GetHashCode();
                return (hash * 397) ^ MaxY.GetHashCode();
            }
        }

        public override string ToString() => FormattableString.Invariant($"{MinX},{MinY},{MaxX},{MaxY}");
    }
}
