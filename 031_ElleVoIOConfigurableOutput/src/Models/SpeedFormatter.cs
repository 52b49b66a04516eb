using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Formats a speed value in the chosen unit; an invalid or missing value gives an empty field.
    /// </summary>
    public class SpeedFormatter : DataFormatter
    {
        public const string DefaultFormat = "0.000";

        public static string[] FormatOptions = {
            "0", "0.0", "0.00", "0.000",
            "u", "0 u", "0.0 u", "0.00 u", "0.000 u",
            "#,##0 u", "#,##0.0 u", "#,##0.00 u", "#,##0.000 u",
            "#.##0 u", "#.##0,0 u", "#.##0,00 u", "#.##0,000 u",
            "#,##0", "#,##0.0", "#,##0.00", "#,##0.000",
            "#.##0", "#.##0,0", "#.##0,00", "#.##0,000" };

        /// <summary>
        /// Choices for Format; the one chosen is passed unchanged to ToString of the converted
        /// value.
        /// </summary>
        public SpeedFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            Format = DefaultFormat;
            // A new field starts in the display speed unit from SpeedPreferences, in effect at
            // creation time.
            Units = SpeedPreferences.DisplaySpeedUoM;
        }

        public SpeedFormatter(XElement xElement) : base(xElement)
        {
            Units = xElement.GetElementValue<SpeedUnit>("Units");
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
        public Speed Value => (Speed)(DataProvider.GetValue(MaxAge) ?? Speed.Invalid);

        public SpeedUnit Units { get; set; }

        public override string ToFormattedString(string delimiter)
        {
            var value = Value;
            if (!value.IsValid)
                return string.Empty;

            return value.ToUnitType(Units).ToString(Format);
        }
    }
}
