/*
 * Named processor for polyline entities: a can-process check, Caliburn.Micro results from
 * processing, and child processors.
 */
using Caliburn.Micro;
using ElleVo.Common.Cad;
using ElleVo.Common.Interfaces;
using System.Collections.Generic;

namespace ElleVo.NavViewCore {
    public interface IProcessPolyline : IUniqueName {
        IEnumerable<IResult> Process(PolylineEntity polyline);
        bool CanProcess(PolylineEntity polyline);
        IEnumerable<IProcessPolyline> Children { get; }
    }
}
