using System;
using System.Collections.Generic;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// The <see cref="UnitConverter"/> lookups for a value type, called on the type itself, e.g.
    /// propertyInfo.PropertyType.GetUnits().
    /// </summary>
    public static class TypeUnitExtensions
    {
        public static IEnumerable<Unit> GetUnits(this Type type)
        {
            return UnitConverter.GetUnits(type);
        }

        public static Unit GetDisplayUnit(this Type type)
        {
            return UnitConverter.GetDisplayUnit(type);
        }

        public static IEnumerable<string> GetUnitStringFormats(this Type type, Unit unit)
        {
            return UnitConverter.GetUnitStringFormats(type, unit);
        }

        public static string GetUnitStringFormat(this Type type, Unit unit)
        {
            return UnitConverter.GetUnitStringFormat(type, unit);
        }
    }
}
