/*
 * A read-only spatial query surface with an item count, a parameterless Search and a Search
 * filtered by an Envelope passed by in reference. It is covariant in T, so an index of a derived
 * type can stand in for an index of its base type.
 */
using System.Collections.Generic;

namespace ElleVo.Common.Cad.SpatialIndex
{
    public interface ISpatialIndex<out T> : ISpatialData
    {
        int  Count { get; }
        IReadOnlyList<T> Search();
        IReadOnlyList<T> Search(in Envelope boundingBox);
    }
}
