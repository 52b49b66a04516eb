using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Returns magnetic field.
    /// </summary>
    public class MagneticFieldFormatter : DataFormatter
    {
        /// <summary>
        /// The default format.
        /// </summary>
        public const string DefaultFormat = "0.000";

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        public MagneticFieldFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            Format = DefaultFormat;
            Units = MagneticFieldUnit.MicroTesla;
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        public MagneticFieldFormatter(XElement xElement) : base(xElement)
        {
            // No fallback is passed here, so a missing "Units" element is left to the helper's own
            // handling. The constructor defaults are not reapplied.
            Units = xElement.GetElementValue<MagneticFieldUnit>("Units");
        }

        /// <inheritdoc/>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // This is stored under the same element name the XML constructor reads, so Units
            // survives a save and load.
            element.Add(new XElement("Units", Units));
            return element;
        }

        /// <summary>
        /// The current magnetic field.
        /// </summary>
        public MagneticField Value => (MagneticField)(DataProvider.GetValue(MaxAge) ?? MagneticField.Invalid);

        /// <summary>
        /// The units to use.
        /// </summary>
        /// <remarks>
        /// Defaults to <see cref="MagneticFieldUnit.MicroTesla"/>.
        /// </remarks>
        public MagneticFieldUnit Units { get; set; }

        /// <inheritdoc/>
        public override string ToFormattedString(string delimiter)
        {
            // An unavailable reading becomes MagneticField.Invalid and yields an empty field. Each
            // use of Value asks the provider again.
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
