/*
 * Reads TideRecord lists from a named file, with blocking and Task-returning variants of the same
 * load.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using ElleVo.NavViewCore.Tides;

namespace ElleVo.Surface.Tides.Importers
{
    public interface ITideImporter
    {
        IList<TideRecord> LoadTides(string filename);
        Task<IList<TideRecord>> LoadTidesAsync(string fileName);
    }
}
