/*
 * A uniquely named source of Route objects.
 */
using System.Collections.Generic;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.Routes
{
    public interface IRouteProvider : IUniqueName
    {
        IEnumerable<Route> Routes { get; }
    }
}
