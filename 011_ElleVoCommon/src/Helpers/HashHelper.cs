using System.Collections.Generic;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Combines the hash codes of several values into one, for GetHashCode overrides. Values that
/// are equal give equal results; null values count as 0.
/// </summary>
public static class HashHelper
{
    public static int GetHashCode<T1, T2, T3>(T1 value1, T2 value2, T3 value3)
    {
        unchecked
        {
            int hash = EqualityComparer<T1>.Default.GetHashCode(value1);
            hash = (hash * 397) ^ EqualityComparer<T2>.Default.GetHashCode(value2);
            hash = (hash * 397) ^ EqualityComparer<T3>.Default.GetHashCode(value3);
            return hash;
        }
    }
}
