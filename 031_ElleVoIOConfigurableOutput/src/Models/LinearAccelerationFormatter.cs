using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Returns linear acceleration.
    /// </summary>
    public class LinearAccelerationFormatter : DataFormatter
    {
        /// <summary>
        /// The default format.
        /// </summary>
        public const string DefaultFormat = "0.000";

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        public LinearAccelerationFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            // These defaults apply only when built from a live property. The XML constructor takes
            // Units from the saved element.
            Format = DefaultFormat;
            Units = LinearAccelerationUnit.MetersPerSecondSquared;
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        public LinearAccelerationFormatter(XElement xElement) : base(xElement)
        {
            // No fallback is given, so MetersPerSecondSquared is not reapplied when "Units" is
            // missing.
            Units = xElement.GetElementValue<LinearAccelerationUnit>("Units");
        }

        /// <inheritdoc/>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // The unit is saved as enum text under "Units", matching the read in the XML
            // constructor.
            element.Add(new XElement("Units", Units));
            return element;
        }

        /// <summary>
        /// The current linear acceleration.
        /// </summary>
        public LinearAcceleration Value => (LinearAcceleration)(DataProvider.GetValue(MaxAge) ?? LinearAcceleration.Invalid);

        /// <summary>
        /// The units to use.
        /// </summary>
        /// <remarks>
        /// Defaults to <see cref="LinearAccelerationUnit.MetersPerSecondSquared"/>.
        /// </remarks>
        public LinearAccelerationUnit Units { get; set; }

        /// <inheritdoc/>
        public override string ToFormattedString(string delimiter)
        {
            // A missing reading becomes LinearAcceleration.Invalid and returns an empty string.
            if (!Value.IsInvalid)
                return Value.ToUnitType(Units).ToString(Format);
            else
                return string.Empty;
        }

        /// <summary>
        /// The available format options.
        /// </summary>
        public static string[] FormatOptions = {
            "0",
            "0.0",
            "0.00",
            "0.000",
            "0.0000",
            "0.00000",
            "0.000000",
            "u",
            "0 u",
            "0.0 u",
            "0.00 u",
            "0.000 u",
            "0.0000 u",
            "0.00000 u",
        };
    }
}
