/*
 * Two choices for the terrain color map's Z source: input or output CRS.
 */
namespace ElleVo.Maps3DX.Terrains
{
	public enum TerrainColorMapZSource
	{
		InputCrsZ,
		OutputCrsZ
	}
}
