using System;

namespace ElleVo.Common.Helpers;

/// <summary>
/// A GUID as a short text (22 characters of URL- and file-safe base 64: '-' and '_' in place of
/// '+' and '/', no padding), for keys and names where the 36 character form is too long.
/// </summary>
public static partial class GuidEncoder
{
    public static string Encode(Guid guid)
    {
        return Convert.ToBase64String(guid.ToByteArray())
            .Replace('/', '_')
            .Replace('+', '-')
            .Substring(0, 22);
    }

    /// <summary>
    /// Reads what Encode wrote; a text in the usual GUID form is read as well.
    /// Throws a FormatException for anything else.
    /// </summary>
    public static Guid Decode(string encoded)
    {
        if (encoded == null)
            throw new ArgumentNullException(nameof(encoded));

        if (encoded.Length != 22)
        {
            return Guid.Parse(encoded);
        }

        var base64 = encoded.Replace('_', '/').Replace('-', '+') + "==";
        return new Guid(Convert.FromBase64String(base64));
    }
}
