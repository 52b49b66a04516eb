using System;
using System.Linq;

namespace ElleVo.NetworkService.PubSub.Models
{
    public static class Utils
    {
        /// <summary>
        /// Keeps only the type's full name and the simple assembly name from the assembly-qualified
        /// name, and drops the version, culture and key.
        /// </summary>
        public static string GetFullTypeName(Type T)
        {
            return T.FullName + ", " + T.Assembly.GetName().Name;
        }

        public static string GetFullTypeName<T>()
        {
            return GetFullTypeName(typeof(T));
        }
    }
}
