/*
 * Disposable point source that yields Point3D values as an IEnumerable, plus an estimated count
 * and a no-data value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElleVo.Surface.SqlSurface.Models
{
    internal interface IPoint3DImporter : IDisposable
    {
        int EstimatedNumPoints { get; }
        double NoDataValue { get; }
        IEnumerable<Point3D> LoadPoints();
    }
}
