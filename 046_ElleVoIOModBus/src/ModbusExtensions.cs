/*
 * Converts between numbers, raw bytes and 16-bit Modbus register words. ToModbusBytes turns a
 * double into the bytes of a chosen data type, ToModbusRegisters splits bytes into words in the
 * chosen word order, and FromModbusRegisters with the GetBytes overloads joins words back into
 * bytes, which the Get* helpers decode. Bytes inside each word follow the host byte order of
 * BitConverter; ModbusEndianWordOrder chooses only the order of whole words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElleVo.Common;

namespace ElleVo.IO.Modbus;

internal static class ModbusExtensions
{
    /// <summary>
    /// 16-bit types take one register, 32-bit types two and 64-bit types four; any other
    /// ValueDataType throws.
    /// </summary>
    public static int ToModbusRegisterCount(this ValueDataType type) => type switch
    {
        ValueDataType.Int16   => 1,
        ValueDataType.UInt16  => 1,
        ValueDataType.UInt32  => 2,
        ValueDataType.Float32 => 2,
        ValueDataType.Int32   => 2,
        ValueDataType.UInt64  => 4,
        ValueDataType.Int64   => 4,
        ValueDataType.Float64 => 4,
        _                     => throw new ArgumentOutOfRangeException()
    };

    /// <summary>
    /// The double is cast before conversion, so integer types drop the fraction (3.7 becomes 3 for
    /// Int16). The result holds 2, 4 or 8 bytes, matching ToModbusRegisterCount.
    /// </summary>
    public static byte[] ToModbusBytes(this double value, ValueDataType dataType) => dataType switch
    {
        ValueDataType.Int16   => BitConverter.GetBytes((short)value),
        ValueDataType.Int32   => BitConverter.GetBytes((int)value),
        ValueDataType.UInt16  => BitConverter.GetBytes((ushort)value),
        ValueDataType.UInt32  => BitConverter.GetBytes((uint)value),
        ValueDataType.Float32 => BitConverter.GetBytes((float)value),
        ValueDataType.Int64   => BitConverter.GetBytes((long)value),
        ValueDataType.UInt64  => BitConverter.GetBytes((ulong)value),
        ValueDataType.Float64 => BitConverter.GetBytes(value),
        _                     => throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null)
    };

    /// <summary>
    ///     Read as many answers from the response packet as we can.
    /// </summary>
    public static IEnumerable<ushort> ToModbusRegisters(this byte[] data, ModbusEndianWordOrder wordOrder)
    {
        // Words come only from offsets 0, 2, 4 and 6, and offsets 4 and 6 need at least 8 bytes,
        // so a 6-byte array yields two words and bytes past the eighth are ignored. Nothing runs
        // until the caller enumerates.
        switch (wordOrder)
        {
            // Any order other than LittleEndian is treated as big-endian, with the highest word
            // first: 4 bytes yield the word at offset 2, then the word at offset 0.
            default:
            case ModbusEndianWordOrder.BigEndian:
                if (data.Length >= 8)
                {
                    yield return BitConverter.ToUInt16(data, 6);
                    yield return BitConverter.ToUInt16(data, 4);
                }

                if (data.Length >= 4) yield return BitConverter.ToUInt16(data, 2);

                if (data.Length >= 2) yield return BitConverter.ToUInt16(data, 0);

                break;

            case ModbusEndianWordOrder.LittleEndian:
                if (data.Length >= 2) yield return BitConverter.ToUInt16(data, 0);

                if (data.Length >= 4) yield return BitConverter.ToUInt16(data, 2);

                if (data.Length >= 8)
                {
                    yield return BitConverter.ToUInt16(data, 4);
                    yield return BitConverter.ToUInt16(data, 6);
                }

                break;
        }
    }

    public static byte[] FromModbusRegisters(this IList<ushort> values, ModbusEndianWordOrder wordOrder)
    {
        if (values is null) return [];
        // Only 0, 1, 2 or 4 words are converted; 3 or more than 4 give an empty array. The last
        // word is passed as the high-order one, which undoes ToModbusRegisters: big-endian splits
        // 4 bytes into [word@2, word@0], and these rejoin as word@0 then word@2, the original
        // layout.
        return values.Count switch
        {
            0 => [],
            1 => BitConverter.GetBytes(values[0]),
            2 => GetBytes(values[1], values[0], wordOrder),
            4 => GetBytes(values[3], values[2], values[1], values[0], wordOrder),
            _ => []
        };
    }

    /// <summary>
    /// Little-endian order writes b0 first and b3 last; any other order writes b3 first.
    /// </summary>
    public static byte[] GetBytes(ushort b3, ushort b2, ushort b1, ushort b0, ModbusEndianWordOrder wordOrder) =>
        wordOrder == ModbusEndianWordOrder.LittleEndian
            ? BitConverter.GetBytes(b0).Concat(BitConverter.GetBytes(b1))
                .Concat(BitConverter.GetBytes(b2)).Concat(BitConverter.GetBytes(b3)).ToArray()
            : BitConverter.GetBytes(b3).Concat(BitConverter.GetBytes(b2))
                .Concat(BitConverter.GetBytes(b1)).Concat(BitConverter.GetBytes(b0)).ToArray();

    public static double GetDouble(ushort b3, ushort b2, ushort b1, ushort b0, ModbusEndianWordOrder wordOrder) =>
        BitConverter.ToDouble(GetBytes(b3, b2, b1, b0, wordOrder), 0);

    public static long GetInt64(ushort b3, ushort b2, ushort b1, ushort b0, ModbusEndianWordOrder wordOrder) =>
        BitConverter.ToInt64(GetBytes(b3, b2, b1, b0, wordOrder), 0);

    public static ulong GetUInt64(ushort b3, ushort b2, ushort b1, ushort b0, ModbusEndianWordOrder wordOrder) =>
        BitConverter.ToUInt64(GetBytes(b3, b2, b1, b0, wordOrder), 0);

    public static byte[] GetBytes(ushort highOrderValue, ushort lowOrderValue, ModbusEndianWordOrder wordOrder) =>
        wordOrder == ModbusEndianWordOrder.LittleEndian
            ? BitConverter.GetBytes(lowOrderValue).Concat(BitConverter.GetBytes(highOrderValue)).ToArray()
            : BitConverter.GetBytes(highOrderValue).Concat(BitConverter.GetBytes(lowOrderValue)).ToArray();

    public static float GetSingle(ushort highOrderValue, ushort lowOrderValue, ModbusEndianWordOrder wordOrder) =>
        BitConverter.ToSingle(GetBytes(highOrderValue, lowOrderValue, wordOrder), 0);

    public static uint GetUInt32(ushort highOrderValue, ushort lowOrderValue, ModbusEndianWordOrder wordOrder) =>
        BitConverter.ToUInt32(GetBytes(highOrderValue, lowOrderValue, wordOrder), 0);

    public static int GetInt32(ushort highOrderValue, ushort lowOrderValue, ModbusEndianWordOrder wordOrder) =>
        BitConverter.ToInt32(GetBytes(highOrderValue, lowOrderValue, wordOrder), 0);


    public static string ToHexString(this IList<ushort> data)
    {
        var sb = new StringBuilder(data.Count * 5);
        // Each value becomes four lowercase hex digits plus a space, so [1, 0xABCD] gives "0001
        // abcd" once the trailing space is removed below; an empty list gives an empty string.
        foreach (var t in data) sb.AppendFormat("{0,4:x4} ", t);
        if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);
        return sb.ToString();
    }
}
