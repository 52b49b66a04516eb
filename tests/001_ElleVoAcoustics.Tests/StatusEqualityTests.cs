/*
 * ConfigurationStatus6G and ModemStatus6G must return false, not throw, when Equals is given null.
 */
using System;
using ElleVo.Acoustics.Models;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class StatusEqualityTests
    {
        [Fact]
        public void StatusComparedWithNullIsNotEqual()
        {
            Assert.False(new ConfigurationStatus6G(DateTime.UtcNow).Equals(null));
            Assert.False(new ModemStatus6G(DateTime.UtcNow).Equals(null));
        }
    }
}
