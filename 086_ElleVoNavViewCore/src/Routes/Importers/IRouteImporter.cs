/*
 * Imports routes from a file asynchronously, taking a key, a radius option, preloaded settings and
 * a selected CRS, and returns the routes together with ImportSettings and a horizontal CRS.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Routes.Importers
{
    public interface IRouteImporter
    {
        Task<(IEnumerable<Route> routes, ImportSettings settings, IHorizontalCrs crs)> ImportFromFileAsync(
           string filename,
           string key,
           bool withRadius,
           ImportSettings preloadedSettings,
           IHorizontalCrs selectedCrs);
    }
}
