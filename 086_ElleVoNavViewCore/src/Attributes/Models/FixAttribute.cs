/*
 * Holds header and value string pairs, and turns a sequence of them into one JSON string and back
 * with Newtonsoft.Json; reading the JSON back produces a List.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ElleVo.NavViewCore.Attributes.Models {

    public class FixAttribute {
        public string Header { get; set; }
        public string Value { get; set; }
        public FixAttribute() { }
    }

    public static class FixAttributeHelpers {

        public static string ToDbString(this IEnumerable<FixAttribute> attributes) {
            return JsonConvert.SerializeObject(attributes);
        }

        public static IEnumerable<FixAttribute> FromDbToFixAttribute(this string json) {
            return JsonConvert.DeserializeObject<List<FixAttribute>>(json);
        }
    }
}
