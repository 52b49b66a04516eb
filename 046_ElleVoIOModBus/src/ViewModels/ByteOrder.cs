/*
 * Big- and little-endian byte-order options, declared within the view-model namespace.
 */
namespace ElleVo.IO.Modbus.ViewModels
{
    enum ByteOrder
    {
        BigEndian,
        LittleEndian
    }
}
