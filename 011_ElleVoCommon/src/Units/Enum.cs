using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Typed access to the values of an enumeration, in declaration (value) order.
    /// </summary>
    public static class Enum<T> where T : struct, Enum
    {
        public static IEnumerable<T> GetValues() => Enum.GetValues(typeof(T)).Cast<T>();
    }
}
