/*
 * Owns the list of input-register reads for a device and the parent DataSource that their own
 * DataSources hang under. Configuration arrives as XML or as a config list and is merged into the
 * existing reads by Id, so matched reads keep their objects. Decode wraps an incoming register
 * block in a ModbusInputRegisterReadDataSentence, which publishes per-read observations while it
 * is built, and then notifies listeners of the sentence.
 */
using ElleVo.Common.Extensions;
using Modbus.Data;
using ElleVo.Common.Interfaces;
using ElleVo.IO.ModBus.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.Modbus.Models
{
    internal class ModbusInputRegisterReadStrategy : DataSentenceStrategy
    {
        public ModbusInputRegisterReadStrategy(
            IUniqueName parent, string category, Type dataSentenceType) : base(parent, category, dataSentenceType)
        {
            Registers = new List<ModbusInputRegisterRead>();
            DataSource = DataSourceFactory.Create(this);
        }

        public override XElement ToXElement(XName name)
        {
            XElement element = new XElement(name);

            element.Add(Registers.ToArrayXElement(i => i.ToXElement("ActualInputRegister"),
                "ActualInputRegisters"));

            return element;
        }

        /// <summary>
        /// Reads the wrapped form, an ActualInputRegisters element holding ActualInputRegister
        /// items. FromXElementV2 instead reads ActualInputRegister children directly with the
        /// version-1 parser.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            var inputs = element.Element("ActualInputRegisters").FromArrayXElement(InputRegisterReadConfig.Create,
                "ActualInputRegister").ToList();
            UpdateConfig(inputs);
        }

        public void FromXElementV2(XElement element)
        {
            var inputs = element.Elements("ActualInputRegister").Select(InputRegisterReadConfig.CreateFromV1).ToList();
            UpdateConfig(inputs);
        }

        public List<ModbusInputRegisterRead> Registers { get; set; }

        public int Count()
        {
            return Registers.Count;
        }

        /// <summary>
        /// Always returns true. Values are published while the sentence is constructed, before
        /// NotifyNewDataSentence runs.
        /// </summary>
        public bool Decode(TimeSpan systemTime, DataStoreEventArgs data, ModbusEndianWordOrder wordOrder)
        {
            var sentence = new ModbusInputRegisterReadDataSentence(systemTime, data, wordOrder, this);
            NotifyNewDataSentence(sentence);

            return true;
        }

        public void UpdateConfig(IReadOnlyCollection<InputRegisterReadConfig> inputRegisterConfigs)
        {
            // This is a full outer join on config Id. A config with no read creates one, a read
            // with no config is removed, and a matched pair is updated in place. The pairs are
            // materialized with ToList because the loop adds to and removes from Registers.
            foreach (var (reg, regConfig) in Registers.FullOuterJoin(inputRegisterConfigs,
                         (i, o) => i.ReadConfig.Id == o.Id).ToList())
            {
                if (reg == null)
                {
                    var newReg = new ModbusInputRegisterRead(regConfig);
                    Registers.Add(newReg);

                    if (newReg.DataSource != null)
                    {
                        DataSource.AddChild(newReg.DataSource);
                    }
                }
                else if (regConfig == null)
                {
                    Registers.Remove(reg);

                    if (reg.DataSource != null)
                    {
                        DataSource.RemoveChild(reg.DataSource);
                    }
                }
                else
                {
                    // A change of field type can give the read a new DataSource. The old one is
                    // therefore detached before the update, and whichever one the read holds
                    // afterwards is attached.
                    bool isObsTypeChanged = reg.ReadConfig.FieldType != regConfig.FieldType;

                    if (isObsTypeChanged && reg.DataSource != null)
                    {
                        DataSource.RemoveChild(reg.DataSource);
                    }

                    reg.UpdateConfig(regConfig);

                    if (isObsTypeChanged && reg.DataSource != null)
                    {
                        DataSource.AddChild(reg.DataSource);
                    }
                }
            }

            // Sorting uses CompareTo, leaving the reads in ascending StartingRegister order.
            Registers.Sort();
        }
    }
}
