/*
 * Immutable value pairing integer X and Y coordinates with a double Z.
 */
namespace ElleVo.Maps3DX.Data.Terrains
{
    public readonly struct TerrainGridPoint
    {
        public TerrainGridPoint(int x, int y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public int X { get; }

        public int Y { get; }

        public double Z { get; }
    }
}
