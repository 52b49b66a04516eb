using System;
using ElleVo.IO.Nasnet.DataSentences;
using Xunit;

namespace ElleVo.IO.Nasnet.Tests;

public class NasnetPosDataSentenceTests
{
    private static readonly string[] Fields =
        "$PNASPOS,123000.00,ROV1,5930.000,N,01015.000,W,112.5,0.25,4,1,*00".Split(',');

    // A decode with a real CRS is not tested: Geodesy.Instance is not set up in the tests, and
    // IGeographic2DCrs is too wide to fake here.
    [Fact]
    public void Decode_WithoutInputCrs_Throws()
    {
        Assert.Throws<ArgumentNullException>(() => new NasnetPosDataSentence(TimeSpan.Zero, Fields, null));
    }
}
