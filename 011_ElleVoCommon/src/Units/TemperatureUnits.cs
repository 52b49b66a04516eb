using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Units of measurement for temperature.
    /// From POSC Caesar Association's "Surface Production, Injection and Disposal" see
    /// http://www.posccaesar.org/wiki/StandardUnits2_3_2
    /// http://www.posccaesar.org/wiki/UnitOfMeasure2_3_2
    /// </summary>
    /// <remarks>
    /// Be aware that units of measurement supported or sorting order of some of the units has
    /// has changed between OpenSpirit revisions.
    /// </remarks>
    public static class TemperatureUnits
    {
        /// <summary>The unit of measure enumerations.</summary>
        public static readonly Unit[] Units;

        /// <summary>
        /// The table is built here because the array is readonly and can only be assigned in the
        /// static constructor.
        /// </summary>
        static TemperatureUnits()
        {
            // Array positions must match the TemperatureUnit values, because lookups index by
            // (int)unit. FactorA is the base-unit offset, and FactorB / FactorC is kelvins per
            // unit.
            Units = new[]
            {
                new Unit((int) TemperatureUnit.K, CatalogName.POSC, "Kelvin", "K", "K", 0, 1, 1, 0, null, new[] { "k", "K" })
                    {Description = "SI base unit of temperature"},
                //http://en.wikipedia.org/wiki/Temperature#Celsius_scale
                new Unit((int) TemperatureUnit.DEGC, CatalogName.POSC, "degrees Celcius", "degC", "K", 273.15, 1, 1, 0, null, new[] { "degC", "DEGC" })
                    {Description = "Kelvin minus 273.15."},
                new Unit((int) TemperatureUnit.DEGF, CatalogName.POSC, "degrees Fahrenheit", "degF", "K", 2298.35, 5, 9, 0, null, new[] { "degF", "DEGF" })
                    {Description = "Kelvin=(Fahrenheit + 459.67)(5/9)"},
                //http://en.wikipedia.org/wiki/Temperature#Rankine_scale
                new Unit((int) TemperatureUnit.DEGR, CatalogName.POSC, "degrees Rankine", "degR", "K", 0, 5, 9, 0, null, new[] { "degR", "DEGR" })
                    {Description = "Kelvin=(Rankin)(5/9)"}
            };
        }

        /// <summary>
        /// Return the unit of measure for an enumeration.
        /// </summary>
        public static Unit GetUnit(this TemperatureUnit unit)
        {
            return Units[(int)unit];
        }

        /// <summary>
        /// Convert a temperature into different units of measure.
        /// </summary>
        /// <param name="temperature"> The temperature to convert</param>
        /// <param name="newUom">Unit to convert the temperature into.</param>
        /// <returns>The converted temperature</returns>
        public static Temperature ToUnitType(Temperature temperature, TemperatureUnit newUom)
        {
            // Returning the same instance avoids rounding error on a no-op conversion.
            if (temperature.Units == newUom) return temperature;
            return ToUnitType(temperature, Units[(int)newUom]);
        }

        /// <summary>
        /// Convert a Temperature into different units of measure.
        /// </summary>
        public static Temperature ToUnitType(Temperature value, Unit newUom)
        {
            // This matches by Code only, so a Unit passed in from outside the table uses its own
            // factors.
            if ((int)value.Units == newUom.Code) return value;

            // The conversion runs through kelvin. The offset and scale are both divided by
            // FactorC, so base = A / C + (B / C) * value.
            var sourceOffset = Units[(int)value.Units].FactorA / Units[(int)value.Units].FactorC;
            var sourceFactor = Units[(int)value.Units].FactorB / Units[(int)value.Units].FactorC;

            // For example, 25 degC gives 273.15 + 1 * 25 = 298.15 K.
            var baseUomValue = sourceOffset + (sourceFactor * value.Value);

            var targetOffset = newUom.FactorA / newUom.FactorC;
            var targetFactor = newUom.FactorB / newUom.FactorC;
            // The target mapping is inverted to leave kelvin. For example, 300 K to degR gives
            // (300 - 0) / (5 / 9) = 540.
            var temp = (baseUomValue - targetOffset) / targetFactor;



            return new Temperature(temp, (TemperatureUnit)newUom.Code);
        }


        /// <summary>
        /// Gets the Unit for a given TemperatureUnit.
        /// </summary>
        public static Unit ToUnit(this TemperatureUnit unit)
        {
            // return the UoM record that matches the enumeration
            return Units.First(i => i.Code == (int)unit);
        }

        /// <summary>
        /// Gets the corresponding TemperatureUnit for a given symbol.
        /// </summary>
        /// <param name="symbol">Unit symbol.</param>
        /// <param name="units">Returned TemperatureUnit.</param>
        /// <returns> True if able to convert, else false.</returns>
        public static bool TryParseTemperatureUnit(string symbol, out TemperatureUnit units)
        {
            // Units are tried in array order and the first match wins. The comparison is ordinal
            // and case-sensitive, and a null symbol matches nothing.
            foreach (var unit in Units)
            {
                if (unit.Symbol == symbol)
                {
                    units = (TemperatureUnit)unit.Code;
                    return true;
                }
                if (unit.Aliases != null)
                {
                    if (unit.Aliases.Any(alias => alias == symbol))
                    {
                        units = (TemperatureUnit)unit.Code;
                        return true;
                    }
                }
            }

            // On failure the out value is still set, to the default display unit.
            units = TemperaturePreferences.DefaultDisplayTemperatureUoM;
            return false;
        }

        /// <summary>
        /// Gets the TemperatureUnit for a given symbol.
        /// </summary>
        /// <param name="symbol">Unit symbol.</param>
        /// <returns>Corresponding enumeration.</returns>
        /// <exception cref="NotSupportedException"> Exception thrown if symbol not recognized. </exception>
        public static TemperatureUnit ParseTemperatureUnit(string symbol)
        {
            TemperatureUnit units;
            if (!TryParseTemperatureUnit(symbol, out units))
            {
                throw new NotSupportedException(symbol);
            }
            return units;
        }

        #region Extract unit information

        /// <summary>
        /// Get valuePair and name of temperature units in their defined order.
        /// </summary>
        public static IEnumerable<Tuple<TemperatureUnit, string, string>> TemperatureUnitOfMeasureOptions
        {
            get
            {
                foreach (var unit in Units)
                {
                    yield return Tuple.Create((TemperatureUnit)unit.Code, unit.Symbol, unit.Name);
                }
            }
        }

        /// <summary>
        /// Get valuePair and name of the most common temperature units.
        /// </summary>
        public static IEnumerable<Tuple<TemperatureUnit, string, string>> CommonTemperatureUnitOfMeasureOptions
        {
            get
            {
                // Only Celsius and Fahrenheit are offered, indexed by position, so they rely on
                // the array order matching the enumeration.
                yield return Tuple.Create(TemperatureUnit.DEGC, Units[(int)TemperatureUnit.DEGC].Symbol, Units[(int)TemperatureUnit.DEGC].Name);
                yield return Tuple.Create(TemperatureUnit.DEGF, Units[(int)TemperatureUnit.DEGF].Symbol, Units[(int)TemperatureUnit.DEGF].Name);
            }
        }

        /// <summary>
        /// Returns symbol for specified units.
        /// </summary>
        public static string GetUnitOfMeasureSymbol(TemperatureUnit temperatureUnit)
        {
            return Units[(int)temperatureUnit].Symbol;
        }

        /// <summary>
        /// Returns name for specified units.
        /// </summary>
        public static string GetUnitOfMeasureName(TemperatureUnit temperatureUnit)
        {
            return Units[(int)temperatureUnit].Name;
        }
        #endregion

    }
}
