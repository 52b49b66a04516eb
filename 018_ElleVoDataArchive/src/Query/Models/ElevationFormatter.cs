using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// Elevation Format
    /// </summary>
    public class ElevationFormatter : BasicUnitFormatter<ElevationObservation, ElevationObs>
    {
        /// <summary>
        /// Elevation uses its own display format, distinct from the distance default.
        /// </summary>
        private static readonly string DefaultFormat = Length.DisplayElevationValueFormat;

        /// <summary>
        /// Initializes a new instance of the <see cref="ElevationFormatter"/> class.
        /// </summary>
        /// <param name="provider">Query data source provider</param>
        /// <param name="headerIsFullpath">if set to true then var name will use the full path</param>
        public ElevationFormatter(QueryDataSourceProvider<ElevationObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
            Format = DefaultFormat;
        }

        /// <summary>
        /// The unit is restored from the symbol if present, otherwise from the numeric code; the
        /// depth flag is read from an attribute and defaults to false when absent.
        /// </summary>
        public ElevationFormatter(XElement element)
            : base(element)
        {
            string symbol = element.GetElementValue<string>("UnitSymbol");
            if (symbol != null)
            {
                Units = LengthUnits.GetUnit(LengthUnits.ParseLengthUnit(symbol));
            }
            else
            {
                var code = (int?)element.Element("UoMCode");
                if (code.HasValue)
                {
                    Units = LengthUnits.ToUnit((LengthUoMCode)code.Value);
                }
            }

            OutputDepth = element.GetAttributeValue<bool>("OutputDepth", false);
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = base.ToXElement(name);
            // Saved as an attribute so the element constructor can read it back into the depth
            // flag.
            element.Add(new XAttribute("OutputDepth", OutputDepth));
            return element;
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not the format will output height or depth (negated elevation)
        /// </summary>
        /// <value><c>true</c> if output depth; otherwise, <c>false</c>.</value>
        public bool OutputDepth { get; set; }

        /// <summary>
        /// Gets the formatter display name
        /// </summary>
        /// <value>Display name</value>
        public override string DisplayName => Strings.ElevationFormatter;

        /// <summary>
        /// Gets the formatter property type
        /// </summary>
        /// <value>Type of the property</value>
        public override Type PropertyType => typeof(Length);

        /// <summary>
        /// Linearly interpolates the values based upon the time
        /// </summary>
        /// <param name="systemTime">Time the functions looks forward and back from</param>
        /// <param name="observations">Observations to linearly interpolate, should be sorted by time</param>
        /// <returns>Interpolated value</returns>
        public static ElevationObservation Interpolate(TimeSpan systemTime, IList<ElevationObservation> observations)
        {
            // Expects observations sorted by time; times outside their range give an invalid
            // length.
            if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
            {
                return new ElevationObservation(systemTime, Length.Invalid);
            }

            var next = GetNext(systemTime, observations);
            var obsNext = observations.ElementAt(next);
            if (obsNext.SystemTime == systemTime)
            {
                return obsNext;
            }

            var prev = GetPrevious(next, observations);
            if (prev != null)
            {
                // Linear blend by time, e.g. 10 m at 0 s and 20 m at 10 s gives 15 m at 5 s.
                return prev.Lerp(obsNext, systemTime);
            }

            return obsNext;
        }

        /// <summary>
        /// Gets the interpolator for observations
        /// </summary>
        /// <returns>Observation interpolation method</returns>
        protected override ObservationInterpolation<ElevationObservation> Interpolator => new ObservationInterpolation<ElevationObservation>(Interpolate);

        /// <summary>
        /// Gets the specific config for a Formatter
        /// </summary>
        /// <returns>Updated FormattableItem with OutputDepth setting</returns>
        public override FormatterConfig GetConfig()
        {
            FormatterConfig config = base.GetConfig();
            // Depth is carried in the configuration as a multiplier of -1 and height as 1; this
            // assumes the base configuration has at least one item.
            config.Items.First().Multiplier = OutputDepth ? -1 : 1;

            return config;
        }

        /// <summary>
        /// Updates the formatter based upon a FormatterConfig
        /// </summary>
        /// <param name="formatterConfig">Configuration to set the formatter with</param>
        public override void UpdateConfig(FormatterConfig formatterConfig)
        {
            base.UpdateConfig(formatterConfig);

            FormattableItem item = formatterConfig.Items.FirstOrDefault();
            if (item != null)
            {
                // Any negative multiplier selects depth; the flag is left unchanged when the
                // configuration has no items.
                OutputDepth = item.Multiplier < 0;
            }
        }

        /// <summary>
        /// Gets the unit based upon the code
        /// </summary>
        /// <param name="code">Code to get the units from</param>
        /// <returns>Units for the code (null if code not found)</returns>
        protected override Unit GetUnit(int? code) => LengthUnits.Units.FirstOrDefault(s => s.Code == code);

        /// <summary>
        /// Gets the observation formatter using the elevation units and itemFormat for string output
        /// </summary>
        /// <returns>Observation Formatter</returns>
        protected override ObservationFormatter<ElevationObservation> ObservationFormatter => CreateFormatter(Units, Format, OutputDepth ? -1 : 1);

        /// <summary>
        /// Creates the observation formatter using the elevation units and itemFormat for string output
        /// </summary>
        /// <param name="unit">Elevation units to convert to</param>
        /// <param name="format">Elevation output format</param>
        /// <param name="multiplier">Multiplied applied to elevation to either get height or depth</param>
        /// <returns>Observation formatter</returns>
        public static ObservationFormatter<ElevationObservation> CreateFormatter(Unit unit, string format, double multiplier)
        {
            return new ObservationFormatter<ElevationObservation>(obs =>
            {
                var d = obs.Elevation;
                // The unit conversion happens before negation; the order gives the same value
                // either way but keeps the sign step last.
                d = d.ToUnitType(unit);
                // A multiplier of -1 turns an elevation of 12.5 m into a depth of -12.5 shown as
                // written, e.g. 12.5 m above datum prints as -12.5.
                d = d.Multiply(multiplier);

                return d.ToString(format);
            });
        }
    }
}
