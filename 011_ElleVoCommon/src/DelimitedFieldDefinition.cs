/*
 * Holds one column of a delimited record: the value arrives already split out, its TrimStart
 * leading and TrimEnd trailing characters are cut off, and the rest is parsed by a string field.
 * UpdateField builds that field from FieldType, UnitName, Multiplier and CultureInfo. So after any
 * of these change, UpdateField must run again before SetFieldString. The trim counts are saved as
 * XML attributes by ToXElement and read back by the XElement constructor.
 */
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common
{
    public sealed class DelimitedFieldDefinition : FieldDefinition
    {
        /// <summary>
        /// Trim counts come across only when the source is itself delimited; any other kind of
        /// definition starts with zero trimming. Field is then rebuilt to match the copied
        /// settings.
        /// </summary>
        internal DelimitedFieldDefinition(FieldDefinition other) : base(other)
        {
            // DelimitedFieldSettings specific values
            if (other is DelimitedFieldDefinition)
            {
                this.TrimStart = (other as DelimitedFieldDefinition).TrimStart;
                this.TrimEnd = (other as DelimitedFieldDefinition).TrimEnd;
            }
            else
            {
                TrimStart = 0;
                TrimEnd = 0;
            }
          
            UpdateField();
        }

        public DelimitedFieldDefinition(FieldType type)
        {
            this.FieldType = type;
            UpdateField();
        }

        public DelimitedFieldDefinition(XElement element) : base(element)
        {
            // A missing attribute yields 0, which means no trimming.
            TrimStart = element.GetAttributeValue("TrimStart", 0);
            TrimEnd = element.GetAttributeValue("TrimEnd", 0);
        }

        public override XElement ToXElement(XName xName)
        {
            var element = base.ToXElement(xName);
            // The attribute names match those read by the XElement constructor, so a saved
            // definition loads back with the same trim counts.
            element.Add(new XAttribute("TrimStart", TrimStart));
            element.Add(new XAttribute("TrimEnd", TrimEnd));

            return element;
        }

        public override bool IsValid => Field.IsValid;

        public int TrimStart { get; set; }

        public int TrimEnd { get; set; }

        /// <summary>
        /// Example: TrimStart 2, TrimEnd 1 and value "ab123c" give "123c" and then "123". A value
        /// shorter than a count is left untrimmed on that side, and a length equal to it becomes
        /// "".
        /// </summary>
        public void SetFieldString(string value)
        {
            if (TrimStart > 0 && value.Length >= TrimStart)
            {
                value = value.Substring(TrimStart);
            }

            if (TrimEnd > 0 && value.Length >= TrimEnd)
            {
                value = value.Substring(0, value.Length - TrimEnd);
            }

            Field.SetString(value);
            // Value caches the parsed object, so read it only after this call.
            Value = Field.GetObjectValue();
        }

        public override void UpdateField()
        {
            Field = FieldFactory.CreateStringField(FieldType, UnitName, Multiplier, CultureInfo);
        }
    }
}
