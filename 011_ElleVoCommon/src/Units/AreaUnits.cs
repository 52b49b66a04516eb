namespace ElleVo.Common.Units
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The Area units class
    /// </summary>
    public static class AreaUnits
    {
        /// <summary>
        /// The array is indexed by the numeric AreaUnit value, so entry order must match the enum
        /// values exactly; reordering breaks every lookup.
        /// </summary>
        public static Unit[] Units;

        static AreaUnits()
        {
            InitUnits();
        }

        private static void InitUnits()
        {
            // Each factor gives square metres per unit, e.g. 1 ft2 = 0.09290304 m2 and 1 ha =
            // 10000 m2.
            Units = new[]
            {
                new Unit((int)AreaUnit.M2, CatalogName.POSC, "square metre", "m2", "m2", 0, 1, aliases: new[] { "sq m" }), // default
                new Unit((int)AreaUnit.ACRE, CatalogName.POSC, "acre", "acre", "m2", 0, 4046.872609874252),
                new Unit((int)AreaUnit.BARN, CatalogName.POSC, "barn", "b", "m2", 0, 1e-28),
                new Unit((int)AreaUnit.SQ_CM, CatalogName.POSC, "square centimetre", "cm2", "m2", 0, 0.0001, aliases: new[] { "sq cm" }),
                new Unit((int)AreaUnit.SQ_FT, CatalogName.POSC, "square foot", "ft2", "m2", 0, 0.09290304, aliases: new[] { "sq ft" }),
                new Unit((int)AreaUnit.HECTARE, CatalogName.POSC, "hectare", "ha", "m2", 0, 10000),
                new Unit((int)AreaUnit.IN2, CatalogName.POSC, "square inches", "in2", "m2", 0, 0.00064516, aliases: new[] { "sq in" }),
                new Unit((int)AreaUnit.KM2, CatalogName.POSC, "square kilometres", "km2", "m2", 0, 1e+6),
                new Unit((int)AreaUnit.MI2, CatalogName.POSC, "square miles", "mi2", "m2", 0, 2.589988e+6, aliases: new[] { "sq mi" }),
                new Unit((int)AreaUnit.USMI2, CatalogName.POSC, "U.S. Survey square mile", "miUS2", "m2", 0, 2.589998e+6),
                new Unit((int)AreaUnit.MM2, CatalogName.POSC, "square millimetres", "mm2", "m2", 0, 1e-6),
                new Unit((int)AreaUnit.YD2, CatalogName.POSC, "square yards", "sq yd", "m2", 0, 0.83612736, aliases: new[] { "yd2" }),
                new Unit((int)AreaUnit.UM2, CatalogName.POSC, "square microns", "um2", "m2", 0, 1e-12, aliases: new[] { "sq um" }),
            };
        }

        /// <summary>
        /// Converts the area to another unit type.
        /// </summary>
        /// <param name="speed">The area object.</param>
        /// <param name="newUom">The new unit.</param>
        /// <returns>Converted area</returns>
        public static Area ToUnitType(Area speed, AreaUnit newUom)
        {
            // Same unit returns the instance itself, unconverted and with no rounding.
            if (speed.Units == newUom)
            {
                return speed;
            }

            // The value becomes base units via FactorB/FactorC and then target units; e.g. 2 ha =
            // 2 * 10000 / 1 = 20000 m2.
            return new Area(
                speed.Value * (Units[(int)speed.Units].FactorB / Units[(int)speed.Units].FactorC
                / (Units[(int)newUom].FactorB / Units[(int)newUom].FactorC)),
                newUom);
        }

        public static bool TryParseAreaUnit(string symbol, out AreaUnit units)
        {
            foreach (var item in Units)
            {
                // The comparison is ordinal and case-sensitive, so "M2" does not match "m2".
                if (item.Symbol == symbol)
                {
                    units = (AreaUnit)item.Code;
                    return true;
                }

                // This matches when any alias equals the symbol, e.g. "sq ft" resolves to FT2.
                if (item.Aliases != null && !item.Aliases.All<string>((string alias) =>
                    {
                        return alias != symbol;
                    }))
                {
                    units = (AreaUnit)item.Code;
                    return true;
                }
            }

            // On failure the output is Area.DisplayUoM, so callers must check the return value
            // before using it.
            units = Area.DisplayUoM;
            return false;
        }

        public static AreaUnit ParseAreaUnit(string symbol)
        {
            if (!TryParseAreaUnit(symbol, out var area))
            {
                // The unmatched symbol becomes the exception message.
                throw new System.NotSupportedException(symbol);
            }

            return area;
        }

        /// <summary>
        /// Gets the available unit of measure options (specific to this unit group) 
        /// as a tuple of unit type code, symbol and name.
        /// </summary>
        /// <value>The unit of measure options.</value>
        public static IEnumerable<System.Tuple<AreaUnit, string, string>> AreaUnitOfMeasureOptions
        {
            get
            {
                // The sequence is lazy and follows array order, so the first option is the
                // default, square metre.
                return Units.Select(item =>
                    System.Tuple.Create<AreaUnit, string, string>((AreaUnit)item.Code, item.Symbol, item.Name));
            }
        }

        /// <summary>
        /// Get unit of measure abbreviation for an area
        /// </summary>
        /// <param name="speedUnit">The measure unit.</param>
        /// <returns>Abbreviation for the measure unit</returns>
        public static string GetUnitOfMeasureSymbol(AreaUnit speedUnit)
        {
            // Casting the enum to an index throws IndexOutOfRangeException for values outside the
            // array.
            return Units[(int)speedUnit].Symbol;
        }

        /// <summary>
        /// Get unit of measure name for an area
        /// </summary>
        /// <param name="speedUnit">The measure unit.</param>
        /// <returns>Name for the measure unit</returns>
        public static string GetUnitOfMeasureName(AreaUnit speedUnit)
        {
            return Units[(int)speedUnit].Name;
        }
    }
}
