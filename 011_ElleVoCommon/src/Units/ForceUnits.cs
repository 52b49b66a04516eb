using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Units of measurement for force.
    /// From POSC Caesar Association's "Surface Production, Injection and Disposal" see
    /// http://www.posccaesar.org/wiki/StandardUnits2_2
    /// http://www.posccaesar.org/wiki/UnitOfMeasure2_2
    /// </summary>
    /// <remarks>
    /// Be aware that units of measurement supported or sorting order of some of the units has
    /// has changed between OpenSpirit revisions.
    /// </remarks>
    public static class ForceUnits
    {
        /// <summary>
        /// The unit of measure enumerations.
        /// </summary>
        public static Unit[] Units;
        #region Constructor
        /// <summary>
        /// Static class constructor.
        /// </summary>
        static ForceUnits()
        {
            // The unit table must be built before any member reads Units, because every lookup
            // indexes into it.
            InitUnits();
        }

        //http://www.posccaesar.org/wiki/UnitOfMeasure
        private static void InitUnits()
        {
            // Array positions must match the ForceUnit values, because GetUnit, ToUnitType and the
            // symbol and name getters index by (int)unit rather than searching by Code. Adding or
            // reordering entries without changing the enumeration shifts every lookup. FactorB /
            // FactorC gives newtons per unit; for example kN is 1000 / 1 = 1000.
            Units = new[]
            {
                new Unit((int) ForceUnit.NEWTON, CatalogName.POSC,
                    "newton", "N", "N", 0, 1, 1, 0, null, new[] { "n" }),
                new Unit((int) ForceUnit.KILONEWTON, CatalogName.POSC,
                    "kilonewton", "kN", "N", 0, 1000.0, 1, 0, null, new[] { "kn", "KN" }),
                new Unit((int) ForceUnit.KILOGRAM_FORCE, CatalogName.POSC,
                    "kilogram", "kgf", "N", 0, 9.806650, 1, 0, null, new[] { "kg", "KG" }),
                new Unit((int) ForceUnit.POUND_FORCE, CatalogName.POSC,
                    "pound", "lbf", "N", 0, 4.4482216152605, 1, 0, null, new[] { "lb", "LB" }),
                new Unit((int) ForceUnit.TONNE_FORCE, CatalogName.POSC,
                    "metric ton", "tf", "N", 0, 9806.650, 1, 0, null, new[] { "mTe", "tef" }),
                new Unit((int) ForceUnit.DYNE, CatalogName.POSC,
                    "dyne", "dyne", "N", 0, 0.00001, 1, 0, null, null),
                new Unit((int) ForceUnit.KILOGRAM_MEGAGRAM, CatalogName.POSC,
                    "thousand kilograms", "Mgf", "N", 0, 9806.650, 1, 0, null, null),
                new Unit((int) ForceUnit.MEGANEWTON, CatalogName.POSC,
                    "meganewton", "MN", "N", 0, 1000000.0, 1, 0, null, null),
                new Unit((int) ForceUnit.KIP, CatalogName.POSC,
                    "kip", "kipf", "N", 0, 4448.2216152605, 1, 0, null, new[] { "klbf" })
            };
        }
        #endregion

        #region Converters
        /// <summary>
        /// Return the unit of measure for an enumeration.
        /// </summary>
        public static Unit GetUnit(this ForceUnit unit)
        {
            // This indexes by position, so it relies on the array order matching the enumeration.
            // ToUnit below searches by Code instead.
            return Units[(int)unit];
        }
        /// <summary>
        /// Convert a force into different units of measure.
        /// </summary>
        /// <param name="force"> The force.</param>
        /// <param name="newUom"> Unit of measurement.</param>
        /// <returns> The converted force.</returns>
        public static Force ToUnitType(Force force, ForceUnit newUom)
        {
            // Returning the same instance skips the multiply and divide, so a value in its own
            // unit keeps its exact bits.
            if (force.Units == newUom) return force;
            // The value goes through newtons: multiply by the source's newtons per unit, then
            // divide by the target's. For example, 2 kN to N is 2 * (1000 / 1) / (1 / 1) = 2000,
            // and 1 kipf to lbf is 4448.2216152605 / 4.4482216152605 = 1000.
            return new Force(force.Value * (Units[(int)force.Units].FactorB / Units[(int)force.Units].FactorC / (Units[(int)newUom].FactorB / Units[(int)newUom].FactorC)), newUom);
        }

        /// <summary>
        /// Convert a force into different units of measure.
        /// </summary>
        /// <param name="force"> The force.</param>
        /// <param name="newUom"> Unit of measurement.</param>
        /// <returns> The converted force.</returns>
        public static Force ToUnitType(Force force, Unit newUom)
        {
            // The target Unit is matched only by Code, so a Unit built outside the table is used
            // with its own factors.
            if ((int)force.Units == newUom.Code) return force;
            // This uses the same newton round trip as the enum overload, but the target factors
            // come from the given Unit. Its Code is cast back to ForceUnit as it stands.
            return new Force(force.Value * (Units[(int)force.Units].FactorB / Units[(int)force.Units].FactorC / (newUom.FactorB / newUom.FactorC)), (ForceUnit)newUom.Code);
        }


        /// <summary>
        /// Gets the Unit for a given ForceUnit.
        /// </summary>
        public static Unit ToUnit(this ForceUnit unit)
        {
            // This searches by Code, so it does not depend on array position. First throws
            // InvalidOperationException when no entry has the code.
            return Units.First(i => i.Code == (int)unit);
        }

        /// <summary>
        /// Gets the ForceUnit for a given abbreviation or alias.
        /// </summary>
        /// <param name="symbol"> Unit symbol.</param>
        /// <param name="units"> Returned ForceUnit.</param>
        /// <returns> True if able to convert, else false.</returns>
        public static bool TryParseForceUnit(string symbol, out ForceUnit units)
        {
            // Units are tried in array order and the first match wins. An alias on an earlier
            // entry therefore hides the same text used as a symbol or alias on a later one.
            foreach (var unit in Units)
            {
                // The comparison is ordinal and case-sensitive. "KN" matches only because it is
                // listed as an alias, and a null symbol matches nothing.
                if (unit.Symbol == symbol)
                {
                    units = (ForceUnit)unit.Code;
                    return true;
                }
                // Entries with no aliases carry null, so this check avoids Any throwing on them.
                if (unit.Aliases != null)
                {
                    if (unit.Aliases.Any(alias => alias == symbol))
                    {
                        units = (ForceUnit)unit.Code;
                        return true;
                    }
                }
            }

            // On failure the out value is still set, to the display preference, so callers that
            // ignore the result get a usable unit rather than the first enumeration value.
            units = ForcePreferences.DisplayForceUoM;
            return false;
        }

        /// <summary>
        /// Gets the ForceUnit for a given abbreviation or alias.
        /// </summary>
        /// <param name="symbol"> Unit symbol.</param>
        public static ForceUnit ParseForceUnit(string symbol)
        {
            ForceUnit units;
            // This keeps the same match order as TryParseForceUnit. An unknown or null symbol
            // becomes a NotSupportedException that carries the symbol text.
            if (!TryParseForceUnit(symbol, out units))
            {
                throw new NotSupportedException(symbol);
            }
            return units;
        }
        #endregion

        #region Extract unit information
        /// <summary>
        /// Get valuePair and name of force units in a sorted order.
        /// </summary>
        public static IEnumerable<Tuple<ForceUnit, string, string>> ForceUnitOfMeasureOptions
        {
            get
            {
                // This yields entries in array order, so list order in the user interface follows
                // the table order.
                foreach (var unit in Units)
                {
                    yield return Tuple.Create((ForceUnit)unit.Code, unit.Symbol, unit.Name);
                }
            }
        }

        /// <summary>
        /// Returns symbol for specified units.
        /// </summary>
        public static string GetUnitOfMeasureSymbol(ForceUnit forceUnit)
        {
            // This indexes by position, so it relies on the array order matching the enumeration.
            return Units[(int)forceUnit].Symbol;
        }

        /// <summary>
        /// Returns name for specified units.
        /// </summary>
        public static string GetUnitOfMeasureName(ForceUnit forceUnit)
        {
            return Units[(int)forceUnit].Name;
        }
        #endregion
    }

    /// <summary>
    /// An Force type converter for WPF bindings.
    /// </summary>
    [ValueConversion(typeof(Force), typeof(string))]
    public class ForceStringConverter : IValueConverter
    {
        /// <summary>
        /// Convert the values using the default conversion routines
        /// </summary>
        /// <param name="value">The force type to convert.</param>
        /// <param name="targetType">The target type. This value is currently ignored.</param>
        /// <param name="parameter">A format string.</param>
        /// <param name="culture">The culture. This value is currently ignored.</param>
        /// <returns>the result of calling ToString on the Force</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a Force, including null, gives UnsetValue, so the binding falls
            // back to its own fallback value.
            if (value is Force)
            {
                var force = (Force)value;
                if (parameter != null)
                {
                    // The parameter must be a string; any other non-null type throws
                    // InvalidCastException here.
                    var formatString = (string)parameter;
                    return force.ToString(formatString);
                }
                else
                {
                    return force.ToString();
                }
            }
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Convert the values using the default ConvertBack routines.
        /// </summary>
        /// <param name="value"> A string containing the force in Base Units.</param>
        /// <param name="targetType">The target type. This value is currently ignored.</param>
        /// <param name="parameter">A format string.</param>
        /// <param name="culture"> The culture used to parse the value.</param>
        /// <returns> A new Force object with the value "value". </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A parse failure is swallowed and the original input is returned. The binding then
            // receives a non-Force value instead of an exception.
            try
            {
                return Force.Parse((string)value, culture);
            }
            catch (Exception)
            {
            }
            return value;
        }
    }

    /// <summary>
    /// An force type converter for Display to UiControls/charts using WPF bindings.
    /// </summary>
    [ValueConversion(typeof(Force), typeof(string))]
    public class ForceDisplayStringConverter : IValueConverter
    {
        /// <summary>
        /// Convert the values using the default conversion routines
        /// </summary>
        /// <param name="value">The force type to convert.</param>
        /// <param name="targetType">The target type. This value is currently ignored.</param>
        /// <param name="parameter">A format string.</param>
        /// <param name="culture">The culture. This value is currently ignored.</param>
        /// <returns>the result of calling ToString on the Force</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Force)
            {
                // The value is converted to the user's display unit before formatting, so the
                // shown number is not in the stored unit.
                var force = ((Force)value).ToUnitType(ForcePreferences.DisplayForceUoM);
                if (parameter != null)
                {
                    var formatString = (string)parameter;
                    return force.ToString(formatString);
                }
                // Without a parameter, the preference format applies rather than Force's default
                // ToString.
                return force.ToString(ForcePreferences.DisplayForceFormat);
            }
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Convert the values using the default ConvertBack routines.
        /// </summary>
        /// <param name="value"> A string containing the force in Base Units.</param>
        /// <param name="targetType">The target type. This value is currently ignored.</param>
        /// <param name="parameter">A format string.</param>
        /// <param name="culture"> The culture used to parse the value.</param>
        /// <returns> A new Force object with the value "value". </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The parsed text is returned in whatever unit Force.Parse yields. It is not
                // converted back from the display unit.
                return Force.Parse((string)value, culture);
            }
            catch (Exception)
            {
            }
            return value;
        }
    }
}
