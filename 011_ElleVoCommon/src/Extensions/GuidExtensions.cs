using System;

using ElleVo.Common.Helpers;

namespace ElleVo.Common.Extensions;

public static class GuidExtensions
{
    /// <summary>
    /// The GUID of the other id within this one (GuidHelpers.Combine): the same pair always gives
    /// the same GUID.
    /// </summary>
    public static Guid Combine(this Guid id, Guid other)
    {
        return GuidHelpers.Combine(id, other);
    }
}
