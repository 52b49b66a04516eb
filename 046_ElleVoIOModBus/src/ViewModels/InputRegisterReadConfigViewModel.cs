/*
 * Editing wrapper around an InputRegisterReadConfig: most properties read and write the model
 * directly. Choosing a field definition refills Units and picks the first unit, which in turn
 * writes the model's UnitName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Modbus.Models;
using ElleVo.IO.Modbus.ViewModels;
using ElleVo.IO.ModBus.Models;

namespace ElleVo.IO.ModBus.ViewModels;

internal class InputRegisterReadConfigViewModel : BindableObject
{
    private FieldDefinitionDataType? fieldDefinitionDataType;
    private Common.Units.Unit? unit;

    /// <summary>
    ///     Initialises this read configuration model
    /// </summary>
    public InputRegisterReadConfigViewModel(InputRegisterReadConfig readConfig, BindableCollection<ValueDataType> valueDataTypes,
        BindableCollection<FieldDefinitionDataType> fieldDefinitionDataTypes)
    {
        ReadConfig = readConfig;
        ValueDataTypes = valueDataTypes;
        FieldDefinitionDataTypes = fieldDefinitionDataTypes;
        Units = [];
        // The saved unit name is captured first because setting FieldDefinitionDataType below
        // selects the first unit and overwrites UnitName. The saved unit is then restored if Units
        // offers it; otherwise Unit becomes null and UnitName empty. When no definition matches
        // FieldType, the setter returns early and the model's FieldType is left as it was.
        var unitName = ReadConfig.UnitName;
        FieldDefinitionDataType = FieldDefinitionDataTypes.FirstOrDefault(i => i.FieldType == ReadConfig.FieldType);
        Unit = Units.FirstOrDefault(i => i.Name == unitName);
    }

    public InputRegisterReadConfig ReadConfig { get; }

    public string Name
    {
        get => ReadConfig.Name;
        set => ReadConfig.Name = value;
    }

    public int StartingRegister
    {
        get => ReadConfig.StartingRegister;
        set
        {
            if (ReadConfig.StartingRegister == value) return;
            // Values are clamped to 0..10000, and Address is notified too because it is derived
            // from this value.
            ReadConfig.StartingRegister = MathHelpers.Clamp(value, 0, 10000);
            NotifyOfPropertyChange(nameof(StartingRegister));
            NotifyOfPropertyChange(nameof(Address));
        }
    }

    /// <summary>
    ///     The input register (3x) address of the starting register
    /// </summary>
    public int Address => StartingRegister + 30001;

    public double Scale
    {
        get => ReadConfig.Scale;
        set => ReadConfig.Scale = value;
    }

    public BindableCollection<ValueDataType> ValueDataTypes { get; }

    public IEnumerable<Tuple<ByteOrder, string>> AvailableByteOrders
    {
        get
        {
            yield return Tuple.Create(ByteOrder.BigEndian, "Big Endian");
            yield return Tuple.Create(ByteOrder.LittleEndian, "Little Endian");
        }
    }

    public ByteOrder ByteOrder
    {
        // Maps the model's IsBigEndian flag onto ByteOrder; setting any value other than BigEndian
        // stores false.
        get => !ReadConfig.IsBigEndian ? ByteOrder.LittleEndian : ByteOrder.BigEndian;
        set => ReadConfig.IsBigEndian = value == ByteOrder.BigEndian;
    }

    public ValueDataType ValueDataType
    {
        get => ReadConfig.ValueDataType;
        set => ReadConfig.ValueDataType = value;
    }

    public BindableCollection<FieldDefinitionDataType> FieldDefinitionDataTypes { get; }

    public FieldDefinitionDataType? FieldDefinitionDataType
    {
        get => fieldDefinitionDataType;
        set
        {
            if (fieldDefinitionDataType == value) return;
            fieldDefinitionDataType = value;
            // Clearing the selection stores FieldType.Flow in the model.
            ReadConfig.FieldType = (fieldDefinitionDataType?.FieldType ?? FieldType.Flow);

            // When the selection is cleared, Units is emptied but Unit keeps its old value and the
            // model keeps its UnitName.
            Units.Clear();
            if (fieldDefinitionDataType != null)
            {
                Units.AddRange(ModbusHoldingRegisterOutputDataSource.GetUnits(fieldDefinitionDataType.FieldType));
                // Selecting the first unit writes its name into the model, replacing any earlier
                // unit name.
                Unit = Units.FirstOrDefault();
            }

            NotifyOfPropertyChange(nameof(FieldDefinitionDataType));
        }
    }

    public BindableCollection<Common.Units.Unit> Units { get; }

    public Common.Units.Unit? Unit
    {
        get => unit;
        set
        {
            if (unit == value) return;
            unit = value;
            ReadConfig.UnitName = unit?.Name ?? string.Empty;
            NotifyOfPropertyChange(nameof(Unit));
        }
    }
}
