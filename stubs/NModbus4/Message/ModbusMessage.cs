// Stand-in for NModbus4 (Modbus.Message): one request as a slave receives it.
using System;

namespace Modbus.Message
{
    public interface IModbusMessage
    {
    }

    internal class ModbusRequestMessage : IModbusMessage
    {
        public ModbusRequestMessage(byte slaveAddress, byte[] pdu)
        {
            SlaveAddress = slaveAddress;
            ProtocolDataUnit = pdu;
        }

        public byte SlaveAddress { get; }

        public byte FunctionCode => ProtocolDataUnit[0];

        public byte[] ProtocolDataUnit { get; }

        public ushort StartAddress => Modbus.Device.Pdu.Word(ProtocolDataUnit, 1);

        public ushort Count => Modbus.Device.Pdu.Word(ProtocolDataUnit, 3);

        public override string ToString()
        {
            switch (FunctionCode)
            {
                case Modbus.Device.Pdu.ReadHoldingRegisters:
                    return $"Read {Count} holding registers starting at address {StartAddress}.";
                case Modbus.Device.Pdu.ReadInputRegisters:
                    return $"Read {Count} input registers starting at address {StartAddress}.";
                case Modbus.Device.Pdu.WriteSingleRegister:
                    return $"Write single holding register {Count} at address {StartAddress}.";
                case Modbus.Device.Pdu.WriteMultipleRegisters:
                    return $"Write {Count} holding registers starting at address {StartAddress}.";
                default:
                    return $"Function code {FunctionCode} for slave {SlaveAddress}.";
            }
        }
    }
}
