/*
 * Lists the two word orders the slave configuration can use for values that span several
 * registers.
 */
namespace ElleVo.IO.Modbus
{
    public enum ModbusEndianWordOrder
    {
        BigEndian,
        LittleEndian
    }
}
