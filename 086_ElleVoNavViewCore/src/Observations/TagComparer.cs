/*
 * Treats FieldDefinition objects as equal when their Tag values compare equal. A null Tag hashes
 * to 0, which stays consistent with Equals.
 */
using System.Collections.Generic;

using ElleVo.Common;

namespace ElleVo.NavViewCore.Observations
{
    class TagComparer : IEqualityComparer<FieldDefinition>
    {
        public bool Equals(FieldDefinition x, FieldDefinition y)
        {
            return x.Tag == y.Tag;
        }

        public int GetHashCode(FieldDefinition obj)
        {
            return obj.Tag?.GetHashCode() ?? 0;
        }
    }
}
