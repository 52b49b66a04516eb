using System;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Turns received or sent bytes into text for display: ASCII for text protocols, hex for binary ones.
/// </summary>
public abstract class DataToStringConverterStrategy
{
    /// <summary>
    /// The text of the first <paramref name="maxCount"/> bytes of <paramref name="data"/> (all of
    /// them if there are fewer); "..." marks bytes left out. Null data gives an empty string.
    /// </summary>
    public string Convert(byte[] data, int maxCount)
    {
        if (data == null)
        {
            return string.Empty;
        }

        return Convert(data, 0, data.Length, maxCount);
    }

    /// <summary>
    /// The text of the bytes data[offset .. offset + count), at most <paramref name="maxCount"/> of them.
    /// </summary>
    public string Convert(byte[] data, int offset, int count, int maxCount)
    {
        if (data == null)
        {
            return string.Empty;
        }

        if (offset < 0 || offset > data.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(offset));
        }

        count = Math.Max(0, Math.Min(count, data.Length - offset));
        var shown = Math.Max(0, Math.Min(count, maxCount));
        var text = ConvertBytes(data, offset, shown);
        return shown < count ? text + "..." : text;
    }

    protected abstract string ConvertBytes(byte[] data, int offset, int count);
}
