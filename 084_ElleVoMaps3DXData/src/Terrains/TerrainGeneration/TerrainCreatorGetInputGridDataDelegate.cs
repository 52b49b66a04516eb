using System;
using System.Linq;

namespace ElleVo.Maps3DX.Data.Terrains.TerrainGeneration
{
    /// <summary>
    /// Delegate used by terrain creation code to get a portion of terrain Z value / elevation data
    /// starting at upper left corner (startColumn, startRow) and ending at
    /// lower right corner (endColumn, endRow), with data taken from original input grid
    /// with given spacing. Values of startColumn, startRow, endColumn, endRow, spacing are expressed as
    /// coordinates in terrain input data grid space.
    /// </summary>
    /// <param name="startColumn">Column (X coordinate) in terrain input grid to start from. Spacing is not applied.</param>
    /// <param name="startRow">Row (Y coordinate) in terrain input grid to start from. Spacing is not applied.</param>
    /// <param name="endColumn">Column (X coordinate) in terrain input grid to end to. Spacing is not applied.</param>
    /// <param name="endRow">Row (Y coordinate) in terrain input grid to end to. Spacing is not applied.</param>
    /// <param name="spacing">Spacing used when taking data from the input grid.</param>
    /// <returns>Terrain Z value data so that the (startColumn, startRow) is upper left corner
    /// and (endColumn, endRow) is lower right corner of returned 2 dimensional array.</returns>
    public delegate double[][] TerrainCreatorGetInputGridDataDelegate(int startColumn, int startRow, int endColumn, int endRow, int spacing);
}
