using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Returns angular acceleration.
    /// </summary>
    public class AngularAccelerationFormatter : DataFormatter
    {
        /// <summary>
        /// The default format.
        /// </summary>
        public const string DefaultFormat = "0.000";

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        public AngularAccelerationFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            // These defaults apply only to formatters built from a live property. Loading from XML
            // takes Units from the saved element instead.
            Format = DefaultFormat;
            Units = AngularAccelerationUnit.DEG_PER_S2;
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        public AngularAccelerationFormatter(XElement xElement) : base(xElement)
        {
            // No fallback is given, so a saved element without "Units" does not get
            // DegreesPerSecondSquared back from this constructor.
            Units = xElement.GetElementValue<AngularAccelerationUnit>("Units");
        }

        /// <inheritdoc/>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // The unit is saved as its enum text under "Units", matching the read in the XML
            // constructor.
            element.Add(new XElement("Units", Units));
            return element;
        }

        /// <summary>
        /// The current angular acceleration.
        /// </summary>
        public AngularAcceleration Value => (AngularAcceleration)(DataProvider.GetValue(MaxAge) ?? AngularAcceleration.Invalid);

        /// <summary>
        /// The units to use.
        /// </summary>
        /// <remarks>
        /// Defaults to <see cref="AngularAccelerationUnit.DEG_PER_S2"/>.
        /// </remarks>
        public AngularAccelerationUnit Units { get; set; }

        /// <inheritdoc/>
        public override string ToFormattedString(string delimiter)
        {
            // A missing reading maps to AngularAcceleration.Invalid, so an empty string is
            // returned instead of a number.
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
