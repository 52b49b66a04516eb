/*
 * Plain data holders for terrain results: a distance and elevation pair on a profile, a geographic
 * position with planar X/Y and elevation, and a packed grid with its point count and elevation
 * range.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.DTM
{
    public class ProfilePoint
    {
        public Length Distance { get; set; }
        public Length Elevation { get; set; }

        public override string ToString()
        {
            return $"Distance: {Distance.ToDistanceString()}, Elevation: {Elevation.ToElevationString()}";
        }
    }

    public class ProfilePointGeo
    {
        public Geographic2D Position { get; set; }
        public Length X { get; set; }
        public Length Y { get; set; }
        public Length Elevation { get; set; }

        public override string ToString()
        {
            return $"X: {X.ToDistanceString()}, Y: {Y.ToDistanceString()},Geo {Position} Elevation: {Elevation.ToElevationString()}";

        }
    }

    public class PackedGridData
    {
        public PackedGrid PackedGrid { get; set; }
        public int PointCount { get; set; }

        /// <summary>
        /// The range starts inverted, MinZ at the largest double and MaxZ at the smallest, so any
        /// real elevation compared against them replaces both; an untouched range keeps MinZ above
        /// MaxZ.
        /// </summary>
        public double MinZ { get; set; } = double.MaxValue;
        public double MaxZ { get; set; } = double.MinValue;
    }
}
