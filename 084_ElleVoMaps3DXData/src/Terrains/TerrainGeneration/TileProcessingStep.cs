/*
 * Names two tile processing stages: triangulating the tile and generating its normal vectors.
 */
namespace ElleVo.Maps3DX.Data.Terrains.TerrainGeneration
{
    internal enum TileProcessingStep
    {
        TileTriangulation,
        NormalVectorsGeneration
    }
}
