using System.Globalization;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Gets or sets the preferred temperature units of measure and display format
    /// </summary>
    public static class TemperaturePreferences
    {
        /// <summary>
        /// The default for display temperature
        /// </summary>
        private static readonly TemperatureUnit defaultDisplayTemperatureUoM                  = TemperatureUnit.DEGC;
        
        /// <summary>
        /// The default application display temperature format
        /// </summary>
        private static readonly string defaultDisplayTemperatureFormat                        = "#,##0.00 u";

        /// <summary>
        /// The default application display temperature value format 
        /// </summary>
        private static readonly string defaultDisplayTemperatureValueFormat                   = "#,##0.00";
        
        /// <summary>
        /// The display temperature 
        /// </summary>
        private static TemperatureUnit displayTemperatureUoM                                  = defaultDisplayTemperatureUoM;
       
        /// <summary>
        /// The display temperature format 
        /// </summary>
        private static string displayTemperatureFormat                                        = defaultDisplayTemperatureFormat;

        /// <summary>
        /// The display temperature value format 
        /// </summary>
        private static string displayTemperatureValueFormat                                   = defaultDisplayTemperatureValueFormat;

        /// <summary>
        /// Runs the setter once so DisplayUnit is filled in before first use; without it
        /// DisplayUnit would stay null until someone set the unit.
        /// </summary>
        static TemperaturePreferences()
        {
            DisplayTemperatureUoM = DefaultDisplayTemperatureUoM;
        }

        /// <summary>
        /// Kept in step with DisplayTemperatureUoM by that property's setter; it has no setter of
        /// its own.
        /// </summary>
        public static Unit DisplayUnit { get; private set; }
        /// <summary>
        /// Gets or sets the display temperature.
        /// </summary>
        /// <value>
        /// The display temperature.
        /// </value>
        public static TemperatureUnit           DisplayTemperatureUoM
        { 
            get 
            { 
                return displayTemperatureUoM;
            }
            
            set 
            { 
                displayTemperatureUoM = value;
                // The field is updated first because ToUnit is passed the new unit, and
                // DisplayUnit must match it.
                DisplayUnit = TemperatureUnits.ToUnit(displayTemperatureUoM); 
            } 
        }
        
       
        
        /// <summary>
        /// Gets the default display temperature.
        /// </summary>
        /// <value>
        /// The default display temperature.
        /// </value>
        public static TemperatureUnit           DefaultDisplayTemperatureUoM
        { 
            get 
            { 
                return defaultDisplayTemperatureUoM; 
            }
        }
        
        /// <summary>
        /// Gets the display unit of measure name.
        /// </summary>
        /// <value>
        /// The display unit of measure name.
        /// </value>
        public static string                    DisplayTemperatureUnitName
        { 
            get 
            { 
                return TemperatureUnits.GetUnitOfMeasureName(DisplayTemperatureUoM); 
            } 
        }
        
        /// <summary>
        /// Gets the display unit of measure abbreviation.
        /// </summary>
        /// <value>
        /// The display unit of measure abbreviation.
        /// </value>
        public static string                    DisplayTemperatureUnitAbbreviation
        { 
            get 
            { 
                return TemperatureUnits.GetUnitOfMeasureSymbol(DisplayTemperatureUoM);
            }
        }
        
        /// <summary>
        /// Gets or sets the display temperature format.
        /// </summary>
        /// <value>
        /// The display temperature format.
        /// </value>
        public static string                    DisplayTemperatureFormat
        { 
            get 
            { 
            	return displayTemperatureFormat; 
            }
      
            set 
            { 
				if (value != displayTemperatureFormat)
				{
                    displayTemperatureFormat = value;
				}
            } 
        }

        /// <summary>
        /// Gets or sets the display temperature value format.
        /// </summary>
        /// <value>
        /// The display temperature value format.
        /// </value>
        public static string                    DisplayTemperatureValueFormat
        { 
            get 
            { 
            	return displayTemperatureValueFormat; 
            }
      
            set 
            { 
				if (value != displayTemperatureValueFormat)
				{
                    displayTemperatureValueFormat = value;
				}
            } 
        }

        /// <summary>
        /// Displays the temperature format check.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <returns>true if the format was specified correctly and is valid</returns>
        public static bool                      DisplayTemperatureFormatCheck(string format)
        {
            bool return_result = false;
            
            try
            {
                // Null or empty formats are rejected and return false.
                if ((format != null) && (format.Length > 0))
                {
                    CultureInfo c = CultureInfo.CurrentCulture;
                    
                    // Upper-cased so the placeholders U and V and the general format G are matched
                    // whatever case the caller used.
                    format = format.ToUpper(CultureInfo.InvariantCulture);
                    
                    if (string.Compare(format, "G", true, c) == 0)
                    {
                        // G is expanded to the default pattern "#,##0.00 U"; formatting applies
                        // the current culture's separators.
                        format = "#,##0.00 U";
                    }
                    
                    // V stands for the value, so it becomes a digit placeholder before the trial
                    // format.
                    format = format.Replace("V", "0");

                    // A format made only of U characters is accepted without a trial, since it
                    // holds no number part to format.
                    if (format.Replace("U", "").Length != 0)
                    {
                        // Formatting 1.0 is only a trial: any format exception is swallowed below
                        // and the method returns false; the result is discarded.
                        format = (1.0).ToString(format, c);
                    }

                    return_result = true;
                }
            }
            catch
            {
            }
            
            return return_result;
        }

        public static string DefaultDisplayTemperatureFormat
        {
            get { return defaultDisplayTemperatureFormat; }
        }
    }
}
