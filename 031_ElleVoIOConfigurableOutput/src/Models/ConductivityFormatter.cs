using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Returns conductivity.
    /// </summary>
    public class ConductivityFormatter : DataFormatter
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
        public ConductivityFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            // The default unit comes from the display preferences at creation time, so later
            // preference changes do not alter an existing formatter.
            Format = DefaultFormat;
            Units = ConductivityPreferences.DisplayConductivityUoM;
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        public ConductivityFormatter(XElement xElement) : base(xElement)
        {
            // No fallback is given, so the preference default is not applied when the saved
            // element lacks "Units".
            Units = xElement.GetElementValue<ConductivityUnit>("Units");
        }

        /// <inheritdoc/>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // The unit is saved as enum text under "Units", the name the XML constructor reads.
            element.Add(new XElement("Units", Units));
            return element;
        }

        /// <summary>
        /// The current conductivity.
        /// </summary>
        public Conductivity Value => (Conductivity)(DataProvider.GetValue(MaxAge) ?? Conductivity.Invalid);

        /// <summary>
        /// The units to use.
        /// </summary>
        /// <remarks>
        /// Defaults to <see cref="ConductivityPreferences.DisplayConductivityUoM"/>.
        /// </remarks>
        public ConductivityUnit Units { get; set; }

        /// <inheritdoc/>
        public override string ToFormattedString(string delimiter)
        {
            var conductivity = Value;
            // An unavailable reading becomes Conductivity.Invalid and produces an empty field.
            if (!conductivity.IsValid)
                return string.Empty;

            conductivity = Value;
            // The unit is converted first so that Format applies to the number in the chosen unit.
            // For example, "0.000" gives three decimals in that unit.
            conductivity = conductivity.ToUnitType(Units);
            return conductivity.ToString(Format);
        }
    }
}
