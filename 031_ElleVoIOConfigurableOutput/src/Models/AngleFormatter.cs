using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Returns angles.
    /// </summary>
    public class AngleFormatter : DataFormatter
    {
        /// <summary>
        /// The default format.
        /// </summary>
        public const string DefaultFormat = "d.dd";

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        public AngleFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            // Units is set before Format here. The XML constructor sets neither from these
            // defaults.
            Units = AngleUnit.Degrees;
            Format = DefaultFormat;
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        public AngleFormatter(XElement xElement) : base(xElement)
        {
            // The current Units is passed as the fallback. This constructor never assigns Units
            // before this line, so that fallback is the enum's default value, not Degrees.
            Units = xElement.GetElementValue("Units", Units);
        }

        /// <inheritdoc/>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // Units is written as its enum value text, which is what the XML constructor reads
            // back under the same "Units" name.
            element.Add(new XElement("Units", Units));
            return element;
        }

        /// <summary>
        /// The current angle.
        /// </summary>
        public Angle Value => (Angle)(DataProvider.GetValue(MaxAge) ?? Angle.Invalid);

        /// <summary>
        /// The units to use.
        /// </summary>
        /// <remarks>
        /// Defaults to <see cref="AngleUnit.Degrees"/>.
        /// </remarks>
        public AngleUnit Units { get; set; }

        /// <inheritdoc/>
        public override string ToFormattedString(string delimiter)
        {
            var angle = Value;
            // A missing reading becomes Angle.Invalid, so the field comes out empty instead of
            // throwing.
            if (!angle.IsValid)
                return string.Empty;

            angle = Value;
            // The unit is converted before formatting, so Format applies to the number in the
            // chosen unit.
            angle = angle.ToUnitType(Units);
            return angle.ToString(Format);
        }
    }
}
