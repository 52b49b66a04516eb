using System;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    public class DoubleFormatterTests
    {
        // The "#.##0" options group with a dot and use a comma as decimal point.
        [Fact]
        public void DotGroupedOptionsGroupThousands()
        {
            Assert.Equal("1.234,57", DoubleFormatter.CreateFormatter("#.##0,00").Format(new DoubleObservation(TimeSpan.Zero, 1234.5678)));
        }
    }
}
