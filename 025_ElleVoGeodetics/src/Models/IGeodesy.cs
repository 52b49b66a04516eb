/*
 * Describes a geodesy setup: the coordinate reference systems on offer, grouped by kind, the
 * working projected and vertical systems and project centre, the transformations between systems,
 * and test points for checking horizontal and vertical systems. In this contract, the working
 * systems and project centre can be read through properties but changed only through the Set
 * methods.
 */
using ElleVo.Common.Coordinates;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Models
{
    public interface IGeodesy
    {
        IEnumerable<IHorizontalCrs> AllAvailableHorizontalCrs { get; }
        IEnumerable<IGeographic2DCrs> Geographic2DSystems { get; }
        IEnumerable<IHorizontalCrs> HorizontalSystems { get; }
        IEnumerable<IProjectedCrs> ProjectedSystems { get; }
        Geographic2D ProjectCenter { get; }
        IEnumerable<IVerticalCrs> AvailableVerticalCrs { get; }
        IVerticalCrs VerticalCrs  { get; }
        IGeographic2DCrs WGS84 { get;  }
        IProjectedCrs Working { get; }
        IEnumerable<Transformation> Transformations { get; }

        void SetWorkingHorizontalCrs(IProjectedCrs item);
        void SetWorkingVerticalCrs(IVerticalCrs item);
        void SetProjectCenter(Geographic2D projectCenter);
        IReadOnlyList<HorizontalCrsTestPoint> HorizontalCrsTestPoints { get; }
        IReadOnlyList<VerticalCrsTestPoint> VerticalCrsTestPoints { get; }
    }
}
