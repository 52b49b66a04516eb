/*
 * Wraps one configured input-register read. It turns the read's config into a field definition
 * that decodes raw bytes, and into a typed DataSource that publishes the decoded value as an
 * observation. The config can come from the constructor, from XML through FromXElement or
 * CreateFromVersion1, or from UpdateConfig, and each of these routes ends in ApplyConfig. Callers
 * store bytes with AddData and then call PublishData. Instances sort by StartingRegister, so a
 * list of reads can be kept in register order.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.IO.ModBus.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.IO.Modbus.Models
{
    internal class ModbusInputRegisterRead : IUniqueName, IComparable<ModbusInputRegisterRead>
    {
        private ModbusFieldDefinition field;

        /// <summary>
        /// The value data types offered for a read, yielded in this fixed order of eight.
        /// </summary>
        public static IEnumerable<ValueDataType> ValueTypes
        {
            get
            {
                yield return ValueDataType.UINT8;
                yield return ValueDataType.INT8;
                yield return ValueDataType.UINT16;
                yield return ValueDataType.INT16;
                yield return ValueDataType.UINT32;
                yield return ValueDataType.INT32;
                yield return ValueDataType.FLOAT;
                yield return ValueDataType.CHAR_STRING;
            }
        }

        public static ModbusInputRegisterRead CreateFromVersion1(XElement element)
        {
            return new ModbusInputRegisterRead(InputRegisterReadConfig.CreateFromV1(element));
        }

        public ModbusInputRegisterRead(InputRegisterReadConfig readConfig)
        {
            ReadConfig = readConfig;
            ApplyConfig();
        }


        public XElement ToXElement(XName name)
        {
            return ReadConfig.ToXElement(name);
        }

        /// <summary>
        /// A null element is ignored and leaves the current config, field and DataSource as they
        /// are.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            ReadConfig.FromXElement(element);
            ApplyConfig();
        }


        public InputRegisterReadConfig ReadConfig { get; private set; }

        public Guid Id => ReadConfig.Id;

        public string Name => ReadConfig.Name;

        public string Description => Name;

        public int StartingRegister => ReadConfig.StartingRegister;

        public int EndingRegister => ReadConfig.EndingRegister;

        public int NumRegisters => ReadConfig.NumRegisters;

        public DataSource DataSource { get; private set; }

        public void UpdateConfig(InputRegisterReadConfig readConfig)
        {
            if (readConfig == null)
            {
                return;
            }

            ReadConfig = readConfig;
            ApplyConfig();
        }

        /// <summary>
        /// Rebuilds the field from scratch on every call. The multiplier is set to the reciprocal
        /// of the configured Scale.
        /// </summary>
        private void ApplyConfig()
        {
            field = new ModbusFieldDefinition(ReadConfig.FieldType)
            {
                IsBigEndian = ReadConfig.IsBigEndian,
                ValueType = ReadConfig.ValueDataType,
                UnitName = ReadConfig.UnitName,
                Multiplier = 1 / ReadConfig.Scale,
            };

            field.UpdateField();
            CreateDataSource();
        }

        /// <summary>
        /// Keeps the existing DataSource when the observation type derived from the field type is
        /// unchanged, so a parent holding it as a child still has the live instance. Otherwise it
        /// creates a DataSource&lt;T&gt; for the new type, passing this read as the first
        /// constructor argument.
        /// </summary>
        private void CreateDataSource()
        {
            Type t = field.FieldType.GetObservationTypeFromFieldType();

            if (t == DataSource?.ObservationType)
            {
                return;
            }

            Type dsType = typeof(DataSource<>).MakeGenericType(t);
            DataSource = (DataSource)Activator.CreateInstance(dsType, this, null);

        }

        /// <summary>
        /// Only stores the bytes in the field; nothing is published until PublishData is called.
        /// </summary>
        public void AddData(byte[] data)
        {
            field.SetFieldData(data);
        }

        public void PublishData(TimeSpan systemTime)
        {
            if (DataSource == null)
            {
                return;
            }

            ObservationHelpers.PublishObservationFromFieldDefinition(systemTime, field, DataSource);
        }

        /// <summary>
        /// The same reference compares equal and any instance sorts after null. Otherwise order is
        /// by StartingRegister, so two reads at the same register compare as 0.
        /// </summary>
        public int CompareTo(ModbusInputRegisterRead other)
        {
            if (this == other)
            {
                return 0;
            }

            if (other == null)
            {
                return 1;
            }

            return StartingRegister.CompareTo(other.StartingRegister);
        }
    }
}
