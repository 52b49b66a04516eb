/*
 * An equality comparer that treats two SpatialMapGraphic wrappers as equal when they wrap the same
 * MapGraphic instance. This lets duplicate wrappers be merged, for example with Distinct. Two
 * nulls are equal, and a null never equals a non-null.
 */
using System.Collections.Generic;
using ElleVo.Common.Cad.SpatialIndex;

namespace ElleVo.Maps
{
    public class SameMapGraphicObject : EqualityComparer<SpatialMapGraphic>
    {
        public override bool Equals(SpatialMapGraphic item1, SpatialMapGraphic item2)
        {
            if (item1 == null && item2 == null)
            {
                return true;
            }

            if (item1 == null || item2 == null)
            {
                return false;
            }

            return ReferenceEquals(item1.MapGraphic, item2.MapGraphic);
        }

        public override int GetHashCode(SpatialMapGraphic obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // MapGraphic does not override GetHashCode, so this is the default reference-based
            // hash, which agrees with the ReferenceEquals test in Equals. A null wrapper or a null
            // MapGraphic hashes to 0.
            return obj.MapGraphic?.GetHashCode() ?? 0;
        }
    }
}
