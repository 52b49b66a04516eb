namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    using System;
    using System.Linq;

    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Provides extension methods for reading values from JSON objects.
    /// </summary>
    internal static class JObjectExtensions
    {
        /// <summary>
        /// Convert a flag enum from a JObject.
        /// </summary>
        /// <typeparam name="TEnum">
        /// The enum type.
        /// </typeparam>
        /// <param name="json">
        /// The JSON.
        /// </param>
        /// <returns>
        /// A combined flags value.
        /// </returns>
        public static int EnumFromJson<TEnum>(this JObject json) where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            var result = 0;
            foreach (var value in Enum.GetValues(typeof(TEnum)).Cast<TEnum>())
            {
                var name = value.ToString();

                // skip specific values that are ignored
                if (name.StartsWith("Reserved") || name.StartsWith("None") || name.StartsWith("All"))
                {
                    continue;
                }

                // convert any other values (pick the specified flags from the json data)
                var jsonValue = json.GetValue(name);
                // Only present, true values set a flag. A missing or false entry adds nothing, and
                // a value that cannot be cast to bool throws.
                if (jsonValue != null && (bool)jsonValue)
                {
                    var currentValue = value.ToInt32(System.Globalization.CultureInfo.InvariantCulture);
                    // Flags are combined with OR, e.g. members 1 and 4 both true give 5.
                    result |= currentValue;
                }
            }

            return result;
        }

        /// <summary>
        /// The property value from json.
        /// </summary>
        /// <param name="json">
        /// The JSON.
        /// </param>
        /// <param name="propertyName">
        /// The property name.
        /// </param>
        /// <typeparam name="T">
        /// The type.
        /// </typeparam>
        /// <returns>
        /// The property value.
        /// </returns>
        public static T PropertyValueFromJson<T>(this JObject json, string propertyName) where T : struct, IConvertible
        {
            var jsonValue = json.GetValue(propertyName);
            if (jsonValue == null)
            {
                // A missing property gives the type's default value, e.g. 0 or false, with no
                // error.
                return default(T);
            }

            return jsonValue.ToObject<T>();
        }

        /// <summary>
        /// The property value from json.
        /// </summary>
        /// <param name="json">
        /// The JSON.
        /// </param>
        /// <param name="propertyName">
        /// The property name.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        /// <returns>
        /// The property value.
        /// </returns>
        public static object PropertyValueFromJson(this JObject json, string propertyName, Type type)
        {
            // Returns null when the property is missing.
            return json.GetValue(propertyName)?.ToObject(type);
        }
    }
}
