/*
 * Contract for disposable sources that build PackedGridData asynchronously, reporting text
 * progress and honouring cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using ElleVo.NavViewCore.DTM;

namespace ElleVo.Surface.SqlSurface.Models
{
    internal interface IPackedGridImporter : IDisposable
    {
        int EstimatedNumPoints { get; }
        double NoDataValue { get; }
        /// <summary>
        /// Callers omitting them get precision 0.05 and tile size 16.
        /// </summary>
        Task<PackedGridData> LoadPackedGridAsync(IProgress<string> progress, CancellationToken cancellationToken,
                                                 double precision = 0.05, int tileSize = 16);
    }
}
