/*
 * Extension helpers that convert objects to compact JSON with Json.NET and back again.
 * Serialization leaves out null and default-valued members, so readers must cope with missing
 * fields. Deserialization uses Json.NET defaults and can also take the target type as a type name.
 */
using System;
using Newtonsoft.Json;

namespace ElleVo.NetworkService.Models
{
    public static class NetworkSerializer
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };

        public static string Serialize(this object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None, Settings);
        }

        public static object DeSerialize(this string objstr, string typeName)
        {
            return DeSerialize(objstr, Type.GetType(typeName));
        }

        public static object DeSerialize(string value, Type objType)
        {
            return JsonConvert.DeserializeObject(value, objType);
        }

        /// <summary>
        /// The generic overload still returns object, so callers must cast the result.
        /// </summary>
        public static object DeSerialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}
