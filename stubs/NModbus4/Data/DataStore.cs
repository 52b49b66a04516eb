// Stand-in for NModbus4 (Modbus.Data): the slave's register and coil tables.
using System;
using System.Collections.ObjectModel;
using Modbus.Utility;

namespace Modbus.Data
{
    public enum ModbusDataType
    {
        HoldingRegister,
        InputRegister
    }

    /// <summary>
    /// A 1-based table: item 0 is a placeholder, so Modbus address a is item a + 1.
    /// </summary>
    public class ModbusDataCollection<TData> : Collection<TData>
    {
        /// <summary>
        /// Item 0 can be overwritten in this stub, while NModbus4's collection throws when index 0
        /// is set once its placeholder is in place.
        /// </summary>
        public ModbusDataCollection() : base(new System.Collections.Generic.List<TData>(new TData[65537]))
        {
        }
    }

    public class DataStoreEventArgs : EventArgs
    {
        public DataStoreEventArgs(ushort startAddress, ModbusDataType modbusDataType,
            DiscriminatedUnion<ReadOnlyCollection<bool>, ReadOnlyCollection<ushort>> data)
        {
            StartAddress = startAddress;
            ModbusDataType = modbusDataType;
            Data = data;
        }

        public ModbusDataType ModbusDataType { get; }

        public ushort StartAddress { get; }

        public DiscriminatedUnion<ReadOnlyCollection<bool>, ReadOnlyCollection<ushort>> Data { get; }
    }

    public class DataStore
    {
        public DataStore()
        {
            CoilDiscretes = new ModbusDataCollection<bool>();
            InputDiscretes = new ModbusDataCollection<bool>();
            HoldingRegisters = new ModbusDataCollection<ushort>();
            InputRegisters = new ModbusDataCollection<ushort>();
        }

        public event EventHandler<DataStoreEventArgs> DataStoreWrittenTo;

        public event EventHandler<DataStoreEventArgs> DataStoreReadFrom;

        public ModbusDataCollection<bool> CoilDiscretes { get; }

        public ModbusDataCollection<bool> InputDiscretes { get; }

        public ModbusDataCollection<ushort> HoldingRegisters { get; }

        public ModbusDataCollection<ushort> InputRegisters { get; }

        public object SyncRoot { get; } = new object();

        internal ushort[] ReadRegisters(ModbusDataCollection<ushort> table, ModbusDataType type, ushort startAddress, ushort count)
        {
            var values = new ushort[count];
            lock (SyncRoot)
            {
                for (int i = 0; i < count; i++)
                {
                    values[i] = table[startAddress + i + 1];
                }
            }
            DataStoreReadFrom?.Invoke(this, new DataStoreEventArgs(startAddress, type,
                DiscriminatedUnion<ReadOnlyCollection<bool>, ReadOnlyCollection<ushort>>.CreateB(Array.AsReadOnly(values))));
            return values;
        }

        internal void WriteHoldingRegisters(ushort startAddress, ushort[] values)
        {
            lock (SyncRoot)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    HoldingRegisters[startAddress + i + 1] = values[i];
                }
            }
            DataStoreWrittenTo?.Invoke(this, new DataStoreEventArgs(startAddress, ModbusDataType.HoldingRegister,
                DiscriminatedUnion<ReadOnlyCollection<bool>, ReadOnlyCollection<ushort>>.CreateB(Array.AsReadOnly(values))));
        }
    }

    public static class DataStoreFactory
    {
        public static DataStore CreateDefaultDataStore() => new DataStore();
    }
}
