/*
 * Writes a route's export nodes through a formatter; it is IDisposable, so callers dispose it.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Routes
{
    public interface IRouteExporter : IDisposable
    {
        void Export(IRoute route, IList<ExportNode> nodes, IRouteFormatter nodeFormatter);
    }
}
