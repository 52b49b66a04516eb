namespace ElleVo.Common.Units
{
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

/// <summary>
/// The Density preferences class
/// </summary>
public static class DensityPreferences
{
    /// <summary>
    /// The Default density unit of measure
    /// </summary>
    private static readonly DensityUnit defaultDisplayDensityUoM;

    /// <summary>
    /// The default displayDensity format
    /// </summary>
    private static readonly string defaultDisplayDensityFormat;

    /// <summary>
    /// The default displayDensity value format
    /// </summary>
    private static readonly string defaultDisplayDensityValueFormat;

    /// <summary>
    /// The displayDensity unit
    /// </summary>
    private static DensityUnit displayDensityUoM;

    /// <summary>
    /// The displayDensity format
    /// </summary>
    private static string displayDensityFormat;

    /// <summary>
    /// The displayDensity value format
    /// </summary>
    private static string displayDensityValueFormat;

    /// <summary>
    /// Initializes static members of the <see cref="DensityPreferences" /> class.
    /// </summary>
    static DensityPreferences()
    {
        defaultDisplayDensityUoM = DensityUnit.KGM3;
        defaultDisplayDensityFormat = "#,##0.000 u";
        defaultDisplayDensityValueFormat = "#,##0.000";

        // The backing fields are set first so the getters return defaults even before the unit
        // setter runs.
        displayDensityUoM = defaultDisplayDensityUoM;
        displayDensityFormat = defaultDisplayDensityFormat;
        displayDensityValueFormat = defaultDisplayDensityValueFormat;
        // Going through the setter also fills DisplayUnit, which the backing field alone would
        // leave null.
        DisplayDensityUoM = DefaultDisplayDensityUoM;
    }

    /// <summary>
    /// Gets or sets displayDensity unit of measure.
    /// </summary>
    public static DensityUnit DisplayDensityUoM
    {
        get => displayDensityUoM;

        set
        {
            // Unlike ForcePreferences, changing the density unit raises no change notice, so bound
            // views refresh only when rebound.
            displayDensityUoM = value;
            DisplayUnit = DensityUnits.ToUnit(displayDensityUoM);
        }
    }

    /// <summary>
    /// Gets the Display unit.
    /// </summary>
    /// <value>The Display unit.</value>
    public static Unit DisplayUnit { get; private set; }

    /// <summary>
    /// Gets the unit of measure for the default Data unit used to initialize custom views like grid or graphics
    /// </summary>
    public static DensityUnit DefaultDisplayDensityUoM => defaultDisplayDensityUoM;

    /// <summary>
    /// Gets the displayDensity unit of measure name.
    /// </summary>
    public static string DisplayDensityUnitName => DensityUnits.GetUnitOfMeasureName(DisplayDensityUoM);

    /// <summary>
    /// Gets the displayDensity unit of measure abbreviation.
    /// </summary>
    public static string DisplayDensityUnitAbbreviation => DensityUnits.GetUnitOfMeasureSymbol(DisplayDensityUoM);

    /// <summary>
    /// Gets the default displayDensity format.
    /// </summary>
    public static string DefaultDisplayDensityFormat => defaultDisplayDensityFormat;

    /// <summary>
    /// Gets or sets the displayDensity format.
    /// </summary>
    public static string DisplayDensityFormat
    {
        get => displayDensityFormat;

        set
        {
            // Assigning an equal string does nothing; with no event here, the check only skips a
            // redundant write.
            if (value != displayDensityFormat)
            {
                displayDensityFormat = value;
            }
        }
    }

    /// <summary>
    /// Gets or sets the displayDensity number format.
    /// </summary>
    public static string DisplayDensityValueFormat
    {
        get => displayDensityValueFormat;

        set
        {
            if (value != displayDensityValueFormat)
            {
                displayDensityValueFormat = value;
            }
        }
    }

    /// <summary>
    /// Displays the displayDensity format check.
    /// </summary>
    /// <param name="format">
    /// The displayDensity format.
    /// </param>
    /// <returns>
    /// True if the format is valid
    /// </returns>
    public static bool DisplayDensityFormatCheck(string format)
    {
        // Any exception thrown during the check makes the format count as invalid rather than
        // propagating.
        bool result = false;
        try
        {
            // Null and empty formats are rejected up front.
            if (format != null && format.Length > 0)
            {
                CultureInfo ci = CultureInfo.CurrentCulture;
                // Upper-casing lets the lower-case placeholders "u" and "v" match the "U" and "V"
                // handled below.
                format = format.ToUpper(CultureInfo.InvariantCulture);
                if (string.Compare(format, "G", true, ci) == 0)
                {
                    // "G" expands to a grouped pattern with two decimals and a unit placeholder,
                    // "#,##0.00 U".
                    format = "#,##0.00 U";
                }

                // "V" is treated as a digit placeholder so a value marker passes the numeric test.
                format = format.Replace("V", "0");
                // A format made only of unit markers skips the number test and is accepted.
                if (format.Replace("U", string.Empty).Length != 0)
                {
                    // The result is discarded; formatting the number 1 serves only to see whether
                    // the pattern throws.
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
}
}
