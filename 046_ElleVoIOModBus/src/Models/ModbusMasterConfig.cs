/*
 * Holds a Modbus master's connection settings. Defaults are slave 1, big-endian word order, no
 * inactive-station override and a one-second poll interval. It offers a copy constructor, an XML
 * round trip that merges over the current values, and equality across all four settings.
 */
using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.IO.Modbus.Models
{
    /// <summary>
    /// Connection settings of a Modbus master: the slave it polls, the word order, whether it
    /// writes while the station is inactive, and how often it polls.
    /// </summary>
    internal class ModbusMasterConfig : IEquatable<ModbusMasterConfig>
    {
        /// <summary>
        /// Reuses the slave configuration's word-order choices, so master and slave offer the same
        /// list.
        /// </summary>
        public static IEnumerable<Tuple<ModbusEndianWordOrder, string>> ModbusEndianWordOrderOptions =>
            ModbusSlaveConfig.ModbusEndianWordOrderOptions;

        public ModbusMasterConfig()
        {
            SlaveId = 1;
            WordOrder = ModbusEndianWordOrder.BigEndian;
            OverrideInactiveStation = false;
            PollInterval = TimeSpan.FromSeconds(1);
        }

        public ModbusMasterConfig(ModbusMasterConfig other)
        {
            SlaveId = other.SlaveId;
            WordOrder = other.WordOrder;
            OverrideInactiveStation = other.OverrideInactiveStation;
            PollInterval = other.PollInterval;
        }

        public int SlaveId { get; set; }
        public ModbusEndianWordOrder WordOrder { get; set; }
        public bool OverrideInactiveStation { get; set; }
        public TimeSpan PollInterval { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("SlaveId", SlaveId),
                new XElement("WordOrder", WordOrder),
                new XElement("OverrideInactiveStation", OverrideInactiveStation),
                new XElement("PollInterval", PollInterval));
        }

        /// <summary>
        /// Missing elements keep the current values.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element is null)
            {
                return;
            }

            // A missing element converts to null and keeps the current value. Text that does not
            // parse makes the conversion throw a FormatException.
            SlaveId = (int?)element.Element("SlaveId") ?? SlaveId;
            WordOrder = element.GetElementValue("WordOrder", WordOrder);
            OverrideInactiveStation = (bool?)element.Element("OverrideInactiveStation") ?? OverrideInactiveStation;
            // The TimeSpan is written and read as an XML duration; for example, the one-second
            // default appears as PT1S.
            PollInterval = (TimeSpan?)element.Element("PollInterval") ?? PollInterval;
        }

        public bool Equals(ModbusMasterConfig other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // True only when all four settings match.
            return SlaveId == other.SlaveId &&
                   WordOrder == other.WordOrder &&
                   OverrideInactiveStation == other.OverrideInactiveStation &&
                   PollInterval == other.PollInterval;
        }
    }
}
