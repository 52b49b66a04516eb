/*
 * Holds the Modbus slave settings: slave id, word order and the override-inactive-station flag. It
 * copies them, compares them field by field, and round-trips them through XML child elements. It
 * also lists each word order with a label.
 */
using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.IO.Modbus.Models
{
    internal class ModbusSlaveConfig : IEquatable<ModbusSlaveConfig>
    {
        /// <summary>
        /// Pairs each word order with its label, in declaration order.
        /// </summary>
        public static IEnumerable<Tuple<ModbusEndianWordOrder, string>> ModbusEndianWordOrderOptions
        {
            get
            {
                yield return Tuple.Create(ModbusEndianWordOrder.BigEndian, "Big Endian");
                yield return Tuple.Create(ModbusEndianWordOrder.LittleEndian, "Little Endian");
            }
        }

        /// <summary>
        /// The defaults are slave id 1, big-endian word order, and no override.
        /// </summary>
        public ModbusSlaveConfig()
        {
            SlaveId = 1;
            WordOrder = ModbusEndianWordOrder.BigEndian;
            OverrideInactiveStation = false;
        }

        public ModbusSlaveConfig(ModbusSlaveConfig other)
        {
            SlaveId = other.SlaveId;
            WordOrder = other.WordOrder;
            OverrideInactiveStation = other.OverrideInactiveStation;
        }

        public int SlaveId { get; set; }
        public ModbusEndianWordOrder WordOrder { get; set; }
        public bool OverrideInactiveStation { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("SlaveId", SlaveId),
                new XElement("WordOrder", WordOrder),
                new XElement("OverrideInactiveStation", OverrideInactiveStation));
        }

        public void FromXElement(XElement element)
        {
            if (element is null)
            {
                return;
            }

            // Each field keeps its current value when its element is missing.
            SlaveId = (int?)element.Element("SlaveId") ?? SlaveId;
            WordOrder = element.GetElementValue("WordOrder", WordOrder);
            OverrideInactiveStation = (bool?)element.Element("OverrideInactiveStation") ?? OverrideInactiveStation;
        }

        /// <summary>
        /// Equal when all three settings match.
        /// </summary>
        public bool Equals(ModbusSlaveConfig other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return SlaveId == other.SlaveId &&
                   WordOrder == other.WordOrder &&
                   this.OverrideInactiveStation == other.OverrideInactiveStation;
        }
    }
}
