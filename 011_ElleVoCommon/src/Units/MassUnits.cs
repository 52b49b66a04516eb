using System;
using System.Collections.Generic;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// User facing units of measure when converting
    /// </summary>
    public static class MassUnits
    {
        #region Static Constructor - Initialize all metadata from EPSG Repository

        /// <summary>
        /// Static constructor
        /// </summary>
        static MassUnits()
        {
            InitUnits();
        }

        /// <summary>
        /// Picklist of units
        /// </summary>
        public static Unit[] Units { get; private set; }

        /// <summary>
        /// initialize from EPSG Repository with just what we need for common units
        /// </summary>
        private static void InitUnits()
        {
            // Each entry's position in this array must equal its MassUnit code, because
            // conversion, GetSymbol and GetName index the array by that code.
            Units = new[]
            {
                new Unit((int) MassUnit.Kilogram, CatalogName.POSC, "kilogram", "kg", "kg", 0, 1, 1),
                new Unit((int) MassUnit.MetricTon, CatalogName.POSC, "metric ton", "t", "kg", 0, 1000, 1, 0, null,
                    new[] {"te", "Te"}),
                new Unit((int) MassUnit.Pound, CatalogName.EPSG, "pound", "lb", "kg", 0, 0.45359237, 1),
                new Unit((int) MassUnit.KiloPound, CatalogName.EPSG, "kilo-pound", "kip", "kg", 0, 453.59237, 1, 0,
                    null, new[] {"klbm", "klb"}),
                new Unit((int) MassUnit.Slug, CatalogName.PRIV, "slug", "slug", "kg", 0, 14.5939029372, 1),
                new Unit((int) MassUnit.ImperialTon, CatalogName.POSC, "tonUK", "tonUK", "kg", 0, 1016.0469088, 1),
                new Unit((int) MassUnit.UsTon, CatalogName.POSC, "tonUS", "tonUS", "kg", 0, 907.18474, 1)
            };
        }

        #endregion

        /// <summary>
        /// Convert the value from one type to another
        /// </summary>
        /// <param name="mass"></param>
        /// <param name="newUom"></param>
        /// <returns></returns>
        public static Mass ToUnitType(Mass mass, MassUnit newUom)
        {
            // The same unit returns the instance as is, avoiding rounding from a divide and
            // multiply.
            if (mass.Units == newUom)
            {
                return mass;
            }

            // From the root unit of measure to requested unit
            return new Mass(mass.Value * (Units[(int)mass.Units].FactorB / Units[(int)mass.Units].FactorC /
                (Units[(int)newUom].FactorB / Units[(int)newUom].FactorC)), newUom);
        }

        /// <summary>
        /// Parse symbols like kg, lb and so on to well known types
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="units"></param>
        public static bool TryParseMassUnit(string symbol, out MassUnit units)
        {
            // Symbols are checked before aliases within each unit, in array order, and matching is
            // exact and case-sensitive, so "te" and "Te" are listed separately.
            foreach (var unit in Units)
            {
                if (unit.Symbol == symbol)
                {
                    // Specific unit of measure requested
                    units = (MassUnit)unit.Code;
                    return true;
                }

                // Try aliases
                if (unit.Aliases != null)
                {
                    foreach (var alias in unit.Aliases)
                    {
                        if (alias == symbol)
                        {
                            // Specific unit of measure requested
                            units = (MassUnit)unit.Code;
                            return true;
                        }
                    }
                }
            }

            // Shouldn't get here but maybe we do
            units = Mass.DisplayUoM;
            return false;
        }

        /// <summary>
        /// Parse symbols like kg, lb and so on to well known types
        /// </summary>
        public static MassUnit ParseMassUnit(string symbol)
        {
            MassUnit units;
            if (!TryParseMassUnit(symbol, out units))
            {
                // An unknown symbol, including null or empty, throws NotSupportedException with
                // the symbol as the message.
                throw new NotSupportedException(symbol);
            }

            return units;
        }

        /// <summary>
        /// Create picklist of units
        /// </summary>
        public static IEnumerable<Tuple<MassUnit, string, string>> MassUnitOfMeasureOptions
        {
            get
            {
                // Yields in array order, which is the MassUnit code order.
                foreach (var item in Units)
                {
                    yield return Tuple.Create((MassUnit)item.Code, item.Symbol, item.Name);
                }
            }
        }

        /// <summary>
        /// Gets the symbol for the specified unit
        /// </summary>
        /// <param name="massUnit"></param>
        /// <returns></returns>
        public static string GetSymbol(MassUnit massUnit)
        {
            return Units[(int)massUnit].Symbol;
        }

        /// <summary>
        /// Gets the name for the specified unit
        /// </summary>
        public static string GetName(MassUnit massUnit)
        {
            return Units[(int)massUnit].Name;
        }
    }
}
