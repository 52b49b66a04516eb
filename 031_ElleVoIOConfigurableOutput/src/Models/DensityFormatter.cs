using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Returns density.
    /// </summary>
    public class DensityFormatter : DataFormatter
    {
               /// <summary>
        /// The default format.
        /// </summary>
        public const string DefaultFormat = "0.000";
        
        /// <summary>
        /// The available format options.
        /// </summary>
        public static string[] FormatOptions = { 
            "0", "0.0", "0.00", "0.000", 
            "u", "0 u", "0.0 u", "0.00 u", "0.000 u",
            "#,##0 u", "#,##0.0 u", "#,##0.00 u", "#,##0.000 u",
            "#.##0 u", "#.##0,0 u", "#.##0,00 u", "#.##0,000 u", 
            "#,##0", "#,##0.0", "#,##0.00", "#,##0.000",
            "#.##0", "#.##0,0", "#.##0,00", "#.##0,000" };
        
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        public DensityFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            // The unit default is taken from the display preferences when the formatter is created
            // and is fixed from then on.
            Format = DefaultFormat;
            Units = DensityPreferences.DisplayDensityUoM;
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        public DensityFormatter(XElement xElement) : base(xElement)
        {
            // A saved element without "Units" does not fall back to the preference unit here.
            Units = xElement.GetElementValue<DensityUnit>("Units");
        }

        /// <inheritdoc/>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // The unit is saved as enum text under "Units", matching the XML constructor.
            element.Add(new XElement("Units", Units));
            return element;
        }

        /// <summary>
        /// The current density.
        /// </summary>
        public Density Value => (Density)(DataProvider.GetValue(MaxAge) ?? Density.Invalid);

        /// <summary>
        /// The units to use.
        /// </summary>
        /// <remarks>
        /// Defaults to <see cref="DensityPreferences.DisplayDensityUoM"/>.
        /// </remarks>
        public DensityUnit Units { get; set; }

        /// <inheritdoc/>
        public override string ToFormattedString(string delimiter)
        {
            var density = Value;
            // A missing reading maps to Density.Invalid, so the field is written empty.
            if (!density.IsValid)
                return string.Empty;

            density = Value;
            // The unit is converted before formatting, so the chosen Format applies to the value
            // in Units.
            density = density.ToUnitType(Units);
            return density.ToString(Format);
        }
    }
}
