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
    /// Query item importer for density observation values.
    /// </summary>
    internal class DensityObservationFormatter : BasicUnitFormatter<DensityObservation, DensityObs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DensityObservationFormatter"/> class.
        /// </summary>
        /// <param name="provider">
        /// Somewhere to go for data when building the query.
        /// </param>
        /// <param name="headerIsFullpath">
        /// If header name should formatted as the full path or not.
        /// </param>
        public DensityObservationFormatter(QueryDataSourceProvider<DensityObservation> provider, bool headerIsFullpath = false)
            : base(provider, headerIsFullpath)
        {
            // A new formatter starts from the user's preferred density display format.
            this.Format = DensityPreferences.DisplayDensityValueFormat;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DensityObservationFormatter"/> class with the data from an XML element.
        /// </summary>
        /// <param name="element">
        /// The element containing the data.
        /// </param>
        public DensityObservationFormatter(XLinq.XElement element)
            : base(element)
        {
            // The saved unit is stored as its symbol and turned back into a unit when the
            // formatter is loaded.
            var unitSymbol = element.GetElementValue<string>("UnitSymbol");
            // This replaces any unit the base constructor set, so the symbol stored in the XML
            // decides the unit.
            this.Units = DensityUnits.ToUnit(DensityUnits.ParseDensityUnit(unitSymbol));
        }

        /// <summary>
        /// Gets the display name for this type of query item.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return Strings.DensityFormatter;
            }
        }

        /// <summary>
        /// Gets the type of value the formatter produces.
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                return typeof(Density);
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
            return DensityUnits.Units.FirstOrDefault(s => s.Code == code);
        }

        /// <summary>
        /// Gets the interpolation routine to be used to fill gaps in observation data for export.
        /// </summary>
        protected override ObservationInterpolation<DensityObservation> Interpolator
        {
            get
            {
                // Times before the first or after the last reading give an invalid density, so the
                // export never extrapolates beyond the recorded range.
                return new ObservationInterpolation<DensityObservation>((systemTime, observations) =>
                {
                    // if there are no observations then just return the invalid observation
                    if (observations.Any() == false 
                        || observations.First().SystemTime > systemTime
                        || systemTime > observations.Last().SystemTime)
                    {
                        return new DensityObservation(systemTime, Density.Invalid);
                    }
                    
                    // The range check above guarantees at least one reading and a time inside the
                    // recorded range before the index is looked up.
                    var index = GetNext(systemTime, observations);
                    var current = observations.ElementAt(index);

                    // if the observations exactly matches the system time then just return it
                    if (current.SystemTime == systemTime)
                    {
                        return current;
                    }

                    // get the previous observation to interpolate between values
                    var previous = GetPrevious(index, observations);
                    if (previous is null)
                    {
                        // With no earlier reading there is nothing to blend with, so the later
                        // reading is returned unchanged.
                        return current;
                    }

                    // r is the fraction of the gap between the two readings that has passed at
                    // systemTime.
                    var r = Ratio(systemTime, previous, current);

                    // interpolate the density observation value, store as a typed value in kilograms per cubic metre
                    var rate_gap = current.Density.KilogramsPerCubicMetre - previous.Density.KilogramsPerCubicMetre;
                    Density rate = previous.Density + Density.FromKilogramsPerCubicMetre(rate_gap * r);

                    return new DensityObservation(
                        systemTime,
                        rate);
                });
            }
        }

        /// <summary>
        /// Gets the Observation Formatter for the density, configured according to the queryItem.
        /// </summary>
        protected override ObservationFormatter<DensityObservation> ObservationFormatter
        {
            get
            {
                return CreateFormatter(this.Units, this.Format);
            }
        }

        /// <summary>
        /// Creates an observation formatter for the density, configured according to the provided unit and format.
        /// </summary>
        /// <param name="unit">The density unit.</param>
        /// <param name="itemFormat">The format of the output value.</param>
        /// <returns>An ObservationFormatter conforming to the unit of measure and format.
        /// </returns>
        public static ObservationFormatter<DensityObservation> CreateFormatter(Unit unit, string itemFormat)
        {
            return new ObservationFormatter<DensityObservation>(obs =>
                {
                    var density = obs.Density;
                    // Each value is converted to the selected unit before formatting, so the
                    // number printed matches the unit symbol.
                    density = density.ToUnitType(unit);
                    return density.ToString(itemFormat);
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
