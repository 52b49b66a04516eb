/*
 * Holds a fixed table of torque units with linear scale factors to newton metres, converts Torque
 * values between those units and parses unit symbols. It also keeps app-wide display preferences
 * and a WPF converter that renders torque in the preferred unit. Conversions and lookups read the
 * static Units array, while TorquePreferences picks the display unit and format that
 * TorqueStringConverter applies to each bound value. The two static classes depend on each other
 * at type initialization: setting the display unit resolves its Unit through TorqueUnits, and a
 * failed parse falls back to that preference.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;

namespace ElleVo.Common.Units
{
    public static class TorqueUnits
    {

        /// <summary>
        /// Each entry's array position must equal its TorqueUnit integer value, because ToUnitType,
        /// GetUnitOfMeasureSymbol and GetUnitOfMeasureName index by that value; only ToUnit
        /// searches by Code.
        /// </summary>
        public static Unit[] Units;

        static TorqueUnits()
        {
            InitUnits();
        }

        #region Units

        private static void InitUnits()
        {
            // Each entry passes FactorA 0, FactorB as newton metres per unit, FactorC 1 and
            // FactorD 0, so every conversion here is a pure scale; none supplies aliases, so
            // Aliases stays null.
            Units = new[]
            {
                new Unit((int)TorqueUnit.Nm, CatalogName.POSC, "newton metre", "N.m", "N.m", 0, 1.0000000000E+00, 1.0000000000E+00, 0.0000000000E+00),
                new Unit((int)TorqueUnit.kNm, CatalogName.POSC, "kilonewton metre", "kN.m", "kN.m", 0, 1.0000000000E+03, 1.0000000000E+00, 0.0000000000E+00),
                new Unit((int)TorqueUnit.dNm, CatalogName.POSC, "decinewton metre", "dN.m", "dN.m", 0, 1.0000000000E-01, 1.0000000000E+00, 0.0000000000E+00),
                new Unit((int)TorqueUnit.daNm, CatalogName.POSC, "decanewton metres", "daN.m", "daN.m", 0, 1.0000000000E+01, 1.0000000000E+00, 0.0000000000E+00),
                new Unit((int)TorqueUnit.ftlbf, CatalogName.POSC, "foot pounds force", "ft.lbf", "ft.lbf", 0, 1.3558180000E+00, 1.0000000000E+00, 0.0000000000E+00),
                new Unit((int)TorqueUnit.kftlbf, CatalogName.POSC, "thousand foot pounds force", "kft.lbf", "kft.lbf", 0, 1.3558180000E+03, 1.0000000000E+00, 0.0000000000E+00),
                new Unit((int)TorqueUnit.kgfm, CatalogName.POSC, "kilogram force metres", "kgf.m", "kgf.m", 0, 9.8066500000E+00, 1.0000000000E+00, 0.0000000000E+00),
                new Unit((int)TorqueUnit.lbfinch, CatalogName.POSC, "inch pounds force", "lbf.in", "lbf.in", 0, 1.1298480000E-01, 1.0000000000E+00, 0.0000000000E+00),
                new Unit((int)TorqueUnit.lfus, CatalogName.POSC, "inch pounds force", "tonfUS.ft", "tonfUS.ft", 0, 2.7116360000E+03, 1.0000000000E+00, 0.0000000000E+00),

            };
        }


        #endregion

        #region Conversations

        /// <summary>
        /// Scales through newton metres: value times the source's B/C, divided by the target's B/C.
        /// For example, 2 kN.m to N.m gives 2 * 1000 / 1 = 2000, and 10 ft.lbf to N.m gives
        /// 13.55818; the same unit returns the input unchanged.
        /// </summary>
        public static Torque ToUnitType(Torque torque, TorqueUnit newUom)
        {
            if (torque.Units == newUom)
                return torque;

            // An enum value outside the array range throws IndexOutOfRangeException here.
            var value = torque.Value * (Units[(int)torque.Units].FactorB/Units[(int)torque.Units].FactorC / (Units[(int)newUom].FactorB/Units[(int)newUom].FactorC));
            return new Torque(value, newUom);
        }

        /// <summary>
        /// Same scale conversion, but the target's factors come from the passed Unit rather than
        /// the table, and its Code is cast back to TorqueUnit for the result; that Unit's FactorA
        /// and FactorD are not used.
        /// </summary>
        public static Torque ToUnitType(Torque torque, Unit newUom)
        {
            if ((int)torque.Units == newUom.Code)
                return torque;

            var value = torque.Value * (Units[(int)torque.Units].FactorB / Units[(int)torque.Units].FactorC / (newUom.FactorB / newUom.FactorC));
            return new Torque(value, (TorqueUnit)newUom.Code);
        }

        /// <summary>
        /// Enumerable.First throws InvalidOperationException when no entry has the code.
        /// </summary>
        public static Unit ToUnit(this TorqueUnit unit)
        {
            return Units.First(i => i.Code == (int) unit);
        }

        /// <summary>
        /// Upper-cases both sides and checks each unit's symbol, then its aliases, taking the first
        /// match in table order; Name is not matched. With no match, units is set to the current
        /// display unit and false is returned, so callers must check the result. symbol must not be
        /// null, since it is upper-cased.
        /// </summary>
        public static bool TryParseTorqueUnit(string symbol, out TorqueUnit units)
        {
            foreach (var unit in Units)
            {
                if (unit.Symbol.ToUpper() == symbol.ToUpper())
                {
                    units = (TorqueUnit)unit.Code;
                    return true;
                }
                if (unit.Aliases != null)
                {
                    foreach (var alias in unit.Aliases)
                    {
                        if (alias.ToUpper() == symbol.ToUpper())
                        {
                            units = (TorqueUnit)unit.Code;
                            return true;
                        }
                    }
                }
            }
            units = TorquePreferences.DisplayTorqueUnit;
            return false;
        }

        /// <summary>
        /// Throws NotSupportedException carrying the symbol instead of handing back the
        /// display-unit fallback.
        /// </summary>
        public static TorqueUnit ParseTorqueUnit(string symbol)
        {
            TorqueUnit units;
            if (!TryParseTorqueUnit(symbol, out units))
            {
                throw new NotSupportedException(symbol);
            }
            return units;
        }

        #endregion

        #region Conveniences

        /// <summary>
        /// Yields lazily, so each enumeration re-reads Units and returns code, symbol and name in
        /// table order.
        /// </summary>
        public static IEnumerable<Tuple<TorqueUnit, string, string>> TorqueUnitOptions
        {
            get
            {
                foreach (var unit in Units)
                {
                    yield return Tuple.Create((TorqueUnit)unit.Code, unit.Symbol, unit.Name);
                }
            }
        }

        public static string GetUnitOfMeasureSymbol(TorqueUnit torqueUnit)
            => Units[(int)torqueUnit].Symbol;

        public static string GetUnitOfMeasureName(TorqueUnit torqueUnit)
            => Units[(int)torqueUnit].Name;

        #endregion

    }

    public static class TorquePreferences
    {
        private static readonly TorqueUnit defaultTorqueUnit;
        private static readonly string defaultDisplayTorqueFormat;
        private static readonly string defaultDisplayTorqueValueFormat;

        /// <summary>
        /// Raised with a null sender only when DisplayTorqueUnit is set; changing either format
        /// string does not raise it.
        /// </summary>
        public static event EventHandler<EventArgs> Changed;

        private static TorqueUnit displayTorqueUnit;
        private static string displayTorqueFormat;
        private static string displayTorqueValueFormat;

        static TorquePreferences()
        {
            defaultTorqueUnit = TorqueUnit.kNm;
            defaultDisplayTorqueFormat = "#,##0.000 u";
            defaultDisplayTorqueValueFormat = "#,##0.000";
            displayTorqueUnit = defaultTorqueUnit;
            displayTorqueFormat = defaultDisplayTorqueFormat;
            displayTorqueValueFormat = defaultDisplayTorqueValueFormat;
            // Going through the property rather than the field fills DisplayUnit, which the field
            // assignment alone leaves null, and triggers TorqueUnits' static initialization.
            DisplayTorqueUnit = defaultTorqueUnit;
        }

        private static void NotifyChanged()
        {
            Changed?.Invoke(null, EventArgs.Empty);
        }

        #region Display Torque Unit

        public static TorqueUnit DisplayTorqueUnit
        {
            get { return displayTorqueUnit; }
            // Refreshes DisplayUnit before raising Changed, and raises it on every set, even when
            // the value is unchanged.
            set
            {
                displayTorqueUnit = value;
                DisplayUnit = TorqueUnits.ToUnit(displayTorqueUnit);
                NotifyChanged();
            }
        }

        public static Unit DisplayUnit { get; private set; }

        public static string DisplayTorqueUnitName => TorqueUnits.GetUnitOfMeasureName(DisplayTorqueUnit);

        public static string DisplayTorqueUnitAbbreviation => TorqueUnits.GetUnitOfMeasureSymbol(DisplayTorqueUnit);
        
        #endregion

        #region DisplayTorqueFormat

        public static string DisplayTorqueFormat
        {
            get { return displayTorqueFormat; }
            set
            {
                if (value != displayTorqueFormat)
                {
                    displayTorqueFormat = value;
                }
            }
        }

        public static string DisplayTorqueValueFormat
        {
            get
            {
                return displayTorqueValueFormat;
            }
            set
            {
                if (value != displayTorqueValueFormat)
                {
                    displayTorqueValueFormat = value;
                }
            }
        }

        /// <summary>
        /// Returns false for null or empty input or when formatting throws, and true otherwise. For
        /// example, "#,##0.000 u" upper-cases to "#,##0.000 U"; removing U leaves "#,##0.000 ",
        /// which formats 1.0, so it passes. A format of only "U" leaves nothing to test and passes
        /// directly.
        /// </summary>
        public static bool DisplayTorqueFormatCheck(string format)
        {
            bool isFormatValid = false;
            try
            {
                if (format != null && format.Length > 0)
                {
                    var currentFormat = System.Globalization.CultureInfo.CurrentCulture;
                    format = format.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    // "G" expands to a grouped two-decimal pattern, which the current culture's
                    // separators render, plus the unit placeholder.
                    if (String.Compare(format, "G", true, currentFormat) == 0)
                        format = "#,##0.00 U";

                    // Validate manually / to preserve wildcards
                    format = format.Replace("V", "0");
                    // U is stripped only for this emptiness check; the test call formats 1.0 with
                    // the U still in place, and V has already become a 0 digit placeholder.
                    if (format.Replace("U", "").Length != 0)
                        1.0.ToString(format, currentFormat); // Will validate, but will not check prefixes

                    isFormatValid = true;
                }
            }
            catch 
            {
            }
            return isFormatValid;
        }

        #endregion
    }

    [ValueConversion(typeof(Torque), typeof(String))]
    public class TorqueStringConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Input that is not a Torque yields DependencyProperty.UnsetValue, so the binding falls
        /// back to its default. A binding parameter, which must be a string, replaces
        /// DisplayTorqueFormat as the format.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Torque)
            {
                var torque = ((Torque)value).ToUnitType(TorquePreferences.DisplayTorqueUnit);

                if (parameter != null)
                {
                    var uom = (string)parameter;
                    var result = torque.ToString(uom);
                    return result;
                }

                return torque.ToString(TorquePreferences.DisplayTorqueFormat);
            }

            return System.Windows.DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Parses with the binding's culture; any failure, including a value that is not a string,
        /// is swallowed, and the original value is returned as is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return Torque.Parse((string)value, culture);
            }
            catch (Exception)
            {
            }

            return value;
        }
    }

}
