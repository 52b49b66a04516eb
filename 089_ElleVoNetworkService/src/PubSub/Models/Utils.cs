using System;
using System.Linq;

namespace ElleVo.NetworkService.PubSub.Models
{
    public static class Utils
    {
        /// <summary>
        /// Keeps only the first two comma-separated parts of the assembly-qualified name, the type
        /// and the assembly name, and drops the version, culture and key.
        /// </summary>
        public static string GetFullTypeName(Type T)
        {
            return string.Join(",", T.AssemblyQualifiedName.Split(',').Take(2).ToArray());
        }

        public static string GetFullTypeName<T>()
        {
            return GetFullTypeName(typeof(T));
        }
    }
}
