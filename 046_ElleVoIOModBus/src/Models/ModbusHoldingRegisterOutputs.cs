using ElleVo.Common.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.IO.Modbus.Models
{
    /// <summary>
    /// The configured holding register outputs of one Modbus device: each writes the values of its
    /// data source through the device (IModbusWrite) while loaded.
    /// </summary>
    internal class ModbusHoldingRegisterOutputs
    {
        private readonly IModbusWrite modbusWrite;
        private bool isLoaded;

        public ModbusHoldingRegisterOutputs(IModbusWrite modbusWrite)
        {
            this.modbusWrite = modbusWrite;
            OutputRegisters = new List<ModbusHoldingRegisterOutput>();
        }

        public List<ModbusHoldingRegisterOutput> OutputRegisters { get; }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            element.Add(OutputRegisters.ToArrayXElement(i => i.ToXElement("OutputRegister"), "OutputRegisters"));
            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            UpdateConfig(element.Element("OutputRegisters").FromArrayXElement(HoldingRegisterOutputConfig.Create, "OutputRegister").ToList());
        }

        /// <summary>
        /// Older format: the items sit directly under the element, in the V1 layout.
        /// </summary>
        public void FromXElementV2(XElement element)
        {
            if (element == null)
            {
                return;
            }

            UpdateConfig(element.Elements("OutputRegister").Select(HoldingRegisterOutputConfig.CreateFromV1).ToList());
        }

        /// <summary>
        /// Replaces the outputs by those the configs describe, binding each to its data source.
        /// </summary>
        public void UpdateConfig(IEnumerable<HoldingRegisterOutputConfig> configs)
        {
            if (isLoaded)
            {
                OutputRegisters.ForEach(i => i.Unload());
            }

            OutputRegisters.Clear();
            OutputRegisters.AddRange(configs.Select(ModbusOutputRegisterFactory.Create));
            OutputRegisters.Sort();

            if (isLoaded)
            {
                OutputRegisters.ForEach(i => i.Load(modbusWrite));
            }
        }

        public void Load()
        {
            isLoaded = true;
            OutputRegisters.ForEach(i => i.Load(modbusWrite));
        }

        public void Unload()
        {
            isLoaded = false;
            OutputRegisters.ForEach(i => i.Unload());
        }
    }
}
