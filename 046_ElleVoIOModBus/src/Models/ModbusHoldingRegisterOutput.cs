/*
 * Abstract base for one holding-register output. Its identity and register range are read straight
 * from the wrapped config, so edits to the config show up at once. Load stores the writer that
 * subclasses use to send values, and Unload is an empty hook. Outputs sort by their starting
 * register.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Modbus.Models
{
    internal abstract class ModbusHoldingRegisterOutput : IUniqueName, IComparable<ModbusHoldingRegisterOutput>
    {
        protected ModbusHoldingRegisterOutput(HoldingRegisterOutputConfig config)
        {
            Config = config;
        }

        public XElement ToXElement(XName name)
        {
            return Config.ToXElement(name);
        }

        public HoldingRegisterOutputConfig Config { get; private set; }

        /// <summary>
        /// These properties read through to Config on every access; nothing is cached here.
        /// </summary>
        public Guid Id => Config.Id;
        public string Name => Config.Name;
        public string Description => Name;
        public int StartingRegister => Config.StartingRegister;
        public int EndingRegister => Config.EndingRegister;
        public int NumRegisters => Config.NumRegisters;
        public DataSource DataSource { get; private set; }
        public IModbusWrite ModbusWrite { get; set; }
        public bool OverrideInactiveStation { get; set; }

        /// <summary>
        /// Subclasses that override this must call the base so that ModbusWrite gets set.
        /// </summary>
        public virtual void Load(IModbusWrite modbusWrite)
        {
            ModbusWrite = modbusWrite;
        }

        public virtual void Unload()
        {
        }

        /// <summary>
        /// Orders by start register only, with null sorting before any instance.
        /// </summary>
        public int CompareTo(ModbusHoldingRegisterOutput other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (other is null) return 1;
            return StartingRegister.CompareTo(other.StartingRegister);
        }
    }
}
