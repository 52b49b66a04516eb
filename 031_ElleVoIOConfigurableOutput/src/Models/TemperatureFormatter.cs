/*
 * Turns the temperature held by a data provider into the text of one output field. Each
 * ToFormattedString call reads the value within MaxAge, converts it to Units and formats it with
 * Format. ToXElement appends Units to the base element, and the XML constructor reads it back.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Formats a temperature value in the chosen unit; an invalid or missing value gives an empty field.
    /// </summary>
    public class TemperatureFormatter : DataFormatter
    {
        public const string DefaultFormat = "0.000";

        public static string[] FormatOptions = {
            "0", "0.0", "0.00", "0.000",
            "u", "0 u", "0.0 u", "0.00 u", "0.000 u",
            "#,##0 u", "#,##0.0 u", "#,##0.00 u", "#,##0.000 u",
            "#.##0 u", "#.##0,0 u", "#.##0,00 u", "#.##0,000 u",
            "#,##0", "#,##0.0", "#,##0.00", "#,##0.000",
            "#.##0", "#.##0,0", "#.##0,00", "#.##0,000" };

        public TemperatureFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            Format = DefaultFormat;
            // Unlike the pressure and speed formatters, a new field starts in a fixed unit rather
            // than a display preference.
            Units = TemperatureUnit.DEGC;
        }

        public TemperatureFormatter(XElement xElement) : base(xElement)
        {
            Units = xElement.GetElementValue<TemperatureUnit>("Units");
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XElement("Units", Units));
            return element;
        }

        /// <summary>
        /// A null from the provider (no value, or one older than MaxAge) becomes Invalid, which
        /// ToFormattedString turns into an empty field.
        /// </summary>
        public Temperature Value => (Temperature)(DataProvider.GetValue(MaxAge) ?? Temperature.Invalid);

        public TemperatureUnit Units { get; set; }

        public override string ToFormattedString(string delimiter)
        {
            var value = Value;
            if (!value.IsValid)
                return string.Empty;

            return value.ToUnitType(Units).ToString(Format);
        }
    }
}
