using System;

namespace ElleVo.Common.Cad.SpatialIndex
{
    /// <summary>
    /// Axis-aligned bounding box given by its minimum and maximum X and Y. The constructor takes
    /// the values as they are, so callers pass the minimum first.
    /// </summary>
    public readonly struct Envelope : IEquatable<Envelope>
    {
        public Envelope(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public double MinX { get; }

        public double MinY { get; }

        public double MaxX { get; }

        public double MaxY { get; }

        /// <summary>
        /// Covers the whole plane.
        /// </summary>
        public static Envelope InfiniteBounds { get; } = new Envelope(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);

        /// <summary>
        /// Covers nothing: it intersects no envelope, and extending it by an envelope gives that
        /// envelope.
        /// </summary>
        public static Envelope EmptyBounds { get; } = new Envelope(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);

        /// <summary>
        /// Zero for an empty or inverted envelope.
        /// </summary>
        public double Area => Math.Max(MaxX - MinX, 0) * Math.Max(MaxY - MinY, 0);

        /// <summary>
        /// Half the perimeter; zero for an empty or inverted envelope.
        /// </summary>
        public double Margin => Math.Max(MaxX - MinX, 0) + Math.Max(MaxY - MinY, 0);

        /// <summary>
        /// The smallest envelope that covers both.
        /// </summary>
        public Envelope Extend(in Envelope other) =>
            new Envelope(
                Math.Min(MinX, other.MinX),
                Math.Min(MinY, other.MinY),
                Math.Max(MaxX, other.MaxX),
                Math.Max(MaxY, other.MaxY));

        /// <summary>
        /// Area shared by both envelopes; zero when they do not overlap.
        /// </summary>
        public double IntersectionArea(in Envelope other)
        {
            var width = Math.Min(MaxX, other.MaxX) - Math.Max(MinX, other.MinX);
            var height = Math.Min(MaxY, other.MaxY) - Math.Max(MinY, other.MinY);
            return Math.Max(0, width) * Math.Max(0, height);
        }

        /// <summary>
        /// True when other lies wholly inside this envelope; shared edges count as inside.
        /// </summary>
        public bool Contains(in Envelope other) =>
            MinX <= other.MinX &&
            MinY <= other.MinY &&
            MaxX >= other.MaxX &&
            MaxY >= other.MaxY;

        /// <summary>
        /// True when the envelopes overlap; touching edges count as overlapping.
        /// </summary>
        public bool Intersects(in Envelope other) =>
            other.MinX <= MaxX &&
            other.MinY <= MaxY &&
            other.MaxX >= MinX &&
            other.MaxY >= MinY;

        public bool Equals(Envelope other) =>
            MinX.Equals(other.MinX) && MinY.Equals(other.MinY) && MaxX.Equals(other.MaxX) && MaxY.Equals(other.MaxY);

        public override bool Equals(object obj) => obj is Envelope other && Equals(other);

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = MinX.GetHashCode();
                hash = hash * 397 ^ MinY.GetHashCode();
                hash = hash * 397 ^ MaxX.GetHashCode();
                return hash * 397 ^ MaxY.GetHashCode();
            }
        }

        public static bool operator ==(Envelope left, Envelope right) => left.Equals(right);

        public static bool operator !=(Envelope left, Envelope right) => !left.Equals(right);

        public override string ToString() => $"({MinX}, {MinY}) - ({MaxX}, {MaxY})";
    }
}
