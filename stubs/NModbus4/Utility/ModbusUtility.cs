// Stand-in for NModbus4 (Modbus.Utility): the Modbus RTU CRC-16 (polynomial 0xA001, seed 0xFFFF).
namespace Modbus.Utility
{
    public static class ModbusUtility
    {
        /// <summary>
        /// CRC-16/MODBUS of the bytes; the low byte goes first on the wire.
        /// </summary>
        public static byte[] CalculateCrc(byte[] data) => CalculateCrc(data, 0, data.Length);

        public static byte[] CalculateCrc(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }
}
