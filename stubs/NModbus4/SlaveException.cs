// Stand-in for NModbus4 (Modbus): an exception response from a slave.
using System;

namespace Modbus
{
    public class SlaveException : Exception
    {
        public SlaveException(byte functionCode, byte slaveExceptionCode)
            : base($"Function code {functionCode & 0x7F}: slave exception {slaveExceptionCode}.")
        {
            FunctionCode = functionCode;
            SlaveExceptionCode = slaveExceptionCode;
        }

        public byte FunctionCode { get; }

        public byte SlaveExceptionCode { get; }
    }
}
