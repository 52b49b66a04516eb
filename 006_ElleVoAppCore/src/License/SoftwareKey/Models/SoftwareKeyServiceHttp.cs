/*
 * Downloads a license file over HTTP by license ID and activation password, in async and blocking
 * forms.
 */
using System.Threading.Tasks;

namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    using System;
    using System.Net.Http;

    internal class SoftwareKeyServiceHttp : ILicenseDownloadService
    {
        private readonly HttpClient client;

        public SoftwareKeyServiceHttp(HttpClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Without an injected client, one is created whose base address the relative download path
        /// resolves against.
        /// </summary>
        public SoftwareKeyServiceHttp()
        {
            this.client = new HttpClient { BaseAddress = new Uri("https://licensing.example") };
        }

        public async Task<string> DownloadLicenseFileAsync(int licenseId, string password)
        {
            var url =
                string.Format(
                    "solo/customers/DownloadLicenseFile.aspx?LicenseID={0}&ActivationPassword={1}",
                    licenseId,
                    Uri.EscapeDataString(password ?? string.Empty));

            var response = await this.client.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            // Any non-success status yields null rather than an exception.
            return null;
        }

        public string DownloadLicenseFile(int licenseId, string password)
        {
            // Runs the async call on the thread pool and blocks for its result; failures arrive
            // wrapped in AggregateException.
            return Task.Run(() => this.DownloadLicenseFileAsync(licenseId, password)).Result;
        }
    }
}
