using System;
using ElleVo.WebView2.Models;
using Xunit;

namespace ElleVo.WebView2.Tests
{
    public class WebView2InstallTests
    {
        [Theory]
        // The runtime reports a plain version for the stable WebView2 runtime and appends the
        // channel name for a preview Edge ("86.0.616.0 canary"); nothing found is reported empty.
        [InlineData("120.0.2210.91", InstallType.WebView2)]
        [InlineData("121.0.2277.4 beta", InstallType.EdgeChromiumBeta)]
        [InlineData("122.0.2311.0 dev", InstallType.EdgeChromiumDev)]
        [InlineData("86.0.616.0 canary", InstallType.EdgeChromiumCanary)]
        [InlineData("", InstallType.NotInstalled)]
        // A string naming two channels resolves dev before beta before canary.
        [InlineData("1.0 beta canary", InstallType.EdgeChromiumBeta)]
        [InlineData("1.0 canary dev", InstallType.EdgeChromiumDev)]
        public void InstallType_FollowsTheChannelInTheVersion(string version, InstallType expected)
        {
            Assert.Equal(expected, new InstallInfo(version).InstallType);
        }

        [Fact]
        public void GetInfo_WithoutRuntime_ReportsNotInstalled()
        {
            // The WebView2 runtime exists only on Windows; elsewhere the runtime query fails and
            // that failure must come back as "not installed", not as an exception.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return;

            var info = WebView2Install.GetInfo();

            Assert.Equal("", info.Version);
            Assert.Equal(InstallType.NotInstalled, info.InstallType);
        }
    }
}
