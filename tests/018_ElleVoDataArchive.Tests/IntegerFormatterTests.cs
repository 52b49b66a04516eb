/*
 * Checks the integer cell formatter built from a format string. The missing-value marker must give
 * an empty cell, and a dot-grouped pattern must group thousands with a dot.
 */
using System;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    public class IntegerFormatterTests
    {
        // Int32.MinValue marks a time with no recorded value.
        [Fact]
        public void MissingValueGivesAnEmptyCell()
        {
            Assert.Equal(string.Empty, IntegerFormatter.CreateFormatter("0").Format(new IntegerObservation(TimeSpan.Zero, int.MinValue)));
        }

        [Fact]
        public void DotGroupedOptionGroupsThousands()
        {
            Assert.Equal("1.234", IntegerFormatter.CreateFormatter("#.##0").Format(new IntegerObservation(TimeSpan.Zero, 1234)));
        }
    }
}
