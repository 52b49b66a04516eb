/*
 * Edits one HoldingRegisterReadConfig for a bound view, writing every change straight into the
 * config object. The value-type and field-type lists are shared collections passed in by the
 * caller. Choosing a field definition type refills Units for that field type and reselects the
 * unit whose name matches the config, which writes the unit name back. Field type, unit list and
 * unit name therefore change together.
 */
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.IO.Modbus.Models;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.IO.Modbus.ViewModels
{
    internal class HoldingRegisterReadConfigViewModel : BindableObject
    {
        private FieldDefinitionDataType fieldDefinitionDataType;
        private Unit unit;

        public HoldingRegisterReadConfigViewModel(HoldingRegisterReadConfig readConfig,
             BindableCollection<ValueDataType> valueDataTypes,
            BindableCollection<FieldDefinitionDataType> fieldDefinitionDataTypes)
        {
            ReadConfig = readConfig;
            Units = new BindableCollection<Unit>();
            ValueDataTypes = valueDataTypes;
            FieldDefinitionDataTypes = fieldDefinitionDataTypes;

            // Goes through the setter so that Units is filled. If no entry matches the config's
            // FieldType, the setter returns early because the backing field is already null,
            // leaving FieldType and Units untouched.
            FieldDefinitionDataType = FieldDefinitionDataTypes.FirstOrDefault(i => i.FieldType == ReadConfig.FieldType);
        }

        public HoldingRegisterReadConfig ReadConfig { get; }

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
                // The comparison uses the unclamped value, so the clamp to 0..10000 is applied
                // only when the incoming value differs from the stored one.
                if (ReadConfig.StartingRegister == value)
                {
                    return;
                }

                ReadConfig.StartingRegister = value.Clamp(0, 10000);
                NotifyOfPropertyChange(nameof(StartingRegister));
                NotifyOfPropertyChange(nameof(Address));
            }
        }

        /// <summary>
        /// Display address in the 4xxxx holding-register form: register 0 shows as 40001 and
        /// register 10000 as 50001.
        /// </summary>
        public int Address => StartingRegister + 40001;

        public double Scale
        {
            get => ReadConfig.Scale;
            set => ReadConfig.Scale = value;
        }

        public BindableCollection<ValueDataType> ValueDataTypes { get; }

        public ValueDataType ValueDataType
        {
            get => ReadConfig.ValueDataType;
            set => ReadConfig.ValueDataType = value;
        }


        public IEnumerable<System.Tuple<ByteOrder, string>> AvailableByteOrders
        {
            get
            {
                yield return System.Tuple.Create(ByteOrder.BigEndian, "Big Endian");
                yield return System.Tuple.Create(ByteOrder.LittleEndian, "Little Endian");
            }
        }


        public ByteOrder ByteOrder
        {
            // Maps the config's IsBigEndian flag to and from the two entries of
            // AvailableByteOrders.
            get => ReadConfig.IsBigEndian ? ByteOrder.BigEndian : ByteOrder.LittleEndian;
            set => ReadConfig.IsBigEndian = value == ByteOrder.BigEndian;
        }

        public BindableCollection<FieldDefinitionDataType> FieldDefinitionDataTypes { get; }

        public FieldDefinitionDataType FieldDefinitionDataType
        {
            get => fieldDefinitionDataType;
            set
            {
                if (fieldDefinitionDataType == value)
                {
                    return;
                }

                fieldDefinitionDataType = value;

                // A null selection falls back to FieldType.Float and leaves Units empty.
                ReadConfig.FieldType = fieldDefinitionDataType?.FieldType ?? FieldType.Float;

                Units.Clear();

                if (fieldDefinitionDataType != null)
                {
                    Units.AddRange(ModbusHoldingRegisterOutputDataSource.GetUnits(fieldDefinitionDataType.FieldType));
                    // If no unit in the new list has the current unit name, Unit becomes null.
                    // This empties UnitName when a unit had been selected before.
                    Unit = Units.FirstOrDefault(i => i.Name == ReadConfig.UnitName);
                }

                NotifyOfPropertyChange(nameof(FieldDefinitionDataType));
            }
        }


        public BindableCollection<Unit> Units { get; }

        public Unit Unit
        {
            get => unit;
            set
            {
                if (unit == value)
                {
                    return;
                }

                unit = value;

                ReadConfig.UnitName = unit?.Name ?? string.Empty;

                NotifyOfPropertyChange(nameof(Unit));
            }
        }
    }
}
