/*
 * Exports a named route's nodes asynchronously, given a Geographic2D-to-Geographic2D
 * transformation, a string progress sink and a cancellation token to stop the task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Coordinates;

namespace ElleVo.NavViewCore.Routes

{
    public interface IRouteExport
    {
        Task ExportRoute(string routeName, 
            List<ExportNode> exportNodes,
            Func<Geographic2D, Geographic2D> outputTransformation, //transform back to True crs
            IProgress<string> progress,
            CancellationToken ct);
    }
}
