/*
 * Reads a time span from the data provider and writes its total seconds as text in the chosen
 * numeric format. The invariant culture keeps the decimal point a dot, and a missing value gives
 * an empty string.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Formats a time span as its total seconds with a numeric format (F1 gives 90.5 s as "90.5").
    /// </summary>
    public class TimeSpanFormatter : DataFormatter
    {
        public const string DefaultFormat = "F1";

        public static string[] FormatOptions = { "F0", "F1", "F2", "F3" };

        public TimeSpanFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            Format = DefaultFormat;
        }

        public TimeSpanFormatter(XElement xElement) : base(xElement)
        {
        }

        public TimeSpan? Value => (TimeSpan?)DataProvider.GetValue(MaxAge);

        public override string ToFormattedString(string delimiter)
        {
            var value = Value;
            if (value == null)
                return string.Empty;

            // TotalSeconds keeps the fraction, so 2 minutes 3.25 seconds with F2 gives "123.25".
            return value.Value.TotalSeconds.ToString(Format, CultureInfo.InvariantCulture);
        }
    }
}
