/*
 * An output that carries only its config; the factory returns it when binding fails, so it never
 * writes.
 */
namespace ElleVo.IO.Modbus.Models
{
    internal class PlaceHolderModbusHoldingRegisterOutputDataSource : ModbusHoldingRegisterOutputDataSource
    {
        public PlaceHolderModbusHoldingRegisterOutputDataSource(HoldingRegisterOutputConfig config) : base(config)
        {
        }
    }
}
