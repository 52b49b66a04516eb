/*
 * Holds the process-wide conductivity display settings: the unit that grid values are shown in,
 * the full and value-only format patterns, and their defaults. Setting the display unit also
 * refreshes DisplayUnit, so the Unit record and the enum stay in step. The name and symbol
 * properties read through to ConductivityUnits on each call. DisplayConductivityFormatCheck lets
 * callers test a candidate pattern before they assign it.
 */
using System;
using System.Globalization;

namespace ElleVo.Common.Units
{
    public static class ConductivityPreferences
    {
        static readonly ConductivityUnit defaultDisplayConductivityUoM = ConductivityUnit.SM;
        static readonly string defaultDisplayConductivityFormat = "#,##0.00 u";
        static readonly string defaultDisplayConductivityValueFormat = "#,##0.00";

        static ConductivityUnit displayConductivityUoM = defaultDisplayConductivityUoM;
        static string displayConductivityFormat = defaultDisplayConductivityFormat;
        static string displayConductivityValueFormat = defaultDisplayConductivityValueFormat;

        /// <summary>
        /// Field initializers have already run by this point. Assigning through the property setter
        /// rather than the field is what gives DisplayUnit its first value; without it DisplayUnit
        /// would stay unset.
        /// </summary>
        static ConductivityPreferences()
        {
            //initial properties set to default value
            DisplayConductivityUoM = DefaultDisplayConductivityUoM;
        }

        /// <summary>
        /// Changes only through the DisplayConductivityUoM setter.
        /// </summary>
        public static Unit DisplayUnit { get; private set; }

        /// <summary>
        /// Gets or sets the display conductivity units the values in the grids should be displayed in.
        /// </summary>
        public static ConductivityUnit DisplayConductivityUoM
        {
            get { return displayConductivityUoM; }
            set
            {
                displayConductivityUoM = value;
                DisplayUnit = ConductivityUnits.ToUnit(displayConductivityUoM);
            }
        }
        public static ConductivityUnit DefaultDisplayConductivityUoM
        {
            get { return defaultDisplayConductivityUoM; }
        }
        public static string DisplayConductivityUnitName
        {
            get { return ConductivityUnits.GetUnitOfMeasureName(DisplayConductivityUoM); }
        }
        public static string DisplayConductivityUnitAbbreviation
        {
            get { return ConductivityUnits.GetUnitOfMeasureSymbol(DisplayConductivityUoM); }
        }
        public static string DisplayConductivityFormat
        {
            get { return displayConductivityFormat; }
            set
            {
                if (value != displayConductivityFormat)
                {
                    displayConductivityFormat = value;
                }
            }
        }
        public static string DisplayConductivityValueFormat
        {
            get { return displayConductivityValueFormat; }
            set
            {
                if (value != displayConductivityValueFormat)
                {
                    displayConductivityValueFormat = value;
                }
            }
        }
        /// <summary>
        /// Returns true when the pattern is non-empty and formatting the number 1 with it under the
        /// current culture does not throw. Null, empty or any exception gives false. Case is
        /// ignored because the pattern is uppercased first, and V is turned into a 0 digit
        /// placeholder before the test.
        /// </summary>
        public static bool DisplayConductivityFormatCheck(string format)
        {
            bool bRslt = false;
            try
            {
                if (format != null && format.Length > 0)
                {
                    CultureInfo cultureInfo = CultureInfo.CurrentCulture;
                    format = format.ToUpper(CultureInfo.InvariantCulture);
                    if (string.Compare(format, "G", true, cultureInfo) == 0)
                    {
                        // "G" is widened to the default pattern "#,##0.00 U"; formatting then uses
                        // the current culture's separators.
                        format = "#,##0.00 U";
                    }
                    format = format.Replace("V", "0");
                    // A pattern made only of U markers, such as "U", has nothing numeric to test
                    // and passes without formatting.
                    if (format.Replace("U", "").Length != 0)
                    {
                        double x = 1;
                        // The result is discarded; the call exists only so that an invalid pattern
                        // raises here and is caught below.
                        x.ToString(format, cultureInfo);
                    }
                    bRslt = true;
                }
            }
            catch
            {
            }
            return bRslt;
        }
        public static string DefaultDisplayConductivityFormat
        {
            get { return defaultDisplayConductivityFormat; }
        }
    }
}
