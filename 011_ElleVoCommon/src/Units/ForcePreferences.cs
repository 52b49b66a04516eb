namespace ElleVo.Common.Units
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    /// <summary>
    /// The Force preferences class
    /// </summary>
    public static class ForcePreferences
    {
        /// <summary>
        /// The Default force unit of measure
        /// </summary>
        private static readonly ForceUnit defaultDisplayForceUoM;

        /// <summary>
        /// The default displayForce format
        /// </summary>
        private static readonly string defaultDisplayForceFormat;

        /// <summary>
        /// The default displayForce value format
        /// </summary>
        private static readonly string defaultDisplayForceValueFormat;

        /// <summary>
        /// The displayForce unit
        /// </summary>
        private static ForceUnit displayForceUoM;

        /// <summary>
        /// The displayForce format
        /// </summary>
        private static string displayForceFormat;

        /// <summary>
        /// The displayForce value format
        /// </summary>
        private static string displayForceValueFormat;

        /// <summary>
        /// Raised with a null sender because the class is static; subscribers cannot tell which
        /// preference changed.
        /// </summary>
        public static event EventHandler<EventArgs> Changed;

    /// <summary>
    /// Initializes static members of the <see cref="ForcePreferences" /> class.
    /// </summary>
    static ForcePreferences()
        {
            defaultDisplayForceUoM = ForceUnit.KN;
            defaultDisplayForceFormat = "#,##0.00 u";
            defaultDisplayForceValueFormat = "#,##0.00";

            // Fields are assigned before the setter runs so that any handler called from
            // NotifyChanged reads initialized formats.
            displayForceUoM = defaultDisplayForceUoM;
            displayForceFormat = defaultDisplayForceFormat;
            displayForceValueFormat = defaultDisplayForceValueFormat;
            // The setter fills DisplayUnit and fires Changed once during static initialization,
            // when no handler can yet be attached from outside.
            DisplayForceUoM = defaultDisplayForceUoM;
        }

        /// <summary>
        /// Gets or sets displayForce unit of measure.
        /// </summary>
        public static ForceUnit DisplayForceUoM
        {
            get => displayForceUoM;

            set
            {
                // Changed fires on every assignment, even when the unit is unchanged.
                displayForceUoM = value;
                DisplayUnit = ForceUnits.ToUnit(displayForceUoM);

                NotifyChanged();
            }
        }

    /// <summary>
    /// Gets the Display unit.
    /// </summary>
    /// <value>The Display unit.</value>
    public static Unit DisplayUnit { get; private set; }

    /// <summary>
    /// Gets the displayForce unit of measure name.
    /// </summary>
    public static string DisplayForceUnitName => ForceUnits.GetUnitOfMeasureName(DisplayForceUoM);

        /// <summary>
        /// Gets the displayForce unit of measure abbreviation.
        /// </summary>
        public static string DisplayForceUnitAbbreviation => ForceUnits.GetUnitOfMeasureSymbol(DisplayForceUoM);

        /// <summary>
        /// Gets or sets the displayForce format.
        /// </summary>
        public static string DisplayForceFormat
        {
            get => displayForceFormat;

            set
            {
                // Format changes do not raise Changed; only a change of unit does.
                if (value != displayForceFormat)
                {
                    displayForceFormat = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the displayForce number format.
        /// </summary>
        public static string DisplayForceValueFormat
        {
            get => displayForceValueFormat;

            set
            {
                if (value != displayForceValueFormat)
                {
                    displayForceValueFormat = value;
                }
            }
        }

        /// <summary>
        /// Displays the displayForce format check.
        /// </summary>
        /// <param name="format">
        /// The displayForce format.
        /// </param>
        /// <returns>
        /// True if the format is valid
        /// </returns>
        public static bool DisplayForceFormatCheck(string format)
        {
            bool result = false;
            try
            {
                if (format != null && format.Length > 0)
                {
                    CultureInfo ci = CultureInfo.CurrentCulture;
                    // Invariant upper-casing keeps the "u"/"v" placeholders culture-independent,
                    // e.g. with the Turkish dotted i.
                    format = format.ToUpper(CultureInfo.InvariantCulture);
                    if (string.Compare(format, "G", true, ci) == 0)
                    {
                        // "G" becomes a grouped pattern with two decimals plus the unit marker.
                        format = "#,##0.00 U";
                    }

                    // Value marker "V" becomes a digit placeholder before the trial formatting.
                    format = format.Replace("V", "0");
                    if (format.Replace("U", string.Empty).Length != 0)
                    {
                        // Only used to provoke a FormatException; the formatted text is thrown
                        // away.
                        format = (1d).ToString(format, ci);
                    }

                    result = true;
                }
            }
            catch
            {
            }

            return result;
        }

        private static void NotifyChanged()
        {
            // Copying to a local avoids a race where the last handler unsubscribes between the
            // null check and the call.
            var handler = Changed;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }
    }
}
