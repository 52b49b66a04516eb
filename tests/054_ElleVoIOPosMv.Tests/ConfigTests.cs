/*
 * Checks that copying a Config through its copy constructor carries TimeOffset, starting from the
 * uninitialized Config that PosMvRecords.Parent builds.
 */
using System;
using ElleVo.IO.PosMv.Models;
using Xunit;

namespace ElleVo.IO.PosMv.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void CopyKeepsTheTimeOffset()
        {
            var config = new PosMvRecords.Parent().Config;
            config.TimeOffset = new DateTime(2024, 5, 6, 0, 0, 0, DateTimeKind.Utc);

            Assert.Equal(config.TimeOffset, new Config(config).TimeOffset);
        }
    }
}
