namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    using System;
    using System.Diagnostics;
    using System.Net;

    using ElleVo.AppCore.License.SoftwareKey.ViewModels;
    using ElleVo.Framework;

    using com.softwarekey.Client.WebService.XmlNetworkFloatingService;

    /// <summary>
    /// Creates the web service clients that the licence calls go through, and holds the proxy
    /// credentials they use. A failure is kept in <see cref="LastError"/> instead of being thrown.
    /// </summary>
    internal class WebServiceHelper
    {
        /// <summary>
        /// The licence server; its manual request page serves machines without network access.
        /// </summary>
        public const string ServiceBaseUrl = "https://licensing.example";

        public const string ManualRequestUrl = ServiceBaseUrl + "/solo/customers/ManualRequest.aspx";

        /// <summary>
        /// Why the last client could not be created; empty after a success.
        /// </summary>
        public string LastError { get; private set; } = string.Empty;

        /// <summary>
        /// Set when the user has entered proxy credentials; null uses the default credentials.
        /// </summary>
        public NetworkCredential ProxyCredentials { get; private set; }

        /// <summary>
        /// Returns null when the client cannot be created, with the reason in LastError.
        /// </summary>
        public XmlNetworkFloatingService CreateXmlNetworkFloatingServiceObject()
        {
            try
            {
                var service = new XmlNetworkFloatingService();
                LastError = string.Empty;
                return service;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Asks for the proxy user name and password of the proxy that serves the licence server.
        /// Confirmed credentials are applied to the default web proxy, so every later licence call
        /// uses them; a cancelled dialog changes nothing.
        /// </summary>
        public void ShowProxyAuthenticationCredentialsDialog()
        {
            var serviceUri = new Uri(ServiceBaseUrl);
            var defaultProxy = WebRequest.DefaultWebProxy;
            var proxyUri = defaultProxy?.GetProxy(serviceUri);
            // GetProxy returns the service address itself when no proxy is used for it.
            var proxyAddress = proxyUri == null || proxyUri == serviceUri ? string.Empty : proxyUri.ToString();

            var viewModel = new ProxyCredentialsViewModel(proxyAddress);
            if (DialogHelper.ShowDialog(viewModel) != true)
            {
                return;
            }

            ProxyCredentials = viewModel.Credentials;
            if (!string.IsNullOrWhiteSpace(viewModel.ProxyAddress))
            {
                WebRequest.DefaultWebProxy = new WebProxy(viewModel.ProxyAddress, true) { Credentials = ProxyCredentials };
            }
            else if (defaultProxy != null)
            {
                defaultProxy.Credentials = ProxyCredentials;
            }
        }

        /// <summary>
        /// Opens the licence server's manual request page in the default browser.
        /// </summary>
        public static void OpenManualRequestUrl()
        {
            Process.Start(new ProcessStartInfo(ManualRequestUrl) { UseShellExecute = true });
        }
    }
}
