using System;
using System.Xml;
using ElleVo.Common.Helpers;
using Newtonsoft.Json;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// JSON text, URI path segments, ids and periods of the Fusion 2 messages.
    /// </summary>
    internal static class IxmebexSerializer
    {
        private static readonly Guid FusionIdNamespace = new Guid("5a0c3c53-8f3e-4d8b-9a5e-0f2b6f1d7c41");

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            // Fields left null, such as all but the flag of an acoustics update, are not sent.
            NullValueHandling = NullValueHandling.Ignore
        };

        public static string JsonSerialize(object value)
        {
            return JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.None, Settings);
        }

        public static string UrlEncode(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        public static string UrlDecode(string value)
        {
            return Uri.UnescapeDataString(value ?? string.Empty);
        }

        /// <summary>
        /// The same device id always gives the same Guid.
        /// </summary>
        public static Guid ToGuid(string fusionId)
        {
            return FusionIdNamespace.Create(fusionId ?? string.Empty);
        }

        /// <summary>
        /// An ISO 8601 duration such as "PT0.5S"; null stays null.
        /// </summary>
        public static string ToPeriodToString(this TimeSpan? period)
        {
            return period.HasValue ? XmlConvert.ToString(period.Value) : null;
        }

        public static TimeSpan? ToPeriodTimeSpan(string period)
        {
            if (string.IsNullOrWhiteSpace(period))
            {
                return null;
            }

            try
            {
                return XmlConvert.ToTimeSpan(period);
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
