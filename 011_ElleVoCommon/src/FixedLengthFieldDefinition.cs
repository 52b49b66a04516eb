/*
 * Holds one column of a fixed-width line: FieldSize characters are cut out starting at index
 * FieldStart and parsed by a string field. UpdateField builds that field from FieldType, UnitName,
 * Multiplier and CultureInfo, and each constructor calls it at its end. Start and size are saved
 * as XML attributes and read back with a default of 0.
 */
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common
{
    public sealed class FixedLengthFieldDefinition : FieldDefinition
    {
        /// <summary>
        /// Position and width come across only from another fixed-length definition; any other kind
        /// starts at 0 and 0. Field is then rebuilt from the copied settings.
        /// </summary>
        internal FixedLengthFieldDefinition(FieldDefinition other) : base(other)
        {
            // FixedLengthFieldSettings specific values
            if (other is FixedLengthFieldDefinition)
            {
                this.FieldSize = (other as FixedLengthFieldDefinition).FieldSize;
                this.FieldStart = (other as FixedLengthFieldDefinition).FieldStart;
            }
            else
            {
                FieldStart = 0;
                FieldSize = 0;
            }

            UpdateField();
        }

        public FixedLengthFieldDefinition(FieldType type)
        {
            this.FieldType = type;
            UpdateField();
        }

        public FixedLengthFieldDefinition(XElement element) : base(element)
        {
            // Missing attributes give 0 and 0, so SetFieldString would pass an empty string until
            // they are set.
            FieldStart = element.GetAttributeValue("FieldStart", 0);
            FieldSize = element.GetAttributeValue("FieldSize", 0);
            // Rebuilt after loading so Field reflects the type, unit and culture read by the base
            // constructor.
            UpdateField();
        }

        public override XElement ToXElement(XName xName)
        {
            var element = base.ToXElement(xName);
            element.Add(new XAttribute("FieldStart", FieldStart));
            element.Add(new XAttribute("FieldSize", FieldSize));
            return element;
        }

        public override bool IsValid => Field.IsValid;

        public int FieldStart { get; set; }

        public int FieldSize { get; set; }

        public void SetFieldString(string line)
        {
            // Example: FieldStart 5, FieldSize 3 and line "ABCDE123XY" give "123". Substring
            // throws ArgumentOutOfRangeException when the line is shorter than FieldStart plus
            // FieldSize.
            var enter = line.Substring(FieldStart, FieldSize);
            Field.SetString(enter);
            // Value holds the parsed result of the latest slice.
            Value = Field.GetObjectValue();
        }

        public override void UpdateField()
        {
            Field = FieldFactory.CreateStringField(FieldType, UnitName, Multiplier, CultureInfo);
        }
    }
}
