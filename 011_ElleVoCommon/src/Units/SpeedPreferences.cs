/*
 * Holds process-wide, mutable display settings for two kinds of speed values: general speed and
 * sound velocity, each with its own unit and format strings but sharing the same default format
 * text. Setting DisplaySpeedUoM also updates the derived DisplayUnit, while the sound velocity
 * unit has no derived Unit. DisplaySpeedFormatCheck lets a caller test a candidate format string
 * before assigning it to one of the format properties.
 */
using System;
using System.Globalization;

namespace ElleVo.Common.Units
{
    public static class SpeedPreferences
    {
        #region Constructor
        #region Static Fields
        /// <summary>
        /// Public mutable fields, so any caller can change them at any time; both start as Both.
        /// </summary>
        public static UnitTypes SpeedUnitTypesToShow = UnitTypes.Both;
        public static UnitTypes SoundVelocityUnitTypesToShow = UnitTypes.Both;

        private static readonly SpeedUnit defaultDisplaySpeedUoM = SpeedUnit.KNOT;

        private static readonly string defaultDisplaySpeedFormat = "#,##0.000 u";
        private static readonly string defaultDisplaySpeedValueFormat = "#,##0.000";

        private static SpeedUnit displaySpeedUoM = defaultDisplaySpeedUoM;

        private static string displaySpeedFormat = defaultDisplaySpeedFormat;
        private static string displaySpeedValueFormat = defaultDisplaySpeedValueFormat;

        /// <summary>
        /// Sound velocity starts in MPS rather than the speed default, but reuses the speed format
        /// strings below.
        /// </summary>
        private static SpeedUnit displaySoundVelocityUoM = SpeedUnit.MPS;

        private static string displaySoundVelocityFormat = defaultDisplaySpeedFormat;
        private static string displaySoundVelocityValueFormat = defaultDisplaySpeedValueFormat;
        #endregion

        static SpeedPreferences()
        {
            // Assigning through the property rather than relying on the field initializer is what
            // fills DisplayUnit; without this, DisplayUnit would stay null until the first
            // explicit set.
            DisplaySpeedUoM = DefaultDisplaySpeedUoM;
        }
        #endregion

        #region Methods
        #region Properties
        #region Public Properties
        public static SpeedUnit DisplaySpeedUoM
        {
            get => displaySpeedUoM;

            set
            {
                displaySpeedUoM = value;
                // Keeps DisplayUnit in step with the enum value; every change of the speed unit
                // goes through here.
                DisplayUnit = SpeedUnits.ToUnit(displaySpeedUoM);
            }
        }

        public static Unit DisplayUnit
        {
            get;
            private set;
        }

        public static SpeedUnit DefaultDisplaySpeedUoM => defaultDisplaySpeedUoM;

        public static string DisplaySpeedUnitName => SpeedUnits.GetUnitOfMeasureName(DisplaySpeedUoM);

        public static string DisplaySpeedUnitAbbreviation => SpeedUnits.GetUnitOfMeasureSymbol(DisplaySpeedUoM);

        /// <summary>
        /// String representation for speed. The second token in the string is the engineering unit of measure 
        /// </summary>
        public static string DisplaySpeedFormat
        {
            get => displaySpeedFormat;

            set
            {
                if (value != displaySpeedFormat)
                {
                    displaySpeedFormat = value;
                }
            }
        }

        public static string DisplaySpeedValueFormat
        {
            get => displaySpeedValueFormat;

            set
            {
                if (value != displaySpeedValueFormat)
                {
                    displaySpeedValueFormat = value;
                }
            }
        }

        public static SpeedUnit DisplaySoundVelocityUoM
        {
            get => displaySoundVelocityUoM;

            // Unlike DisplaySpeedUoM, this setter updates no Unit, so DisplayUnit always reflects
            // the speed unit only.
            set
            {
                if (value != displaySoundVelocityUoM)
                {
                    displaySoundVelocityUoM = value;
                }
            }
        }
        
        /// <summary>
        /// String representation for sound velocity. The second token in the string is the engineering unit of measure 
        /// </summary>
        public static string DisplaySoundVelocityFormat
        {
            get => displaySoundVelocityFormat;

            set
            {
                if (value != displaySoundVelocityFormat)
                {
                    displaySoundVelocityFormat = value;
                }
            }
        }

        public static string DisplaySoundVelocityValueFormat
        {
            get => displaySoundVelocityValueFormat;

            set
            {
                if (value != displaySoundVelocityValueFormat)
                {
                    displaySoundVelocityValueFormat = value;
                }
            }
        }

        public static string DisplaySoundVelocityUnitName => SpeedUnits.GetUnitOfMeasureName(DisplaySoundVelocityUoM);

        public static string DisplaySoundVelocityUnitAbbreviation => SpeedUnits.GetUnitOfMeasureSymbol(DisplaySoundVelocityUoM);
        #endregion
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns false for null or empty input, or when formatting 1.0 with the rewritten string
        /// throws; the formatted text itself is discarded. For example "D2" fails because D applies
        /// only to integral types, while the default "#,##0.000 u" passes, since the uppercased U
        /// is copied literally.
        /// </summary>
        public static bool DisplaySpeedFormatCheck(string format)
        {
            var formatOk = false;
            try
            {
                if (format != null &&
                    (format.Length > 0))
                {
                    var culture = CultureInfo.CurrentCulture;
                    format = format.ToUpper(CultureInfo.InvariantCulture);
                    // After uppercasing, "g" and "G" both map to the two-decimal form with a unit.
                    if (string.Compare(format, "G", true, culture) == 0)
                    {
                        //Convert the G to the equivalent ####.00 U
                        format = "#,##0.00 U";
                    }

                    //The letter U means to display the unit and it has to be removed in order to test it.  
                    //The Value format is converted ToString("#,000.000") or whatever the format string is
                    //The letter V means to display the value of the UoM so convert it to the numeric representation zero
                    format = format.Replace("V", "0");
                    // A format made only of U characters, such as "U", skips the trial formatting
                    // and is accepted.
                    if (format.Replace("U", "").Length > 0)
                    {
                        format = 1.0.ToString(format, culture);
                    }
                    // Reached only when no exception was thrown.
                    formatOk = true;
                }
            }
            catch
            {
                //Do nothing
            }
            return formatOk;
        }

        public static string DefaultDisplaySpeedFormat => defaultDisplaySpeedFormat;
        #endregion
        #endregion
    }
}
