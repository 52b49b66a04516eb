using System;

namespace ElleVo.Common.Helpers;

public static partial class GuidEncoder
{
    /// <summary>
    /// The short text of a GUID given in one of the usual text forms (with or without braces and
    /// dashes). Throws a FormatException for a text that is no GUID.
    /// </summary>
    public static string Encode(string guid)
    {
        if (guid == null)
            throw new ArgumentNullException(nameof(guid));
        return Encode(Guid.Parse(guid));
    }
}
