using System.Collections.Generic;
using ElleVo.IO.ConfigurableOutput.Models;
using Xunit;

namespace ElleVo.IO.ConfigurableOutput.Tests;

public class OutputStringTests
{
    private static OutputString Create(string prefix, params string[] values)
    {
        var output = new OutputString(null) { HasPrefix = true, Prefix = prefix, AppendChecksum = true };
        var fields = new List<DataFormatter>();
        foreach (var value in values)
        {
            fields.Add(new StringFormatter(new CustomString { StringValue = value }));
        }
        output.OutputFields = fields;
        return output;
    }

    // Checksum by hand: 'A' 0x41 ^ 'B' 0x42 ^ ',' 0x2C ^ 'C' 0x43 = 0x6C.
    [Fact]
    public void ToFormattedString_JoinsPrefixAndFieldsWithChecksumAndNewLine()
    {
        Assert.Equal("$AB,C*6C\r\n", Create("$AB", "C").ToFormattedString());
    }

    // Without a leading '$' or '!' the string is not NMEA, so no checksum is appended.
    [Fact]
    public void ToFormattedString_NonNmeaString_GetsNoChecksum()
    {
        var output = Create("AB", "C");
        output.DelimiterType = DelimiterType.Tab;
        output.NewLineType = NewLineType.LF;

        Assert.Equal("AB\tC\n", output.ToFormattedString());
    }
}
