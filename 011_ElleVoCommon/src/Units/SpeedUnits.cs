/*
 * Holds the table of speed units, each defined relative to metres per second, with conversion,
 * parsing, UI option lists and null-aware helpers for Speed?. The static constructor calls
 * InitUnits, so the table exists before any member runs. Most lookups index Units by the SpeedUnit
 * value. TryParseSpeedUnit, ToUnit and SpeedUnitOfMeasureOptions instead read each entry's Code,
 * so array position, Code and enum value have to agree. Failed parsing falls back to
 * SpeedPreferences.DefaultDisplaySpeedUoM.
 */
namespace ElleVo.Common.Units
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class SpeedUnits
    {
        /// <summary>
        /// Public and writable; every member here reads it directly, so changes affect all callers.
        /// </summary>
        public static Unit[] Units;

        static SpeedUnits()
        {
            InitUnits();
        }

        private static void InitUnits()
        {
            // Each row's FactorB/FactorC gives m/s per unit, with the metres/second row at 1/1.
            // Knots give 1852/3600 ≈ 0.5144 and km/h gives 1/3.6 ≈ 0.2778.
            Units = new[]
            {
            // Please Note: Indexes should be kept in order of Enumeration.  GetUnit extension method is based upon that order.

            // UnitType, Catalog, Name,                         Symbol, Baseunit, Offset,      FactorB,            FactorC,  Code,      Aliases
            new Unit(0, CatalogName.POSC, "metres/second",          "m/s",          "m/s", 0, 1, 1, 0, 1026, new[] { "metres per second" }),
            new Unit(1, CatalogName.POSC, "centimeter\u00A0per\u00A0year",    "cm/a",         "m/s", 0, 0.01, 31558150, 0, 1034, new[] { "centimetres per year" }),
            new Unit(2, CatalogName.POSC, "centimetre/second",      "cm/s",         "m/s", 0, 0.01, 1, 0),
            new Unit(3, CatalogName.POSC, "decimeter\u00A0per\u00A0second",   "dm/s",         "m/s", 0, 0.1, 1, 0),
            new Unit(4, CatalogName.POSC, "feet/day",               "ft/d",         "m/s", 0, 0.3048, 86400, 0),
            new Unit(5, CatalogName.POSC, "feet/hour",              "ft/h",         "m/s", 0, 0.3048, 3600, 0),
            new Unit(6, CatalogName.POSC, "feet/minute",            "ft/min",       "m/s", 0, 0.3048, 60, 0),
            new Unit(7, CatalogName.POSC, "foot\u00A0per\u00A0millisecond",   "ft/ms",        "m/s", 0, 304.8, 1, 0),
            new Unit(8, CatalogName.POSC, "feet/second",            "ft/s",         "m/s", 0, 0.3048, 1, 0),
            new Unit(9, CatalogName.POSC, "foot\u00A0per\u00A0microsecond",   "ft/us",        "m/s", 0, 304800, 1, 0),
            new Unit(10, CatalogName.POSC, "inches/year",           "in/a",         "m/s", 0, 0.0254, 31558150, 0),
            new Unit(11, CatalogName.POSC, "inches/minute",         "in/min",       "m/s", 0, 0.0254, 60, 0),
            new Unit(12, CatalogName.POSC, "inches/second",         "in/s",         "m/s", 0, 0.0254, 1, 0),
            new Unit(13, CatalogName.POSC, "thousand\u00A0feet\u00A0per\u00A0hour","kft/h",        "m/s", 0, 304.8, 3600, 0),
            new Unit(14, CatalogName.POSC, "thousand\u00A0feet\u00A0per\u00A0second","kft/s",      "m/s", 0, 304.8, 1, 0),
            new Unit(15, CatalogName.POSC, "kilometres/hour",       "km/h",         "m/s", 0, 1, 3.6, 0),
            new Unit(16, CatalogName.POSC, "kilometer\u00A0per\u00A0second",  "km/s",         "m/s", 0, 1000, 1, 0),
            new Unit(17, CatalogName.POSC, "knots",                 "knot",         "m/s", 0, 1852, 3600, 0, default(int?), new[] { "knots", "knt", "knts", "kt", "kts", "kn", "NMPH" }),     // Nautical Miles (1852 meters) per Hour (3600 seconds)
            new Unit(18, CatalogName.POSC, "metres/day",            "m/d",          "m/s", 0, 1, 86400, 0),
            new Unit(19, CatalogName.POSC, "metres/hour",           "m/h",          "m/s", 0, 1, 3600, 0),
            new Unit(20, CatalogName.POSC, "meter\u00A0per\u00A0minute",      "m/min",        "m/s", 0, 1, 60, 0),
            new Unit(21, CatalogName.POSC, "metres/millisecond",    "m/ms",         "m/s", 0, 1000, 1, 0),
            new Unit(22, CatalogName.POSC, "miles/hour",            "mi/h",         "m/s", 0, 1609.344, 3600, 0),
            new Unit(23, CatalogName.POSC, "mils/year",             "mil/yr",       "m/s", 0, 0.0000254, 31558150, 0),
            new Unit(24, CatalogName.POSC, "millimetres/year",      "mm/a",         "m/s", 0, 0.001, 31558150, 0, 1027, new[] { "millimetres per year" }),
            new Unit(25, CatalogName.POSC, "millimetres/second",    "mm/s",         "m/s", 0, 0.001, 1, 0),
            new Unit(26, CatalogName.POSC, "nanometer\u00A0per\u00A0second",  "nm/s",         "m/s", 0, 0.000000001, 1, 0),
            new Unit(27, CatalogName.POSC, "micrometer\u00A0per\u00A0second", "um/s",         "m/s", 0, 0.000001, 1, 0),
            new Unit(28, CatalogName.POSC, "metres/year",           "m/a",          "m/s", 0, 1, 31558150, 0, 1042, new[] { "metres per year" }),
            };
        }

        /// <summary>
        /// A direct index; a value past the last row throws IndexOutOfRangeException.
        /// </summary>
        public static Unit GetUnit(this SpeedUnit unit)
        {
            return Units[(int)unit];
        }

        /// <summary>
        /// Converts through m/s. For example, 10 knots to km/h is 10 × (1852/3600) / (1/3.6) =
        /// 18.52. Equal units return the input unchanged.
        /// </summary>
        public static Speed ToUnitType(Speed speed, SpeedUnit newUom)
        {
            if (speed.Units == newUom)
                return speed;

            return new Speed(speed.Value * (Units[(int)speed.Units].FactorB / Units[(int)speed.Units].FactorC / (Units[(int)newUom].FactorB / Units[(int)newUom].FactorC)),
                newUom);
        }

        /// <summary>
        /// Takes the target ratio from the passed Unit. Both the equality test and the result's
        /// unit come from newUom.Code cast to SpeedUnit.
        /// </summary>
        public static Speed ToUnitType(Speed speed, Unit newUom)
        {
            if ((int)speed.Units == newUom.Code)
                return speed;

            return new Speed(speed.Value * (Units[(int)speed.Units].FactorB / Units[(int)speed.Units].FactorC / (newUom.FactorB / newUom.FactorC)),
                (SpeedUnit)newUom.Code);
        }

        /// <summary>
        /// Searches by Code; First throws InvalidOperationException when no entry matches.
        /// </summary>
        public static Unit ToUnit(this SpeedUnit unit)
        {
            return Units.First(i => i.Code == (int)unit);
        }


        /// <summary>
        /// Rows are scanned in array order, testing each symbol and then its aliases with
        /// case-sensitive ordinal equality; names are never tested. The first match wins, so "kts"
        /// finds the knot row but "KTS" fails. On failure the out value is the preferences default
        /// and false is returned.
        /// </summary>
        public static bool TryParseSpeedUnit(string symbol, out SpeedUnit units)
        {
            foreach (var unit in Units)
            {
                if (unit.Symbol == symbol)
                {
                    units = (SpeedUnit)unit.Code;
                    return true;
                }
                if (unit.Aliases != null)
                {
                    foreach (var alias in unit.Aliases)
                    {
                        if (alias == symbol)
                        {
                            units = (SpeedUnit)unit.Code;
                            return true;
                        }
                    }
                }
            }
            units = SpeedPreferences.DefaultDisplaySpeedUoM;
            return false;
        }

        /// <summary>
        /// Throws NotSupportedException carrying the unmatched text.
        /// </summary>
        public static SpeedUnit ParseSpeedUnit(string symbol)
        {
            SpeedUnit units;
            if (!TryParseSpeedUnit(symbol, out units))
                throw new NotSupportedException(symbol);
            return units;
        }

        /// <summary>
        /// Yields (unit, symbol, name) for every row in array order, rebuilt on each enumeration.
        /// </summary>
        public static IEnumerable<Tuple<SpeedUnit, string, string>> SpeedUnitOfMeasureOptions
        {
            get
            {
                foreach (var unit in Units)
                    yield return Tuple.Create((SpeedUnit)unit.Code, unit.Symbol, unit.Name);
            }
        }

        /// <summary>
        /// A fixed list of six units in this order, each looked up by index.
        /// </summary>
        public static IEnumerable<Tuple<SpeedUnit, string, string>> CommonSpeedUnitOfMeasureOptions
        {
            get
            {
                yield return Tuple.Create(SpeedUnit.MPS, SpeedUnits.Units[(int)SpeedUnit.MPS].Symbol, SpeedUnits.Units[(int)SpeedUnit.MPS].Name);
                yield return Tuple.Create(SpeedUnit.FTPS, SpeedUnits.Units[(int)SpeedUnit.FTPS].Symbol, SpeedUnits.Units[(int)SpeedUnit.FTPS].Name);
                yield return Tuple.Create(SpeedUnit.MPH, SpeedUnits.Units[(int)SpeedUnit.MPH].Symbol, SpeedUnits.Units[(int)SpeedUnit.MPH].Name);
                yield return Tuple.Create(SpeedUnit.KMPH, SpeedUnits.Units[(int)SpeedUnit.KMPH].Symbol, SpeedUnits.Units[(int)SpeedUnit.KMPH].Name);
                yield return Tuple.Create(SpeedUnit.MIPH, SpeedUnits.Units[(int)SpeedUnit.MIPH].Symbol, SpeedUnits.Units[(int)SpeedUnit.MIPH].Name);
                yield return Tuple.Create(SpeedUnit.KNOT, SpeedUnits.Units[(int)SpeedUnit.KNOT].Symbol, SpeedUnits.Units[(int)SpeedUnit.KNOT].Name);
            }
        }

        /// <summary>
        /// Reads the preference flags on each enumeration. It yields MPS when the Metric bit is set
        /// and FTPS when Imperial is set, in that order, or nothing when neither is set.
        /// </summary>
        public static IEnumerable<Tuple<SpeedUnit, string, string>> SoundVelocityUnitOfMeasureOptions
        {
            get
            {
                if ((SpeedPreferences.SoundVelocityUnitTypesToShow & UnitTypes.Metric) == UnitTypes.Metric)
                    yield return Tuple.Create(SpeedUnit.MPS, SpeedUnits.Units[(int)SpeedUnit.MPS].Symbol, SpeedUnits.Units[(int)SpeedUnit.MPS].Name);

                if ((SpeedPreferences.SoundVelocityUnitTypesToShow & UnitTypes.Imperial) == UnitTypes.Imperial)
                    yield return Tuple.Create(SpeedUnit.FTPS, SpeedUnits.Units[(int)SpeedUnit.FTPS].Symbol, SpeedUnits.Units[(int)SpeedUnit.FTPS].Name);
            }
        }

        /// <summary>
        /// Index lookups like GetUnit; an out-of-range value throws.
        /// </summary>
        public static string GetUnitOfMeasureSymbol(SpeedUnit speedUnit)
        {
            return Units[(int)speedUnit].Symbol;
        }

        public static string GetUnitOfMeasureName(SpeedUnit speedUnit)
        {
            return Units[(int)speedUnit].Name;
        }

        public static Unit ParseUnit(string symbolOrName)
        {
            return UnitExtensions.ParseUnit(Units, symbolOrName);
        }
    }

    /// <summary>
    /// Lets callers handle Speed? without their own null checks.
    /// </summary>
    public static class SpeedExtensions
    {
        /// <summary>
        /// Null counts as invalid; otherwise the Speed's own IsValid decides.
        /// </summary>
        public static bool IsValid(this Speed? speed)
        {
            return speed != null && speed.Value.IsValid;
        }

        public static string ToSpeedDisplayString(this Speed? speed)
        {
            // Null shows as the placeholder "--"; any other value uses the non-nullable Speed's
            // display formatting.
            if (speed == null)
                return "--";

            return speed.Value.ToSpeedDisplayString();
        }
    }
}
