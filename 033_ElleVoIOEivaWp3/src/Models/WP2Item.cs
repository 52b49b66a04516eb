/*
 * Parses one semicolon-separated line of a WP2 waypoint file into typed properties. Create splits
 * the line and assigns each column by its position, and the Fields enum names those positions.
 * Numeric columns are parsed with the invariant culture, except TitleFormat. Any parse error
 * discards the whole line by returning null instead of throwing, so callers must check the result.
 * Columns past the last known one are ignored, and missing trailing columns leave properties at
 * their defaults, with the three ring values null.
 */
using System;
using System.Globalization;

namespace ElleVo.IO.Eiva.Wp3.Models
{
    /// <summary>
    /// Appendix A: WP2 File Format Specifications
    /// </summary>
    internal class WP2Item
    {
        /// <summary>
        /// Member order is column order: each member's implicit value, from Name 0 through LineType
        /// 18, is the column index it reads. Inserting or reordering members therefore shifts which
        /// column fills which property.
        /// </summary>
        private enum Fields
        {
            Name,
            Easting,
            Northing,
            Altitude,
            FgColor,
            BgColor,
            TextColor,
            FontName,
            FontSize,
            Symbol,
            SymbolFont,
            SymbolFontSize,
            Note,
            TitleFormat,
            Radius,       // in m
            ExtraCircles,
            RadiusInc,
            State,
            LineType,
        }

        /// <summary>
        /// Walks every split column and dispatches on its index. Example: "\"Buoy\";100.5;200;12"
        /// gives Name Buoy, Easting 100.5, Northing 200 and Altitude 12. It leaves Radius,
        /// ExtraCircles and RadiusInc null because their columns are absent. A null line or any
        /// malformed number makes the method return null.
        /// </summary>
        public static WP2Item Create(string line)
        {
            try
            {
                var item = new WP2Item();

                var data = line.Split(';');

                for (int i = 0; i < data.Length; ++i)
                {
                    switch (i)
                    {
                        case (int)Fields.Name:
                            // Trim runs before the quotes are removed, so spaces inside the quotes
                            // survive: a column of ` " A " ` becomes ` A `.
                            item.Name = data[i].Trim().Replace("\"","");
                            break;
                        case (int)Fields.Easting:
                            // Coordinates are parsed with the invariant culture, so the file uses
                            // a dot as decimal separator.
                            item.Easting = double.Parse(data[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case (int)Fields.Northing:
                            item.Northing = double.Parse(data[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case (int)Fields.Altitude:
                            item.Altitude = double.Parse(data[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case (int)Fields.FgColor:
                            item.FgColor = data[i].Trim();
                            break;
                        case (int)Fields.BgColor:
                            item.BgColor = data[i].Trim();
                            break;
                        case (int)Fields.TextColor:
                            item.TextColor = data[i].Trim();
                            break;
                        case (int)Fields.FontName:
                            item.FontName = data[i].Trim();
                            break;
                        case (int)Fields.FontSize:
                            item.FontSize = float.Parse(data[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case (int)Fields.Symbol:
                            item.Symbol = data[i].Trim();
                            break;
                        case (int)Fields.SymbolFont:
                            item.SymbolFont = data[i].Trim();
                            break;
                        case (int)Fields.SymbolFontSize:
                            item.SymbolFontSize = float.Parse(data[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case (int)Fields.Note:
                            item.Note = data[i].Trim();
                            break;
                        case (int)Fields.TitleFormat:
                            // Unlike the other numeric columns, this uses int.Parse with the
                            // current culture and accepts only whole numbers, so "1.0" fails the
                            // whole line.
                            item.TitleFormat = int.Parse(data[i].Trim());
                            break;
                        case (int)Fields.Radius:
                            // The ring columns are nullable only to mark absence. An empty but
                            // present column makes float.Parse throw, so the line yields null
                            // rather than a null Radius.
                            item.Radius = float.Parse(data[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case (int)Fields.ExtraCircles:
                            // Kept as a float count; ToRingSet truncates it, so 2.7 means two
                            // extra circles.
                            item.ExtraCircles = float.Parse(data[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case (int)Fields.RadiusInc:
                            item.RadiusInc = float.Parse(data[i].Trim(), CultureInfo.InvariantCulture);
                            break;
                        case (int)Fields.State:
                            item.State = data[i].Trim();
                            break;
                        case (int)Fields.LineType:
                            item.LineType = data[i].Trim();
                            break;
                    }
                }

                return item;
            }
            catch (Exception)
            {
                // The exception is discarded, so the caller sees only null and cannot tell which
                // column failed.
                return null;
            }
        }

        /// <summary>
        /// Name of object
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Easting in metres
        /// </summary>
        public double Easting { get; set; }

        /// <summary>
        /// Northing in metres
        /// </summary>
        public double Northing { get; set; }

        /// <summary>
        /// Depth. 
        /// </summary>
        public double Altitude { get; set; }

        /// <summary>
        /// Foreground color 
        /// </summary>
        public string FgColor { get; set; }

        /// <summary>
        /// Background color
        /// </summary>
        public string BgColor { get; set; }

        /// <summary>
        /// Text color
        /// </summary>
        public string TextColor { get; set; }

        /// <summary>
        /// Primary text font name 
        /// </summary>
        public string FontName { get; set; }

        /// <summary>
        /// Primary text font size (in points)
        /// </summary>
        public float FontSize { get; set; }

        /// <summary>
        /// Symbol index
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// Symbol text font name 
        /// </summary>
        public string SymbolFont { get; set; }

        /// <summary>
        /// Symbol text font size (in points)
        /// </summary>
        public float SymbolFontSize { get; set; }

        /// <summary>
        /// Note
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// Title format
        /// </summary>
        public int TitleFormat { get; set; }

        /// <summary>
        /// In meters
        /// </summary>
        public float? Radius { get; set; }

        /// <summary>
        /// Outer circle numbers.
        /// </summary>
        public float? ExtraCircles { get; set; }

        /// <summary>
        /// Outer circle radius in meters
        /// </summary>
        public float? RadiusInc { get; set; }

        /// <summary>
        /// "Hidden" or "Visible" 
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// Line type
        /// </summary>
        public string LineType { get; set; }

    }
}
