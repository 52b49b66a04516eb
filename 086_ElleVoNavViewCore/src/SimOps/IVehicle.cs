/*
 * A uniquely named vehicle with MMSI, priority, position, heading, reference offsets and anchors,
 * plus 2D CAD geometry built for a given projected CRS.
 */
using System.Collections.Generic;
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.SimOps
{
    public interface IVehicle : IUniqueName
    {
        IReadOnlyList<AutoCadEntity> GetGeometry2DEntities(IProjectedCrs crs);
        int Mmsi { get; }
        int Priority { get; }
        Geographic2D Geographic2D { get; }
        Angle Heading { get; }
        IReadOnlyList<IReferenceOffset> Offsets { get; }
        IReadOnlyList<IAnchor> Anchors { get; }
    }
}
