/*
 * Write-only JSON converter for double values. It prints each double as a raw number in invariant
 * culture with at most three decimals, so 12.34567 becomes 12.346 and 2.0 becomes 2.
 */
namespace ElleVo.NetworkService.Json.Models
{
    using System;
    using System.Globalization;

    using Newtonsoft.Json;

    public class DoubleFormatConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(double);
        }

        /// <summary>
        /// With CanRead false, Json.NET does not call ReadJson and reads doubles its default way.
        /// </summary>
        public override bool CanRead => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteRawValue(string.Format(CultureInfo.InvariantCulture, "{0:0.###}", value));
        }
    }
}
