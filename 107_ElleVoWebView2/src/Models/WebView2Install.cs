/*
 * Reports whether a WebView2 runtime is available and which channel it comes from. GetInfo asks
 * CoreWebView2Environment for the available browser version string and wraps it in an InstallInfo,
 * whose InstallType sorts that string by substring.
 */
using System;
using System.Linq;
using Microsoft.Web.WebView2.Core;

namespace ElleVo.WebView2.Models
{
    public static class WebView2Install
    {
        public static InstallInfo GetInfo()
        {
            var version = GetWebView2Version();

            return new InstallInfo(version);
        }

        private static string GetWebView2Version()
        {
            try
            {
                var version = CoreWebView2Environment.GetAvailableBrowserVersionString();
                return version;
            }
            catch (Exception)
            {
                // Any lookup failure becomes an empty string, which InstallInfo maps to
                // NotInstalled.
                return "";
            }
        }
    }

    public class InstallInfo
    {
        public InstallInfo(string version) => Version = version;

        public string Version { get; }

        public InstallType InstallType
        {
            get
            {
                // Checks run in the order dev, beta, canary, so the first match wins. A purely
                // numeric version contains none of these words and falls through to WebView2.
                // Contains is case-sensitive.
                if (Version.Contains("dev"))
                    return InstallType.EdgeChromiumDev;
                if (Version.Contains("beta"))
                    return InstallType.EdgeChromiumBeta;
                if (Version.Contains("canary"))
                    return InstallType.EdgeChromiumCanary;
                return !string.IsNullOrEmpty(Version) ? InstallType.WebView2 : InstallType.NotInstalled;
            }
        }
    }

    public enum InstallType
    {
        WebView2,
        EdgeChromiumBeta,
        EdgeChromiumCanary,
        EdgeChromiumDev,
        NotInstalled,
    }
}
