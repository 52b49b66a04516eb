/*
 * Names the four sides of a rectangular terrain tile, one enum member per border.
 */
namespace ElleVo.Maps3DX.Data.Terrains.TerrainGeneration
{
    internal enum TerrainTileBorderType
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
