/*
 * Holds one value read from raw register bytes. The data field is built from type, unit,
 * byte-order flag, value data type, multiplier and culture, and SetFieldData hands it the bytes
 * and caches the parsed object in Value. The field captures IsBigEndian and ValueType when it is
 * created, so changing either one needs UpdateField before the next SetFieldData.
 */
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common
{
    public sealed class ModbusFieldDefinition : FieldDefinition
    {
        public ModbusFieldDefinition(FieldType type)
        {
            FieldType = type;
            // New definitions start with IsBigEndian false and Int16 values.
            IsBigEndian = false;
            ValueType = ValueDataType.Int16;
            UpdateField();
        }

        /// <summary>
        /// Only another Modbus definition can be copied, and its byte order and value type carry
        /// over.
        /// </summary>
        public ModbusFieldDefinition(ModbusFieldDefinition other) : base(other)
        {
            IsBigEndian = other.IsBigEndian;
            ValueType = other.ValueType;
            UpdateField();
        }

        public ModbusFieldDefinition(XElement element) : base(element)
        {
            IsBigEndian = element.GetAttributeValue("IsBigEndian", false);
            // Missing attributes fall back to the same defaults as the FieldType constructor.
            ValueType = element.GetAttributeValue("ValueType", ValueDataType.Int16);
            UpdateField();
        }

        public override XElement ToXElement(XName xName)
        {
            var element = base.ToXElement(xName);
            element.Add(new XAttribute("IsBigEndian", IsBigEndian));
            element.Add(new XAttribute("ValueType", ValueType));
            return element;
        }

        public override bool IsValid => Field.IsValid;

        public bool IsBigEndian { get; set; }

        public ValueDataType ValueType { get; set; }

        /// <summary>
        /// The bytes pass through unchanged; the Field decides how they are decoded.
        /// </summary>
        public void SetFieldData(byte[] data)
        {
            Field.SetData(data);
            Value = Field.GetObjectValue();
        }

        public override void UpdateField()
        {
            Field = FieldFactory.CreateDataField(FieldType, UnitName, IsBigEndian, ValueType, Multiplier, CultureInfo);
        }
    }
}
