/*
 * Reads a length, or just a length unit, from XML attributes. The current attribute names are
 * preferred; an older unit attribute carries an EPSG-code enum that is converted to LengthUnit.
 */
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Units
{
    public static class LengthParseExtensions
    {
        /// <summary>
        /// Returns null unless both a value and a unit are found. The old unit attribute is
        /// consulted only when "Unit" is absent or gives no LengthUnit.
        /// </summary>
        public static Length? ParseFromAttributes(this XElement element, XName oldValueName, XName oldUnitName)
        {
            var value = (double?)element.Attribute("Value") ?? (double?)element.Attribute(oldValueName);
            if (!value.HasValue)
            {
                return null;
            }

            var unit = element.Attribute("Unit")?.Value.ToNullable<LengthUnit>() 
                ?? element.Attribute(oldUnitName)?.Value.ToNullable<LengthUoMCode>()?.ToLengthUnit();
            if (!unit.HasValue)
            {
                return null;
            }
                
            return Length.FromUnit(value.Value, unit.Value);
        }

        public static LengthUnit? ParseLengthUnit(this XElement element, XName unitName, XName uomName)
        {
            var unit = element.Attribute(unitName)?.Value.ToNullable<LengthUnit>();
            if (!unit.HasValue)
            {
                var uom = element.Attribute(uomName)?.Value.ToNullable<LengthUoMCode>();
                if (!uom.HasValue)
                {
                    return null;
                }

                // ToLengthUnit throws ArgumentOutOfRangeException for a code it has no case for.
                return uom.Value.ToLengthUnit();
            }

            return unit;
        }
    }
}
