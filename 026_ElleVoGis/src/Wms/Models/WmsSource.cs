/*
 * Talks to a WMS server over one `HttpClient` and keeps the `WmsLayerConfig` that drives map
 * requests. The factory methods either wrap an existing config or download a GetCapabilities
 * document and derive the image formats and layer tree from it. The static helpers validate a URL
 * query or fill it out into a full GetCapabilities or GetMap request. `GetMapStreamAsync` reads
 * the current `Config` on each call, so a config swapped in through `UpdateConfig` or
 * `RefreshFromServerAsync` takes effect on the next tile request.
 */
using BruTile.Wms;
using ElleVo.Geodetics;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace ElleVo.Gis.Wms.Models
{
    internal class WmsSource
    {

        private readonly HttpClient _httpClient;

        /// <summary>
        /// Credentials are set inside a try block so that platforms rejecting them still get a
        /// client without credentials. The default timeout is 30 seconds, and the default user
        /// agent is the fixed library string.
        /// </summary>
        internal static HttpClient CreateHttpClient(TimeSpan? timeOut = null,
            string? userAgent = null, ICredentials? credentials = null)
        {
            HttpClientHandler httpClientHandler = new HttpClientHandler();
            try
            {
                if (credentials != null)
                {
                    httpClientHandler.Credentials = credentials;
                }
            }
            catch (PlatformNotSupportedException)
            {
                // Credentials are not supported on this platform
            }

            HttpClient client = new HttpClient(httpClientHandler);
            client.DefaultRequestHeaders.UserAgent.ParseAdd(
                userAgent ?? "NavView WMS Library");
            client.Timeout = timeOut ?? TimeSpan.FromMilliseconds(30000);
            return client;
        }

        /// <summary>
        /// Makes no network request: it builds a client from the config's timeout and returns an
        /// already completed task.
        /// </summary>
        public static Task<WmsSource> CreateAsync(WmsLayerConfig config)
        {
            var httpClient = CreateHttpClient(config.RequestTimeOut);
            return Task.FromResult(new WmsSource(httpClient, config));
        }

        /// <summary>
        /// Parses a URL to extract capabilities.
        /// </summary>
        /// <param name="id">ID of this source</param>
        /// <param name="url">
        /// The URL to parse. This URL can either be:
        /// 1. A URL to a WMS service. In this case, the capabilities
        ///     will be parsed from the URL.
        /// 2. A URL to a WMS service that requests capabilities.
        ///    In this case, the capabilities will be parsed
        ///    from the URL.
        /// </param>
        /// <param name="timeout">Http request timeout</param>
        /// <param name="userAgent">User agent</param>
        /// <param name="credentials">Credentials</param>
        public static async Task<WmsSource> CreateAsync(Guid id, string url,
            TimeSpan timeout, string? userAgent = null,
            ICredentials? credentials = null)
        {
            // `new Uri` throws `UriFormatException` for a string that is not an absolute URL,
            // before any request is made.
            return await CreateAsync(id, new Uri(url), timeout, userAgent,
                credentials);
        }

        public static async Task<WmsSource> CreateAsync(Guid id, Uri uri,
            TimeSpan timeout, string? userAgent = null,
            ICredentials? credentials = null)
        {
            // This client fetches the capabilities and is then handed to the new source, which
            // uses it for all later map requests.
            HttpClient httpClient = CreateHttpClient(
                TimeSpan.FromSeconds(30), userAgent, credentials);
            var capaReader = new StreamReader(
                await httpClient.GetStreamAsync(
                        CompleteGetCapabilitiesRequest(uri))
                    .ConfigureAwait(false));
            using StreamReader sr = capaReader;
            XDocument doc = XDocument.Load(sr);
            return await CreateAsync(id, httpClient, uri,
                new WmsCapabilities(doc), timeout, userAgent, credentials);
        }

        public static Task<WmsSource> CreateAsync(Guid id, HttpClient httpClient, 
            Uri uri, WmsCapabilities wmsCapabilities, TimeSpan timeout, 
            string? userAgent = null, ICredentials? credentials = null)
        {
            // Only formats whose names begin with "image" are offered. "image/png" is preferred,
            // otherwise the first offered format is used, and `mapFormat` stays null if there is
            // none. Example: ["application/xml", "image/jpeg", "image/png"] gives options
            // ["image/jpeg", "image/png"] and "image/png" as the format.
            var formatOptions = wmsCapabilities.Capability.Request.GetMap.Format
                .Where(i => i.StartsWith("image")).ToArray();
            var mapFormat = formatOptions
                                .FirstOrDefault(i => i == "image/png") ??
                            formatOptions.FirstOrDefault();
            // The CRS is taken from the current working geodesy, not from the capabilities. Layer
            // selection starts from the queryable flags, as `LayerInfo.Create` sets them.
            WmsLayerConfig config = new WmsLayerConfig
            {
                Id = id,
                CrsId = Geodesy.Instance.Working.CrsCode,
                Name = wmsCapabilities.Service.Title,
                FormatOptions = formatOptions,
                MapFormat = mapFormat,
                LayerInfo = LayerInfo.Create(wmsCapabilities.Capability.Layer),
                WmsUrl = uri.AbsoluteUri
            };

            var wmsSource = new WmsSource(httpClient, config);
            return Task.FromResult(wmsSource);
        }

        /// <summary>
        /// If the query already has valid SERVICE, VERSION and REQUEST values, the URL is returned
        /// unchanged. Present but invalid values make the validator throw `ArgumentException`.
        /// </summary>
        internal static Uri CompleteGetCapabilitiesRequest(Uri serverUrl)
        {
            if (serverUrl == null)
            {
                throw new ArgumentNullException("serverUrl");
            }

            if (string.IsNullOrWhiteSpace(serverUrl.Scheme))
            {
                throw new ArgumentException("The url provides no schema");
            }

            if (string.IsNullOrWhiteSpace(serverUrl.Authority))
            {
                throw new ArgumentException(
                    "The url provides no hostname or ip-address");
            }
            // Collects the upper-cased parameter names the validator saw, so that only the missing
            // ones are added below.
            var parameters = new HashSet<string>();
            if (!ValidateGetCapabilitiesRequest(serverUrl.Query, parameters))
            {
                StringBuilder sb
                    = new StringBuilder(serverUrl.Query);
                // `iq` is the position just after '?'. For an empty query a '?' is appended and
                // `iq` becomes 1.
                int iq = serverUrl.Query.IndexOf("?",
                    StringComparison.OrdinalIgnoreCase) + 1;
                if (iq == 0)
                {
                    sb.Append('?');
                    iq = sb.Length;
                }

                if (!parameters.Contains("REQUEST"))
                {
                    sb.Insert(iq, "REQUEST=GetCapabilities&");
                }

                if (!parameters.Contains("VERSION"))
                {
                    sb.Insert(iq, "VERSION=1.3.0&");
                }

                if (!parameters.Contains("SERVICE"))
                {
                    sb.Insert(iq, "SERVICE=WMS&");
                }

                // Only the scheme, host, port and path are carried over, and `Substring(1)` drops
                // the leading '?' before the query is assigned.
                var ub = new UriBuilder(serverUrl.Scheme, serverUrl.Host,
                    serverUrl.Port, serverUrl.AbsolutePath);
                ub.Query = sb.ToString().Substring(1);
                serverUrl = ub.Uri;
            }
            return serverUrl;
        }

        /// <summary>
        /// Downloads the capabilities again and replaces the format options and layer tree.
        /// `MapFormat` is left as it was. The new tree resets selection to the queryable layers, so
        /// earlier choices are lost.
        /// </summary>
        public async Task RefreshFromServerAsync()
        {
            var s = await _httpClient.GetStreamAsync(CompleteGetCapabilitiesRequest(new Uri(Config.WmsUrl))).ConfigureAwait(false);
            var sr = new StreamReader(s);
            using (sr)
            {
                var wmsCapabilities = new WmsCapabilities(XDocument.Load(sr));
                Config.FormatOptions = wmsCapabilities.Capability.Request.GetMap
                    .Format.Where(i => i.StartsWith("image")).ToArray();
                Config.LayerInfo = LayerInfo.Create(
                    wmsCapabilities.Capability.Layer);
            }
        }

        /// <summary>
        /// Each recognised parameter sets one bit, and the result is true only when all three bits
        /// are set (1|2|4 = 7). Names and values are upper-cased first, so
        /// "?service=wms&amp;version=1.1.1&amp;request=getcapabilities" passes. "?SERVICE=WMS"
        /// alone returns false, a query without '?' returns false, and unknown parameters are
        /// ignored.
        /// </summary>
        internal static bool ValidateGetCapabilitiesRequest(string query,
            HashSet<string>? parameters = null)
        {
            const int hasService = 1;
            const int hasVersion = 2;
            const int hasRequest = 4;
            int result = 0;
            var i = query.IndexOf('?');
            if (i > -1)
            {
                foreach (var parstr in query.Substring(i + 1).Split('&'))
                {
                    var par = parstr.ToUpperInvariant().Split('=');
                    parameters?.Add(par[0]);
                    switch (par[0])
                    {
                        case "SERVICE":
                            // A recognised parameter with the wrong value throws rather than
                            // returning false, so callers never rewrite a conflicting request.
                            if (par[1] != "WMS")
                            {
                                throw new ArgumentException(
                                    "Wrong service name ('" +
                                    parstr.Substring(par[0].Length + 1) + "')",
                                    "query");
                            }

                            result |= hasService;
                            break;
                        case "VERSION":
                            switch (par[1])
                            {
                                case "1.0.0":
                                case "1.0.7":
                                case "1.1.0":
                                case "1.1.1":
                                case "1.3":
                                case "1.3.0":
                                    result |= hasVersion;
                                    break;
                                default:
                                    throw new ArgumentException(
                                        "Invalid version for WMS ('" +
                                        parstr.Substring(par[0].Length + 1) +
                                        "')", "query");
                            }

                            break;
                        case "REQUEST":
                            if (par[1] != "GETCAPABILITIES")
                            {
                                throw new ArgumentException(
                                    "Wrong operation name for GetCapabilities ('" +
                                    parstr.Substring(par[0].Length + 1) + "')",
                                    "query");
                            }

                            result |= hasRequest;
                            break;
                    }
                }
            }

            return result == (hasRequest | hasVersion | hasService);
        }
        /// <summary>
        /// Same check as `ValidateGetCapabilitiesRequest`, except that REQUEST must be GetMap.
        /// </summary>
        internal static bool ValidateGetMapRequest(string query,
            HashSet<string>? parameters = null)
        {
            const int hasService = 1;
            const int hasVersion = 2;
            const int hasRequest = 4;
            int result = 0;
            var i = query.IndexOf('?');
            if (i > -1)
            {
                foreach (var parstr in query.Substring(i + 1).Split('&'))
                {
                    var par = parstr.ToUpperInvariant().Split('=');
                    parameters?.Add(par[0]);
                    switch (par[0])
                    {
                        case "SERVICE":
                            if (par[1] != "WMS")
                            {
                                throw new ArgumentException(
                                    "Wrong service name ('" +
                                    parstr.Substring(par[0].Length + 1) + "')",
                                    "query");
                            }

                            result |= hasService;
                            break;
                        case "VERSION":
                            switch (par[1])
                            {
                                case "1.0.0":
                                case "1.0.7":
                                case "1.1.0":
                                case "1.1.1":
                                case "1.3":
                                case "1.3.0":
                                    result |= hasVersion;
                                    break;
                                default:
                                    throw new ArgumentException(
                                        "Invalid version for WMS ('" +
                                        parstr.Substring(par[0].Length + 1) +
                                        "')", "query");
                            }

                            break;
                        case "REQUEST":
                            if (par[1] != "GETMAP")
                            {
                                throw new ArgumentException(
                                    "Wrong operation name for GetMap ('" +
                                    parstr.Substring(par[0].Length + 1) + "')",
                                    "query");
                            }

                            result |= hasRequest;
                            break;
                    }
                }
            }

            return result == (hasRequest | hasVersion | hasService);
        }

        /// <summary>
        /// The client and config are kept as given. `Config` is replaced only through
        /// `UpdateConfig`, or its fields are changed by `RefreshFromServerAsync`.
        /// </summary>
        public WmsSource(HttpClient httpClient, WmsLayerConfig config)
        {
            _httpClient = httpClient;
            Config = config;
        }

        public Uri BaseUri
        {
            get;
        }

        public WmsLayerConfig Config { get; private set; }

        public void UpdateConfig(WmsLayerConfig config)
        {
            Config = config;
        }
        /// <summary>
        /// Starts from the parameters already in the stored URL. `Set` overrides SERVICE, VERSION
        /// and REQUEST, and the other parameters are appended.
        /// </summary>
        private Uri CompleteGetMapRequest(string url,
            double minX, double minY, double maxX,
            double maxY, double width, double height, int crsId)
        {
            Uri baseUri = new Uri(url);
            var parameters = HttpUtility.ParseQueryString(baseUri.Query.TrimEnd('&', '?'));
            parameters.Set("SERVICE", "WMS");
            parameters.Set("VERSION", "1.3.0");
            parameters.Set("REQUEST", "GetMap");
            parameters.Add("FORMAT", Config.MapFormat ?? "");
            parameters.Add("TRANSPARENT", $"{Config.Transparent}");
            parameters.Add("CRS", $"EPSG:{crsId}");
            // Uses the invariant culture so coordinates always use '.' as the decimal separator,
            // for example "1.5,2,3.25,4".
            parameters.Add("BBOX", FormattableString.Invariant($"{minX},{minY},{maxX},{maxY}"));
            // Pixel sizes are rounded to whole numbers, so a width of 255.6 is sent as 256.
            parameters.Add("WIDTH", $"{(int)Math.Round(width)}");
            parameters.Add("HEIGHT", $"{(int)Math.Round(height)}");
            // LAYERS lists the selected descendants of the root in depth-first order, joined by
            // commas. STYLES is sent empty.
            parameters.Add("LAYERS", string.Join(",", this.Config.LayerInfo.SelectedLayerNames));
            parameters.Add("STYLES", string.Empty);
            var builder = new UriBuilder(baseUri.Scheme, baseUri.Host, baseUri.Port, baseUri.AbsolutePath);
            builder.Query = parameters.ToString();

            return builder.Uri;
        }

        /// <summary>
        /// Returns the media type and body bytes of the GetMap response. HTTP failures give (null,
        /// null) instead of an exception, while transport errors and cancellation from `GetAsync`
        /// still propagate.
        /// </summary>
        [SuppressMessage("Design", "MA0051:Method is too long",
            Justification = "The method is explicit")]
        public async Task<(string? mediaType, byte[]? content)> GetMapStreamAsync(
            double minX, double minY,
            double maxX, double maxY, double width, double height, int crsId,
            CancellationToken cancellationToken)
        {
            // Request URL
            var wmsMapRequest = CompleteGetMapRequest(Config.WmsUrl,
                minX, minY, maxX, maxY, width, height, crsId);

            // Send the request
            HttpResponseMessage response = await _httpClient.GetAsync(
                wmsMapRequest, HttpCompletionOption.ResponseContentRead, cancellationToken);

            // A non-success status code, such as 404 or 500, ends the call here without reading
            // the body.
            if (!response.IsSuccessStatusCode || response.Content == null)
            {
                return (null, null);
            }
            // With `ResponseContentRead` the body is already buffered when `GetAsync` returns, so
            // this read does not go back to the network.
            var contentBytes = await response.Content.ReadAsByteArrayAsync();
            var mediaType = response.Content?.Headers.ContentType.MediaType;
            return (mediaType, contentBytes);

        }
    }

}
