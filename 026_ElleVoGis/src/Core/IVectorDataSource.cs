/*
 * Defines the contract for a disposable vector feature source with a reference system id. It can
 * be opened and closed, count its features, and report its extents. It also fetches the features
 * inside an envelope, with an optional maximum count and a cancellation token.
 */
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using System;
using System.Threading;

namespace ElleVo.Gis.Core
{
    public interface IVectorDataSource : IDisposable
    {
        int CrsId { get; }
        void Open();
        void Close();
        int GetFeatureCount();
        Envelope GetExtents();
        FeatureCollection GetFeatures(Envelope box, int? maxFeaturesToGet = null, CancellationToken cancellationToken = default);
    }
}
