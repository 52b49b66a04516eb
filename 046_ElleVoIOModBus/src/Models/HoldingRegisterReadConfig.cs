/*
 * Describes one read of Modbus holding registers: where the value starts, its data type, which
 * sets how many registers it spans, scaling, byte order and labelling. Instances are built with
 * defaults, copied, loaded from the current or V1 XML layout, or created to follow another read
 * directly. The static IsValid and MakeValid check and repair a set of reads so that no two
 * register ranges overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.IO.Modbus;

namespace ElleVo.IO.Modbus.Models;

/// <summary>
///     Defines a read command for holding register 4x
/// </summary>
internal class HoldingRegisterReadConfig : IEquatable<HoldingRegisterReadConfig>
{
    /// <summary>
    /// Every setting except the id gets a fixed default, so a fresh read starts at register 0 with
    /// an Int16 value and a scale of 1.
    /// </summary>
    public HoldingRegisterReadConfig(Guid id)
    {
        Id = id;
        Name = "Input";
        StartingRegister = 0;
        ValueDataType = ValueDataType.Int16;
        Scale = 1.0d;
        FieldType = FieldType.Temperature;
        UnitName = "";
        IsBigEndian = false;
    }

    public HoldingRegisterReadConfig(HoldingRegisterReadConfig other)
    {
        Id = other.Id;
        Name = other.Name;
        StartingRegister = other.StartingRegister;
        ValueDataType = other.ValueDataType;
        Scale = other.Scale;
        FieldType = other.FieldType;
        IsBigEndian = other.IsBigEndian;
        UnitName = other.UnitName;
    }

    public Guid Id { get; set; }
    public string Name { get; set; }
    public int StartingRegister { get; set; }
    public ValueDataType ValueDataType { get; set; }
    public double Scale { get; set; }
    public bool IsBigEndian { get; set; }
    public FieldType FieldType { get; set; }
    public string UnitName { get; set; }

    /// <summary>
    /// The end is inclusive: a value starting at register 10 that spans two registers ends at 11.
    /// </summary>
    public int EndingRegister => StartingRegister + NumRegisters - 1;
    public int NumRegisters => ValueDataType.ToModbusRegisterCount();


    public static HoldingRegisterReadConfig Create(XElement element)
    {
        // The Id is read first because the constructor needs it; a missing Id element makes the
        // Guid cast throw.
        var result = new HoldingRegisterReadConfig((Guid)element.Element("Id")!);
        result.FromXElement(element);
        return result;
    }

    public static HoldingRegisterReadConfig CreateFromV1(XElement element)
    {
        var result = new HoldingRegisterReadConfig((Guid)element.Attribute("Id")!);
        result.FromXElementV1(element);
        return result;
    }

    public static HoldingRegisterReadConfig CreateNext(HoldingRegisterReadConfig? other)
    {
        var newCommand = new HoldingRegisterReadConfig(Guid.NewGuid());
        if (other == null)
        {
            return newCommand;
        }

        newCommand.Name = other.Name;
        // The new read begins right after the other's last register, so with a start of 10 and two
        // registers it begins at 12.
        newCommand.StartingRegister = other.EndingRegister + 1;
        newCommand.ValueDataType = other.ValueDataType;
        newCommand.Scale = other.Scale;
        newCommand.FieldType = other.FieldType;
        newCommand.UnitName = other.UnitName;
        newCommand.IsBigEndian = other.IsBigEndian;
        return newCommand;
    }

    public XElement ToXElement(XName name) => new(name, new XElement("Id", Id),
        new XElement("Name", Name),
        new XElement("StartingRegister", StartingRegister),
        new XElement("ValueDataType", ValueDataType),
        new XElement("Scale", Scale),
        new XElement("FieldType", FieldType),
        new XElement("IsBigEndian", IsBigEndian),
        new XElement("UnitName", UnitName)
    );

    public void FromXElement(XElement element)
    {
        if (element == null) return;

        // Each setting keeps its current value when its element is absent, so a partial element
        // only overrides what it contains; a present but malformed number or flag makes its cast
        // throw.
        Name = (string?)element.Element("Name") ?? Name;
        StartingRegister = (int?)element.Element("StartingRegister") ?? StartingRegister;
        ValueDataType = element.GetElementValue("ValueDataType", ValueDataType);
        Scale = (double?)element.Element("Scale") ?? Scale;
        FieldType = element.GetElementValue("FieldType", FieldType);
        UnitName = (string?)element.Element("UnitName") ?? UnitName;
        IsBigEndian = (bool?)element.Element("IsBigEndian") ?? IsBigEndian;
    }

    public void FromXElementV1(XElement element)
    {
        if (element == null) return;

        Name = (string?)element.Element("Name") ?? Name;
        // In the V1 layout the start and scale are attributes, while type, unit, data type and
        // byte order sit under a Field element; without that element those four keep their current
        // values.
        StartingRegister = (int?)element.Attribute("StartingRegister") ?? StartingRegister;
        Scale = (double?)element.Attribute("Scale") ?? Scale;

        var fieldElement = element.Element("Field");
        if (fieldElement != null)
        {
            FieldType = fieldElement.GetAttributeValue("FieldType", FieldType);
            UnitName = (string?)fieldElement.Attribute("UnitName") ?? UnitName;
            ValueDataType = fieldElement.GetAttributeValue("ValueType", ValueDataType);
            IsBigEndian = (bool?)fieldElement.Element("IsBigEndian") ?? IsBigEndian;
        }
    }

    public bool Equals(HoldingRegisterReadConfig? other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;

        return Id.Equals(other.Id) && Name == other.Name && IsBigEndian == other.IsBigEndian &&
               StartingRegister == other.StartingRegister && Scale == other.Scale && ValueDataType == other.ValueDataType
               && Scale.Equals(other.Scale) && FieldType == other.FieldType && UnitName == other.UnitName;
    }

    public static bool IsValid(IEnumerable<HoldingRegisterReadConfig> items)
    {
        var valid = true;
        // After sorting by start, only neighbours need comparing: reads starting at 0 and 1, each
        // two registers long, fail because 1 is not past the first read's end of 1.
        var inOrder = items.OrderBy(s => s.StartingRegister).ToArray();
        if (inOrder.Any())
        {
            var prev = inOrder.First();
            foreach (var curr in inOrder.Skip(1))
            {
                if (curr.StartingRegister <= prev.EndingRegister)
                {
                    valid = false;
                    break;
                }

                prev = curr;
            }
        }

        return valid;
    }

    public static List<HoldingRegisterReadConfig> MakeValid(List<HoldingRegisterReadConfig> items)
    {
        // An empty list comes back as the same instance; otherwise a new sorted list is returned,
        // and the items themselves are changed in place.
        if (!items.Any()) return items;

        var inOrder = items.OrderBy(s => s.StartingRegister).ToList();
        var prev = inOrder.First();
        foreach (var curr in inOrder.Skip(1))
        {
            // Each read after the first is moved to just past its predecessor, which also closes
            // gaps: starts 0, 5 and 9 with two-register reads become 0, 2 and 4.
            curr.StartingRegister = prev.EndingRegister + 1;
            prev = curr;
        }

        return inOrder;
    }
}
