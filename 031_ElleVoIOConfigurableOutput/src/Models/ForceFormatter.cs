using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Returns force.
    /// </summary>
    public class ForceFormatter : DataFormatter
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
        public ForceFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            // The unit default is copied from the display preferences at creation, so later
            // preference changes leave this formatter as it is.
            Format = DefaultFormat;
            Units = ForcePreferences.DisplayForceUoM;
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        public ForceFormatter(XElement xElement) : base(xElement)
        {
            // No fallback is passed, so the preference unit is not restored when "Units" is absent
            // from the saved element.
            Units = xElement.GetElementValue<ForceUnit>("Units");
        }

        /// <inheritdoc/>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // The unit is saved as enum text under "Units", the name read back on load.
            element.Add(new XElement("Units", Units));
            return element;
        }

        /// <summary>
        /// The current force.
        /// </summary>
        public Force Value => (Force)(DataProvider.GetValue(MaxAge) ?? Force.Invalid);

        /// <summary>
        /// The units to use.
        /// </summary>
        /// <remarks>
        /// Defaults to <see cref="ForcePreferences.DisplayForceUoM"/>.
        /// </remarks>
        public ForceUnit Units { get; set; }

        /// <inheritdoc/>
        public override string ToFormattedString(string delimiter)
        {
            var force = Value;
            // A missing reading becomes Force.Invalid and yields an empty field.
            if (!force.IsValid)
                return string.Empty;

            force = Value;
            // The unit is converted before formatting, so Format's decimals refer to the value in
            // Units.
            force = force.ToUnitType(Units);
            return force.ToString(Format);
        }
    }
}
