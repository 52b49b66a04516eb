using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Writes a text value as it is; a missing value gives an empty field.
    /// </summary>
    public class StringFormatter : DataFormatter
    {
        public StringFormatter(IDataProvider dataProvider) : base(dataProvider)
        {
            Format = string.Empty;
        }

        public StringFormatter(XElement xElement) : base(xElement)
        {
        }

        public string Value => DataProvider.GetValue(MaxAge) as string;

        public override string ToFormattedString(string delimiter)
        {
            return Value ?? string.Empty;
        }
    }
}
