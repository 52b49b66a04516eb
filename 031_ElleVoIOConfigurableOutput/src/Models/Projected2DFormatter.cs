/*
 * Turns a grid position from a data provider into one or two output fields. Each call reads the
 * position within MaxAge, converts northing and easting to the fixed Projected2D length unit,
 * formats and aligns each part separately, then joins them in NorthEastOrder with the delimiter
 * the output string passes in. An invalid or missing position gives a single empty text, whatever
 * the order. EastingFormat, EastingAlignment and NorthEastOrder are saved alongside the base
 * settings.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Formats a grid position: the northing with Format and Alignment, the easting with
    /// EastingFormat and EastingAlignment, in the order NorthEastOrder gives, joined by the
    /// delimiter.
    /// </summary>
    public class Projected2DFormatter : DataFormatter
    {
        public const string DefaultFormat = "N0.00 u";
        public const string DefaultEastingFormat = "E0.00 u";

        public static string[] FormatOptions =
        {
            "0.00", "0.000", "0.00 u", "0.000 u",
            "N0.00", "N0.000", "N0.00 u", "N0.000 u",
            "E0.00", "E0.000", "E0.00 u", "E0.000 u"
        };

        public Projected2DFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            Format = DefaultFormat;
            EastingFormat = DefaultEastingFormat;
            NorthEastOrder = NorthEastOrder.NorthEast;
        }

        public Projected2DFormatter(XElement xElement) : base(xElement)
        {
            // Absent elements fall back: EastingFormat to its default, EastingAlignment to null,
            // NorthEastOrder to NorthEast.
            EastingFormat = (string)xElement.Element("EastingFormat") ?? DefaultEastingFormat;
            EastingAlignment = (int?)xElement.Element("EastingAlignment");
            NorthEastOrder = xElement.GetElementValue("NorthEastOrder", NorthEastOrder.NorthEast);
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XElement("EastingFormat", EastingFormat));
            // Written only when set, so a null alignment reads back as null.
            if (EastingAlignment.HasValue)
                element.Add(new XElement("EastingAlignment", EastingAlignment.Value));
            element.Add(new XElement("NorthEastOrder", NorthEastOrder));
            return element;
        }

        public Projected2D Value => (Projected2D)(DataProvider.GetValue(MaxAge) ?? Projected2D.Invalid);

        public string EastingFormat { get; set; }

        public int? EastingAlignment { get; set; }

        public NorthEastOrder NorthEastOrder { get; set; }

        public override string ToFormattedString(string delimiter)
        {
            var value = Value;
            if (!value.IsValid)
                return string.Empty;

            // Both parts use Length.Projected2DUnitOfMeasureCode, as there is no Units setting
            // here; the base Format and Alignment apply to the northing only.
            var north = WithAlignment(value.Northing.ToUnitType(Length.Projected2DUnitOfMeasureCode).ToString(Format), Alignment);
            var east = WithAlignment(value.Easting.ToUnitType(Length.Projected2DUnitOfMeasureCode).ToString(EastingFormat), EastingAlignment);

            // With delimiter "," NorthEast gives "north,east" and EastNorth gives "east,north";
            // North or East writes one part and no delimiter.
            switch (NorthEastOrder)
            {
                case NorthEastOrder.North:
                    return north;
                case NorthEastOrder.East:
                    return east;
                case NorthEastOrder.EastNorth:
                    return east + delimiter + north;
                default:
                    return north + delimiter + east;
            }
        }

        /// <summary>
        /// Each part carries its own alignment, so the whole is not aligned again.
        /// </summary>
        public override string ToAlignedString(string delimiter)
        {
            return ToFormattedString(delimiter);
        }
    }
}
