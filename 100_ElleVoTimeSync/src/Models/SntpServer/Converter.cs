/*
 * Big-endian conversions between bytes and numbers, with the most significant byte first.
 */
namespace ElleVo.TimeSync.Models.SntpServer;

public static class Converter
{
    private const int BitsInByte = 8;

    public static uint ToUInt32(byte[] bytes, int startIndex)
    {
        uint value = 0;
        for (int i = 0; i < sizeof(uint); i++)
            value += (uint)bytes[startIndex + i] << ((sizeof(uint) - 1 - i) * BitsInByte);
        return value;
    }

    public static byte[] GetBytesFromTimeStamp(TimeStamp timeStamp)
    {
        var value = (ulong)timeStamp;

        var arr = new byte[sizeof(ulong)];
        var mask = 255ul;
        for (var i = arr.Length - 1; i >= 0; i--)
        {
            // On each step the mask moves one byte higher and i one slot lower, so arr[7] holds
            // the lowest byte and arr[0] (mask 0xFF << 56, shift 56) the highest.
            var d = (value & mask) >> (((arr.Length - i) - 1) * BitsInByte);
            arr[i] = (byte)d;
            mask <<= BitsInByte;
        }
        return arr;
    }
}
