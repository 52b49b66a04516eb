using System;
using System.Linq;
using System.Windows.Media.Media3D; // for Point3D

namespace ElleVo.Maps3DX.Data.Terrains.TerrainGeneration
{
    /// <summary>
    /// Delegate used by terrain creation code to convert point coordinates from
    /// original input grid space to another space. Additionally the function allows Z value ("elevation") to
    /// be overridden with a given value.
    /// </summary>
    /// <param name="pointColumn">Column (X coordinate) of original point as it appears in terrain input grid space, without spacing applied.</param>
    /// <param name="pointRow">Row (Y coordinate) of original point as it appears in terrain input grid space, without spacing applied.</param>
    /// <param name="gridZValueOverride">Use this Z value ("elevation") for generated point.</param>
    /// <returns>Point in the output point coordinate space.</returns>
    public delegate Point3D TerrainCreatorGetPointOutputCoordinatesDelegate(int pointColumn, int pointRow, double gridZValueOverride);
}
