/*
 * Contract for writing a numeric value, encoded as the given data type, into holding registers
 * from a starting register.
 */
using ElleVo.Common;

namespace ElleVo.IO.Modbus
{
    public interface IModbusWrite
    {
        void WriteToHoldingRegister(double value, int startRegister, ValueDataType type);
    }
}
