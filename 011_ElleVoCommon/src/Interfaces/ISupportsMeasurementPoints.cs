/*
 * Exposes measurement points as tuples of Guid, name and Point3D. Points are added by name and
 * position and removed by their Guid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElleVo.Common.Interfaces
{
    public interface ISupportsMeasurementPoints
    {
        IList<Tuple<Guid, string, Point3D>> MeasurementPoints { get; }
        void AddMeasurementPoint(string name, Point3D point);
        void RemoveMeasurementPoint(Guid id);
    }
}
