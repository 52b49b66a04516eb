/*
 * Holds the settings of one holding-register output: its id, name, register position, data type,
 * scale, and the data source, property and unit it reads from. It reads and writes XML in two
 * shapes. The current shape uses one child element per field. The older V1 shape keeps
 * StartingRegister and Scale as attributes and nests the data source id. How many registers an
 * output spans comes from its data type. Equality compares every stored field, while ordering
 * compares only StartingRegister. Static helpers check a set of outputs for overlapping register
 * ranges and repack them.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.Modbus.Models
{
    internal class HoldingRegisterOutputConfig : IEquatable<HoldingRegisterOutputConfig>, IComparable<HoldingRegisterOutputConfig>
    {
        /// <summary>
        /// Always gives the new config a fresh Id. It copies the other settings and starts right
        /// after the other config's last register. For example, if the other config spans registers
        /// 10–11, the new one starts at 12. A null argument returns a config with default values.
        /// </summary>
        public static HoldingRegisterOutputConfig CreateNext(HoldingRegisterOutputConfig other)
        {
            var config = new HoldingRegisterOutputConfig(Guid.NewGuid());
            if (other is null)
                return config;

            config.Name = other.Name;
            config.StartingRegister = other.EndingRegister + 1;
            config.ValueDataType = other.ValueDataType;
            config.Scale = other.Scale;
            config.DataSourceId = other.DataSourceId;
            config.PropertyName = other.PropertyName;
            config.UnitName = other.UnitName;
            return config;
        }

        public static HoldingRegisterOutputConfig Create(XElement element)
        {
            // The Id comes from a child element; if that element is missing, the explicit Guid
            // cast throws before any other field is read.
            var config = new HoldingRegisterOutputConfig((Guid)element.Element("Id"));
            config.FromXElement(element);
            return config;
        }

        public static HoldingRegisterOutputConfig CreateFromV1(XElement element)
        {
            // In the V1 shape, the Id is an attribute rather than a child element.
            var config = new HoldingRegisterOutputConfig((Guid)element.Attribute("Id"));
            config.FromXElementV1(element);
            return config;
        }

        public HoldingRegisterOutputConfig(Guid id)
        {
            Id = id;
            Name = "Output";
            StartingRegister = 0;
            ValueDataType = ValueDataType.Float;
            Scale = 1.0;
            DataSourceId = Guid.Empty;
            PropertyName = string.Empty;
            UnitName = string.Empty;
        }

        /// <summary>
        /// Copies every field, including Id, so the copy is Equal to the source, unlike a config
        /// made by CreateNext.
        /// </summary>
        public HoldingRegisterOutputConfig(HoldingRegisterOutputConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            StartingRegister = other.StartingRegister;
            ValueDataType = other.ValueDataType;
            Scale = other.Scale;
            DataSourceId = other.DataSourceId;
            PropertyName = other.PropertyName;
            UnitName = other.UnitName;
        }

        /// <summary>
        /// Writes each field as a child element, which is the shape FromXElement reads back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Id", Id),
                new XElement("Name", Name),
                new XElement("StartingRegister", StartingRegister),
                new XElement("ValueDataType", ValueDataType),
                new XElement("Scale", Scale),
                new XElement("DataSourceId", DataSourceId),
                new XElement("PropertyName", PropertyName),
                new XElement("UnitName", UnitName));
        }

        public void FromXElement(XElement element)
        {
            if (element is null)
            {
                return;
            }

            // Each field keeps its current value when its element is absent, so a partial element
            // leaves defaults in place. A present element whose text does not parse makes the
            // nullable cast throw.
            Name = (string)element.Element("Name") ?? Name;
            StartingRegister = (int?)element.Element("StartingRegister") ?? StartingRegister;
            ValueDataType = element.GetElementValue("ValueDataType", ValueDataType);
            Scale = (double?)element.Element("Scale") ?? Scale;
            DataSourceId = (Guid?)element.Element("DataSourceId") ?? DataSourceId;
            PropertyName = (string)element.Element("PropertyName") ?? PropertyName;
            UnitName = (string)element.Element("UnitName") ?? UnitName;
        }

        public void FromXElementV1(XElement element)
        {
            if (element is null)
            {
                return;
            }

            Name = (string)element.Element("Name") ?? Name;
            // V1 stores StartingRegister and Scale as attributes of the element itself.
            StartingRegister = (int?)element.Attribute("StartingRegister") ?? StartingRegister;
            Scale = (double?)element.Attribute("Scale") ?? Scale;
            ValueDataType = element.GetElementValue("ValueDataType", ValueDataType);
            // In V1, the data source id is the Id attribute of a nested DataSource element; if
            // either is missing, the current id is kept.
            DataSourceId = (Guid?)element?.Element("DataSource")?.Attribute("Id") ?? DataSourceId;
            PropertyName = (string)element.Element("PropertyName") ?? PropertyName;
            UnitName = (string)element.Element("UnitName") ?? UnitName;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public int StartingRegister { get; set; }
        public ValueDataType ValueDataType { get; set; }
        public double Scale { get; set; }
        public Guid DataSourceId { get; set; }
        public string PropertyName { get; set; }
        public string UnitName { get; set; }

        /// <summary>
        /// The last register is inclusive. For example, a start of 5 with 2 registers gives an end
        /// of 6.
        /// </summary>
        public int EndingRegister => StartingRegister + NumRegisters - 1;

        public int NumRegisters => ValueDataType.ToModbusRegisterCount();
        
        public bool Equals(HoldingRegisterOutputConfig other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares all eight stored fields, including Id. Scale uses double.Equals, so two NaN
            // scales count as equal.
            return Id.Equals(other.Id) &&
                   Name == other.Name &&
                   StartingRegister == other.StartingRegister &&
                   ValueDataType == other.ValueDataType &&
                   Scale.Equals(other.Scale) &&
                   DataSourceId.Equals(other.DataSourceId) &&
                   PropertyName == other.PropertyName &&
                   UnitName == other.UnitName;
        }

        public int CompareTo(HoldingRegisterOutputConfig other)
        {
            if (ReferenceEquals(this, other))
                return 0;

            if (other is null)
                return 1;

            // Ordering looks only at the start register, so two configs with the same start
            // compare as 0 even when Equals is false.
            return StartingRegister.CompareTo(other.StartingRegister);
        }

        /// <summary>
        /// Sorts the configs by start register, then checks that each one begins after the previous
        /// one ends. For example, if A spans 0–1, a B starting at 1 makes the set invalid, while a
        /// B starting at 2 is fine. An empty set counts as valid.
        /// </summary>
        public static bool IsValid(IEnumerable<HoldingRegisterOutputConfig> items)
        {
            var valid = true;
            // Materialising the sorted order once lets First and Skip walk the same sequence.
            var configs = items.OrderBy(s => s.StartingRegister).ToArray();

            if (configs.Any())
            {
                var prevConfig = configs.First();
                foreach (var config in configs.Skip(1))
                {
                    if (config.StartingRegister <= prevConfig.EndingRegister)
                    {
                        valid = false;
                        // Stops at the first overlap, because one overlap is enough to make the
                        // set invalid.
                        break;
                    }
                    prevConfig = config;
                }
            }
            return valid;
        }

        /// <summary>
        /// The first config by start register keeps its start, and every later one is moved to
        /// begin right after its predecessor. This removes gaps as well as overlaps. For example,
        /// starts of 0, 5 and 6, each spanning 2 registers, become 0, 2 and 4. The config objects
        /// are changed in place. A non-empty input returns a new sorted list, while an empty input
        /// returns the same list.
        /// </summary>
        public static List<HoldingRegisterOutputConfig> MakeValid(List<HoldingRegisterOutputConfig> items)
        {
            if (!items.Any())
            {
                return items;
            }

            var configs = items.OrderBy(s => s.StartingRegister).ToList();

            var prevConfig = configs.First();
            foreach (var config in configs.Skip(1))
            {
                config.StartingRegister = prevConfig.EndingRegister + 1;
                prevConfig = config;
            }

            return configs;
        }
    }
}
