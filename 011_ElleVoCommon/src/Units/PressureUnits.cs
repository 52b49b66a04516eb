/*
 * Holds a fixed table of 44 pressure units and uses it to convert, look up and parse pressure
 * units, plus a WPF value converter that shows a Pressure as text. The static constructor fills
 * Units before any static member of PressureUnits is used. Most lookups afterwards either index
 * that array by the PressureUnit value or scan it in table order. The PressureUnit conversion goes
 * through pascals: the source factors bring a value to pascals and the target factors take it out.
 * The converter reads the display unit and format from PressurePreferences on each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Stores the units for the Pressure dimension.
    /// </summary>
    public static class PressureUnits
    {
        /// <summary>
        /// All units of the Pressure dimension.
        /// </summary>
        public static Unit[] Units;

        /// <summary>
        /// C# runs this once, before the first access to any static member, so Units is already set
        /// when the other members read it.
        /// </summary>
        static PressureUnits()
        {
            InitUnits();
        }

        private static void InitUnits()
        {
            // Each entry's Code equals its position in the array (0 to 43). Every Units[(int)x]
            // lookup in this class depends on that, and so do the literal indices in
            // CommonPressureUnitOfMeasureOptions. Inserting or reordering rows breaks both. Some
            // rows share factors, such as Pa and N/m2, and rows 18 and 20 share one name with
            // different symbols.
            var lst = new Unit[44]
            {new Unit(0,       CatalogName.POSC, @"Pascal", @"Pa", @"Pa", 0, 1, 1, 0) { Description = @"The pressure or stress of 1 N/m2." },
new Unit(1,       CatalogName.POSC, @"HectoPascal", @"HPa", @"Pa", 0, 100, 1, 0),
new Unit(2,       CatalogName.POSC, @"Technical atmosphere", @"at", @"Pa", 0, 98066.5, 1, 0) { Description = @"One technical atmosphere equals one kilogram-force per square centimeter (1 at = 1 kgf/cm2). From NIST." },
new Unit(3,       CatalogName.POSC, @"Atmosphere", @"atm", @"Pa", 0, 101325, 1, 0) { Description = @"An international reference pressure defined as 101.325 kPa and formerly used as unit of pressure. For practical purposes it has been replaced by the bar which is 100 kPa. The difference of about 1% is not significant for many applications, and is within the error range of common pressure gauges." },
new Unit(4,       CatalogName.POSC, @"bar", @"bar", @"Pa", 0, 100000, 1, 0) { Description = @"100 kPa. Since 1982 one bar has been used as the standard pressure for tabulating all thermodynamic data. Prior to 1982 the standard pressure used to be the standard atmosphere, equal to 1.013 25 bar, or 101 325 Pa." },
new Unit(5,       CatalogName.POSC, @"cm of water at 4 degC.", @"cmH2O(4degC)", @"Pa", 0, 98.0638, 1, 0),
new Unit(6,       CatalogName.POSC, @"dynes/square centimetre", @"dyne/cm2", @"Pa", 0, 0.1, 1, 0),
new Unit(7,       CatalogName.POSC, @"gigapascal", @"GPa", @"Pa", 0, 1000000000, 1, 0),
new Unit(8,       CatalogName.POSC, @"hectobar", @"hbar", @"Pa", 0, 10000000, 1, 0),
new Unit(9,       CatalogName.POSC, @"inches of water at 39.2 deg F", @"inH2O(39.2F)", @"Pa", 0, 249.082, 1, 0),
new Unit(10,       CatalogName.POSC, @"inches of water at 60 deg F", @"inH2O(60F)", @"Pa", 0, 248.84, 1, 0),
new Unit(11,       CatalogName.POSC, @"inches of mercury at 32 deg F", @"inHg(32F)", @"Pa", 0, 3386.38, 1, 0),
new Unit(12,       CatalogName.POSC, @"inches of mercury at 60 deg F", @"inHg(60F)", @"Pa", 0, 3376.85, 1, 0),
new Unit(13,       CatalogName.POSC, @"kilogram per square centimeter", @"kgf/cm2", @"Pa", 0, 9.80665, 0.0001, 0),
new Unit(14,       CatalogName.POSC, @"kilogram force/square millimetre", @"kgf/mm2", @"Pa", 0, 9.80665, 0.000001, 0),
new Unit(15,       CatalogName.POSC, @"kilonewtons/square metre", @"kN/m2", @"Pa", 0, 1000, 1, 0),
new Unit(16,       CatalogName.POSC, @"kilopascals", @"kPa", @"Pa", 0, 1000, 1, 0),
new Unit(17,       CatalogName.POSC, @"thousand pounds per square inch", @"kpsi", @"Pa", 0, 6894757, 1, 0),
new Unit(18,       CatalogName.POSC, @"pounds force/100 square foot", @"lbf/100ft2", @"Pa", 0, 0.4788026, 1, 0),
new Unit(19,       CatalogName.POSC, @"pounds force/square foot", @"lbf/ft2", @"Pa", 0, 47.88026, 1, 0),
new Unit(20,       CatalogName.POSC, @"pounds force/100 square foot", @"lbf/ft2(100)", @"Pa", 0, 0.4788026, 1, 0),
new Unit(21,       CatalogName.POSC, @"pounds force/square inch", @"lbf/in2", @"Pa", 0, 6894.757, 1, 0),
new Unit(22,       CatalogName.POSC, @"millibar", @"mbar", @"Pa", 0, 100, 1, 0),
new Unit(23,       CatalogName.POSC, @"decibar", @"dbar", @"Pa", 0, 10000, 1, 0),
new Unit(24,       CatalogName.POSC, @"millimetres of Mercury at 0 deg C", @"mmHg(0C)", @"Pa", 0, 133.3224, 1, 0),
new Unit(25,       CatalogName.POSC, @"millipascal", @"mPa", @"Pa", 0, 0.001, 1, 0),
new Unit(26,       CatalogName.POSC, @"megapascals", @"MPa", @"Pa", 0, 1000000, 1, 0),
new Unit(27,       CatalogName.POSC, @"mega pounds per square inch", @"Mpsi", @"Pa", 0, 6894757000, 1, 0),
new Unit(28,       CatalogName.POSC, @"newtons/square metre", @"N/m2", @"Pa", 0, 1, 1, 0),
new Unit(29,       CatalogName.POSC, @"newtons/square millimetre", @"N/mm2", @"Pa", 0, 1000000, 1, 0),
new Unit(30,       CatalogName.POSC, @"pascal gauge", @"Pa(g)", @"Pa", 101325, 1, 1, 0),
new Unit(31,       CatalogName.POSC, @"picopascal", @"pPa", @"Pa", 0, 0.000000000001, 1, 0),
new Unit(32,       CatalogName.POSC, @"pounds/square foot", @"psf", @"Pa", 0, 47.88026, 1, 0),
new Unit(33,       CatalogName.POSC, @"pounds/square inch", @"psi", @"Pa", 0, 6894.757, 1, 0),
new Unit(34,       CatalogName.POSC, @"pounds/square inch absolute", @"psia", @"Pa", 0, 6894.757, 1, 0),
new Unit(35,       CatalogName.POSC, @"pounds/square inch gauge", @"psig", @"Pa", 101325, 6894.757, 1, 0),
new Unit(36,       CatalogName.POSC, @"UK tons force/square foot", @"tonfUK/ft2", @"Pa", 0, 9964.016, 0.09290304, 0),
new Unit(37,       CatalogName.POSC, @"US tons force/square foot", @"tonfUS/ft2", @"Pa", 0, 95760.52, 1, 0),
new Unit(38,       CatalogName.POSC, @"US tons force/square inch", @"tonfUS/in2", @"Pa", 0, 13789510, 1, 0),
new Unit(39,       CatalogName.POSC, @"torr", @"torr", @"Pa", 0, 133.3224, 1, 0),
new Unit(40,       CatalogName.POSC, @"microbars", @"ubar", @"Pa", 0, 0.1, 1, 0),
new Unit(41,       CatalogName.POSC, @"microns of Mercury at 0 deg C", @"umHg(0C)", @"Pa", 0, 0.1333224, 1, 0),
new Unit(42,       CatalogName.POSC, @"micropascal", @"uPa", @"Pa", 0, 0.000001, 1, 0),
new Unit(43,       CatalogName.POSC, @"micropounds/square inch", @"upsi", @"Pa", 0, 0.006894757, 1, 0),
};
            Units = lst;
        }

        /// <summary>
        /// Get unit from <see cref="Unit"/>
        /// </summary>
        public static Unit GetUnit(this PressureUnit unit) => Units[(int)unit];


        /// <summary>
        ///  Convert <see cref="Pressure" /> to new <see cref="PressureUnit" />.
        /// </summary>
        /// <param name="pressure">This <see cref="Pressure" />.</param>
        /// <param name="newUom">New <see cref="PressureUnit" />.</param>
        /// <returns>New converted <see cref="Pressure" />.</returns>
        public static Pressure ToUnitType(Pressure pressure, PressureUnit newUom)
        {
            // When the units already match, the input is returned as is, which skips the
            // arithmetic and any rounding it could add.
            if (pressure.Units == newUom) return pressure;
            // The value is taken to pascals with the source factors, then to the target unit. For
            // example, bar to kPa gives 100000 / 1000 = 100, so 2 bar becomes 200 kPa. FactorA
            // adds the gauge offset in pascals.
            var from = Units[(int)pressure.Units];
            // Both indexings assume that the enum's integer value is the table position. A value
            // outside 0 to 43 throws IndexOutOfRangeException.
            var to = Units[(int)newUom];
            var pa = (from.FactorA + from.FactorB * pressure.Value) / from.FactorC;
            // The inverse undoes the target's factors in reverse order: multiply by FactorC,
            // subtract FactorA, then divide by FactorB. For a target with FactorA 101325 and
            // FactorB 6894.757, 101325 Pa gives 0 and 170272.57 Pa gives 10.
            return new Pressure((pa * to.FactorC - to.FactorA) / to.FactorB, newUom);
        }


        /// <summary>
        /// To new unit
        /// </summary>
        /// <param name="pressure"><see cref="Pressure"/></param>
        /// <param name="newUom"><see cref="Unit"/></param>
        /// <returns><see cref="Pressure"/></returns>
        public static Pressure ToUnitType(Pressure pressure, Unit newUom)
        {
            // The target's Code is cast to PressureUnit. The source factors come from the table,
            // but the target factors, gauge offset included, come from the Unit passed in.
            if (pressure.Units == (PressureUnit)newUom.Code) return pressure;
            // Only the source unit is read from the table. The int-to-enum cast accepts any Code,
            // so a Unit whose Code is outside the enum still produces a Pressure tagged with that
            // cast value.
            return new Pressure(Unit.ConvertUnit(pressure.Value, Units[(int)pressure.Units], newUom), (PressureUnit)newUom.Code);
        }

        /// <summary>
        /// Parse <see cref="Unit"/>
        /// </summary>
        /// <param name="unit"><see cref="PressureUnit"/> </param>
        /// <returns><see cref="Unit"/></returns>
        public static Unit ToUnit(this PressureUnit unit) => Units.First(i => i.Code == (int)unit);

        /// <summary>
        /// Parse <see cref="PressureUnit"/>
        /// </summary>
        /// <param name="symbol">Symbol</param>
        /// <param name="units"><see cref="PressureUnit"/> </param>
        /// <returns></returns>
        public static bool TryParsePressureUnit(string symbol, out PressureUnit units)
        {
            // An exact symbol match is preferred, so symbols differing only in case resolve correctly.
            foreach (var unit in Units)
            {
                // This is an ordinal, case-sensitive comparison, and the first row in table order
                // wins.
                if (unit.Symbol == symbol)
                {
                    units = (PressureUnit)unit.Code;
                    return true;
                }
            }

            foreach (var unit in Units)
            {
                // ToUpper uses the current culture. For input "mpa" the exact pass fails, and this
                // pass reaches mPa (row 25) before MPa (row 26), so it returns millipascal. Input
                // "hPa" resolves to HPa (row 1) here. A null symbol matches nothing in the first
                // pass and throws NullReferenceException at this call.
                if (unit.Symbol.ToUpper() == symbol.ToUpper())
                {
                    units = (PressureUnit)unit.Code;
                    return true;
                }

                // A row's aliases are checked right after its own symbol, so an alias on an
                // earlier row wins over a symbol on a later row.
                if (unit.Aliases != null)
                {
                    foreach (var alias in unit.Aliases)
                    {
                        if (alias.ToUpper() == symbol.ToUpper())
                        {
                            units = (PressureUnit)unit.Code;
                            return true;
                        }
                    }
                }
            }

            // On failure the out value still holds the default display unit, so a caller that
            // ignores the return value gets that unit.
            units = PressurePreferences.DefaultDisplayPressureUoM;
            return false;
        }


        /// <summary>
        /// Parse <see cref="Pressure"/>
        /// </summary>
        /// <param name="symbol">Symbol</param>
        /// <returns><see cref="PressureUnit"/></returns>
        public static PressureUnit ParsePressureUnit(string symbol)
        {
            if (!TryParsePressureUnit(symbol, out PressureUnit units))
            {
                // The exception message is the rejected symbol itself.
                throw new NotSupportedException(symbol);
            }

            return units;
        }


        /// <summary>
        /// Meta-data string from options
        /// </summary>
        public static string PressureUnitOptionsString
        {
            get
            {
                var buf = new StringBuilder(string.Empty);
                foreach (var unit in Units)
                {
                    buf.AppendFormat("{0},{1},", unit.Name, unit.Symbol);
                }

                // The result holds name,symbol pairs in table order, as in
                // "Pascal,Pa,HectoPascal,HPa,...". TrimEnd drops the comma left after the last
                // symbol, and an empty table gives an empty string. Splitting on commas works only
                // because no name or symbol in this table contains one.
                return buf.ToString().TrimEnd(',');
            }
        }


        /// <summary>
        /// Provide a list of options, using UnitOfMeasurePreferences as selector.
        /// </summary>
        public static IEnumerable<Tuple<PressureUnit, string, string>> PressureUnitOfMeasureOptions
        {
            get
            {
                // The iterator is lazy, so the table is walked again each time the sequence is
                // enumerated. The tuple order is unit, symbol, name, which reverses the
                // name-then-symbol order of PressureUnitOptionsString.
                foreach (var unit in Units)
                {
                    yield return Tuple.Create((PressureUnit)unit.Code, unit.Symbol, unit.Name);
                }
            }
        }

        /// <summary>
        /// Provide a list of options, using UnitOfMeasurePreferences as selector.
        /// </summary>
        public static IEnumerable<Tuple<PressureUnit, string, string>> CommonPressureUnitOfMeasureOptions
        {
            get
            {
                // Each enum member is paired with a literal row index. The symbol and name come
                // from the index while the unit comes from the enum, so the two must name the same
                // row.
                yield return Tuple.Create(PressureUnit.PA, Units[0].Symbol, Units[0].Name);
                yield return Tuple.Create(PressureUnit.KPA, Units[16].Symbol, Units[16].Name);
                yield return Tuple.Create(PressureUnit.PSI, Units[33].Symbol, Units[33].Name);
                yield return Tuple.Create(PressureUnit.ATM, Units[3].Symbol, Units[3].Name);
                yield return Tuple.Create(PressureUnit.MMHG, Units[24].Symbol, Units[24].Name);
                yield return Tuple.Create(PressureUnit.MBAR, Units[22].Symbol, Units[22].Name);
                yield return Tuple.Create(PressureUnit.DBAR, Units[23].Symbol, Units[23].Name);
                yield return Tuple.Create(PressureUnit.BAR, Units[4].Symbol, Units[4].Name);
            }
        }

        public static string GetUnitOfMeasureSymbol(PressureUnit pressureUnit)
        {
            // This indexes directly, like GetUnit. ToUnit instead scans for a matching Code and
            // throws InvalidOperationException when none exists.
            return Units[(int)pressureUnit].Symbol;
        }

        public static string GetUnitOfMeasureName(PressureUnit pressureUnit)
        {
            return Units[(int)pressureUnit].Name;
        }

        /// <summary>
        /// Parse a unit based on its name or symbol
        /// </summary>
        /// <param name="symbolOrName">Name or symbol</param>
        /// <returns><see cref="Unit"/></returns>
        public static Unit ParseUnit(string symbolOrName)
        {
            // The matching rules are in UnitExtensions.ParseUnit, and this method only passes in
            // the pressure table.
            return UnitExtensions.ParseUnit(Units, symbolOrName);
        }
    }

    /// <summary>
    /// This attribute declares to WPF tooling that the converter maps Pressure to string.
    /// </summary>
    [ValueConversion(typeof(Pressure), typeof(string))]
    public class PressureStringConverter : IValueConverter
    {

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value is Pressure sage)
            {

                // The display unit is read on every call, so a preference change appears at the
                // next binding update.
                var viewSage = sage.ToUnitType(PressurePreferences.DisplayPressureUoM);

                if (parameter != null)
                {
                    // A binding's ConverterParameter overrides the preference format. It must be a
                    // string, or the cast throws InvalidCastException. The culture argument is not
                    // used when formatting output here.
                    var format = (string)parameter;
                    return viewSage.ToString(format);
                }

                return viewSage.ToString(PressurePreferences.DisplayPressureFormat);
            }

            // Any value that is not a Pressure, null included, yields UnsetValue. WPF binding
            // treats that as no value produced, so the binding's fallback value is used.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Any exception, whether from casting a non-string value or from parsing, is caught.
            // The original value is then returned unchanged instead of a Pressure.
            try
            {
                string s = (string)value;
                var sage = Pressure.Parse(s, culture);
                return sage;
            }
            catch (Exception)
            {
                // NOP
                return value;
            }
        }
    }
}
