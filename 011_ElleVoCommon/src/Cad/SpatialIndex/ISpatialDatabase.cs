/*
 * A spatial index whose contents can be changed: items can be inserted or deleted one at a time,
 * bulk loaded, or cleared.
 */
using System.Collections.Generic;

namespace ElleVo.Common.Cad.SpatialIndex
{
    public interface ISpatialDatabase<T> : ISpatialIndex<T>, ISpatialData
    {
        void Insert(T item);
        void Delete(T item);
        void Clear();
        void BulkLoad(IEnumerable<T> items);
    }
}
