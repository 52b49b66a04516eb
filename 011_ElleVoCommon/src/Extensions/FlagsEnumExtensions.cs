using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Extensions
{
    public static class FlagsEnumExtensions
    {
        /// <summary>
        /// The named values of a flags enum that are set in <paramref name="mask"/>, in the order of
        /// their values. A zero-valued member (such as None) is always included, since every mask
        /// contains it; callers that do not want it filter it out.
        /// </summary>
        public static IEnumerable<T> MaskToList<T>(this T mask) where T : struct, Enum
        {
            var maskValue = ToBits(mask);
            return Enum.GetValues(typeof(T))
                .Cast<T>()
                .Where(value =>
                {
                    var bits = ToBits(value);
                    return (maskValue & bits) == bits;
                })
                .ToList();
        }

        /// <summary>
        /// The bits of an enum value whatever its underlying type; a negative value of a signed
        /// type (such as 1 &lt;&lt; 31 in an int enum) keeps its bit pattern.
        /// </summary>
        private static ulong ToBits<T>(T value) where T : struct, Enum
        {
            switch (Type.GetTypeCode(Enum.GetUnderlyingType(typeof(T))))
            {
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return Convert.ToUInt64(value);
                default:
                    return unchecked((ulong)Convert.ToInt64(value));
            }
        }
    }
}
