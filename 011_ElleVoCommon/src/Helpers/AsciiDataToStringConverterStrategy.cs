using System.Text;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Shows bytes as ASCII text. Carriage return and line feed show as &lt;CR&gt; and &lt;LF&gt;, other
/// control and non-ASCII bytes as their hex value in angle brackets, e.g. &lt;02&gt;.
/// </summary>
public class AsciiDataToStringConverterStrategy : DataToStringConverterStrategy
{
    protected override string ConvertBytes(byte[] data, int offset, int count)
    {
        var builder = new StringBuilder(count);
        for (var i = offset; i < offset + count; i++)
        {
            var b = data[i];
            if (b == '\r')
            {
                builder.Append("<CR>");
            }
            else if (b == '\n')
            {
                builder.Append("<LF>");
            }
            else if (b < 0x20 || b > 0x7E)
            {
                builder.Append('<').Append(b.ToString("X2")).Append('>');
            }
            else
            {
                builder.Append((char)b);
            }
        }

        return builder.ToString();
    }
}
