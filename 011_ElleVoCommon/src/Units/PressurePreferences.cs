using System;
using System.Globalization;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Process-wide pressure display settings shared by every view that formats pressure.
    /// </summary>
    public static class PressurePreferences
    {
        #region Constructor
        #region Static Fields
        private static readonly PressureUnit defaultDisplayPressureUoM = PressureUnit.PSI;

        private static readonly string defaultDisplayPressureFormat = "#,##0.000 u";
        private static readonly string defaultDisplayPressureValueFormat = "#,##0.000";

        private static PressureUnit displayPressureUoM = defaultDisplayPressureUoM;

        private static string displayPressureFormat = defaultDisplayPressureFormat;
        private static string displayPressureValueFormat = defaultDisplayPressureValueFormat;
        #endregion

        static PressurePreferences()
        {
            // Goes through the property setter rather than the field so that DisplayUnit is filled
            // in at type load.
            DisplayPressureUoM = DefaultDisplayPressureUoM;
        }
        #endregion

        #region Methods
        #region Properties
        #region Public Properties
        /// <summary>
        /// Setting this also refreshes DisplayUnit, which keeps the two in step.
        /// </summary>
        public static PressureUnit DisplayPressureUoM
        {
            get => displayPressureUoM;

            set
            {
                displayPressureUoM = value;
                DisplayUnit = PressureUnits.ToUnit(displayPressureUoM);
            }
        }

        /// <summary>
        /// Only ever assigned by the DisplayPressureUoM setter.
        /// </summary>
        public static Unit DisplayUnit
        {
            get;
            private set;
        }

        public static PressureUnit DefaultDisplayPressureUoM => defaultDisplayPressureUoM;

        public static string DisplayPressureUnitName => PressureUnits.GetUnitOfMeasureName(DisplayPressureUoM);

        public static string DisplayPressureUnitAbbreviation => PressureUnits.GetUnitOfMeasureSymbol(DisplayPressureUoM);

        /// <summary>
        /// String representation for pressure. The second token in the string is the engineering unit of measure 
        /// </summary>
        public static string DisplayPressureFormat
        {
            get => displayPressureFormat;

            set
            {
                if (value != displayPressureFormat)
                {
                    displayPressureFormat = value;
                }
            }
        }

        public static string DisplayPressureValueFormat
        {
            get => displayPressureValueFormat;

            set
            {
                if (value != displayPressureValueFormat)
                {
                    displayPressureValueFormat = value;
                }
            }
        }
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true when the format is non-empty and formatting 1.0 with it throws nothing;
        /// null or empty gives false.
        /// </summary>
        public static bool DisplayPressureFormatCheck(string format)
        {
            var formatOk = false;
            try
            {
                if (format != null &&
                    (format.Length > 0))
                {
                    var culture = CultureInfo.CurrentCulture;
                    // Upper-casing lets "g", "u" and "v" be treated the same as "G", "U" and "V".
                    format = format.ToUpper(CultureInfo.InvariantCulture);
                    if (string.Compare(format, "G", true, culture) == 0)
                    {
                        //Convert the G to the equivalent ####.00 U
                        format = "#,##0.00 U";
                    }

                    //The letter U means to display the unit and it has to be removed in order to test it.  
                    //The Value format is converted ToString("#,000.000") or whatever the format string is
                    //The letter V means to display the value of the UoM so convert it to the numeric representation zero
                    format = format.Replace("V", "0");
                    // A format of only U letters has no number part to test, so it is accepted
                    // without formatting.
                    if (format.Replace("U", "").Length > 0)
                    {
                        // This call only checks that the format is usable; a FormatException is
                        // caught below and the method returns false.
                        format = 1.0.ToString(format, culture);
                    }
                    formatOk = true;
                }
            }
            catch
            {
                //Do nothing
            }
            return formatOk;
        }

        public static string DefaultDisplayPressureFormat => defaultDisplayPressureFormat;
        #endregion
        #endregion
    }
}
