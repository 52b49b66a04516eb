/*
 * Asynchronously reads the layer list of a named CAD file and accepts a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common.Cad
{
    public interface ICadLayerLoader
    {
        Task<List<CadLayer>> LoadLayersAsync(string fileName, CancellationToken cancellationToken);
    }
}
