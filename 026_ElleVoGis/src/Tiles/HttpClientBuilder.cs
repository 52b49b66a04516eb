using System.Net.Http;

namespace ElleVo.Gis.Tiles
{
    /// <summary>
    /// Builds the HTTP client that downloads tiles and capabilities documents; tile servers ask
    /// for a user agent, so the client names one.
    /// </summary>
    internal static class HttpClientBuilder
    {
        public static HttpClient Build()
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.UserAgent.ParseAdd("NavView");
            return client;
        }
    }
}
