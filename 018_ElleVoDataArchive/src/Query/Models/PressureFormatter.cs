namespace ElleVo.DataArchive.Query.Models
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Xml;
    using ElleVo.DataArchive.Query.Formatters.Models;
    using ElleVo.DataArchive.Query.Formatters.ViewModels;
    using Common.Extensions;
    using Common.Units;

    using ElleVo.DataArchive.DataModels;
    using ElleVo.DataArchive.LocalizedResources;
    using ElleVo.NavViewCore.Observations;

    using XLinq = System.Xml.Linq;

    /// <summary>
    /// Query item importer for pressure observation values.
    /// </summary>
    internal class PressureFormatter : BasicUnitFormatter<PressureObservation, PressureObs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PressureFormatter"/> class.
        /// </summary>
        /// <param name="provider">
        /// Somewhere to go for data when building the query.
        /// </param>
        /// <param name="headerIsFullpath">
        /// If header name should formatted as the full path or not.
        /// </param>
        public PressureFormatter(QueryDataSourceProvider<PressureObservation> provider, bool headerIsFullpath = false)
            : base(provider, headerIsFullpath)
        {
            // A new formatter starts from the user's preferred pressure display format.
            this.Format = PressurePreferences.DisplayPressureValueFormat;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PressureFormatter"/> class with the data from an XML element.
        /// </summary>
        /// <param name="element">
        /// The element containing the data.
        /// </param>
        public PressureFormatter(XLinq.XElement element)
            : base(element)
        {
            // The saved unit is stored as its symbol and turned back into a unit when the
            // formatter is loaded.
            var unitSymbol = element.GetElementValue<string>("UnitSymbol");
            // This replaces any unit the base constructor set, so the symbol stored in the XML
            // decides the unit.
            this.Units = PressureUnits.ToUnit(PressureUnits.ParsePressureUnit(unitSymbol));
        }

        /// <summary>
        /// Gets the display name for this type of query item.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return Strings.PressureFormatter;
            }
        }

        /// <summary>
        /// Gets the type of value the formatter produces.
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                return typeof(Pressure);
            }
        }

        /// <summary>
        /// Helper method to get the unit of measure for this formatter.
        /// </summary>
        /// <param name="code">
        /// The unit of measure code.
        /// </param>
        /// <returns>
        /// The unit of measure matching the provided code.
        /// </returns>
        protected override Unit GetUnit(int? code)
        {
            // FirstOrDefault gives null when no unit has the code, and also when the code is null.
            return PressureUnits.Units.FirstOrDefault(s => s.Code == code);
        }

        /// <summary>
        /// Gets the interpolation routine to be used to fill gaps in observation data for export.
        /// </summary>
        protected override ObservationInterpolation<PressureObservation> Interpolator
        {
            get
            {
                // Times before the first or after the last reading give an invalid pressure, so
                // the export never extrapolates beyond the recorded range.
                return new ObservationInterpolation<PressureObservation>((systemTime, observations) =>
                {
                    // if there are no observations then just return the invalid observation
                    if (observations.Any() == false || observations.First().SystemTime > systemTime ||
                        systemTime > observations.Last().SystemTime)
                    {
                        return new PressureObservation(systemTime, Pressure.Invalid);
                    }

                    // The range check above guarantees at least one reading and a time inside the
                    // recorded range before the index is looked up.
                    var index = GetNext(systemTime, observations);
                    var current = observations.ElementAt(index);

                    // if the observations exactly matches the system time then just return it.
                    if (current.SystemTime == systemTime)
                    {
                        return current;
                    }

                    // get the previous observation to interpolate between values.
                    var previous = GetPrevious(index, observations);
                    if (previous != null)
                    {
                        // Lerp blends the two readings at systemTime. Unlike the distance and
                        // density routines, the blend is left to the observation type.
                        return previous.Lerp(current, systemTime);
                    }
                    // With no earlier reading there is nothing to blend with, so the later reading
                    // is returned unchanged.
                    return current;
                });
            }
        }

        /// <summary>
        /// Gets the Observation Formatter for the pressure, configured according to the queryItem
        /// </summary>
        protected override ObservationFormatter<PressureObservation> ObservationFormatter
        {
            get
            {
                return CreateFormatter(this.Units, this.Format);
            }
        }

        /// <summary>
        /// Creates an observation formatter for the pressure, configured according to the provided unit and format.
        /// </summary>
        /// <param name="unit">The pressure unit.</param>
        /// <param name="itemFormat">The format of the output value.</param>
        /// <returns>An ObservationFormatter conforming to the unit of measure and format.
        /// </returns>
        public static ObservationFormatter<PressureObservation> CreateFormatter(Unit unit, string itemFormat)
        {
            return new ObservationFormatter<PressureObservation>(obs =>
                {
                    var pressure = obs.Pressure;
                    // Each value is converted to the selected unit before formatting, so the
                    // number printed matches the unit symbol.
                    pressure = pressure.ToUnitType(unit);
                    return pressure.ToString(itemFormat);
                });
        }

        /// <summary>
        /// These patterns use "u" for the unit symbol. The entries marked "Context only" use
        /// grouping separators, both comma-grouped and dot-grouped forms.
        /// </summary>
        public static string[] FormatOptions = new string[]
                { 
                    "0",            // All  
                    "0.0",          // All  
                    "0.00",         // All  
                    "0.000",        // All  
                    "u",            // All  
                    "0 u",          // All  
                    "0.0 u",        // All  
                    "0.00 u",       // All  
                    "0.000 u",      // All  
                    "#,##0 u",      // Context only   
                    "#,##0.0 u",    // Context only  
                    "#,##0.00 u",   // Context only  
                    "#,##0.000 u",  // Context only  
                    "#.##0 u",      // Context only   
                    "#.##0,0 u",    // Context only  
                    "#.##0,00 u",   // Context only  
                    "#.##0,000 u",  // Context only  
                    "#,##0",        // Context only  
                    "#,##0.0",      // Context only  
                    "#,##0.00",     // Context only  
                    "#,##0.000",    // Context only  
                    "#.##0",        // Context only  
                    "#.##0,0",      // Context only  
                    "#.##0,00",     // Context only  
                    "#.##0,000"     // Context only  
                };
    }
}
