using System.Text;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Shows bytes as two-digit upper-case hex values separated by spaces, e.g. "0A FF 12".
/// </summary>
public class HexDataToStringConverterStrategy : DataToStringConverterStrategy
{
    protected override string ConvertBytes(byte[] data, int offset, int count)
    {
        var builder = new StringBuilder(count * 3);
        for (var i = offset; i < offset + count; i++)
        {
            if (i > offset)
            {
                builder.Append(' ');
            }

            builder.Append(data[i].ToString("X2"));
        }

        return builder.ToString();
    }
}
