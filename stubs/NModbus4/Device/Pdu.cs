// Stand-in for NModbus4: protocol data units (function code + big-endian fields) of the register functions.
using System;
using System.IO;

namespace Modbus.Device
{
    internal static class Pdu
    {
        public const byte ReadHoldingRegisters = 3;
        public const byte ReadInputRegisters = 4;
        public const byte WriteSingleRegister = 6;
        public const byte WriteMultipleRegisters = 16;

        public static ushort Word(byte[] data, int offset) => (ushort)((data[offset] << 8) | data[offset + 1]);

        public static void PutWord(byte[] data, int offset, ushort value)
        {
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }

        public static byte[] Request(byte functionCode, ushort address, ushort count)
        {
            var pdu = new byte[5];
            pdu[0] = functionCode;
            PutWord(pdu, 1, address);
            PutWord(pdu, 3, count);
            return pdu;
        }

        public static byte[] WriteMultiple(ushort address, ushort[] values)
        {
            var pdu = new byte[6 + values.Length * 2];
            pdu[0] = WriteMultipleRegisters;
            PutWord(pdu, 1, address);
            PutWord(pdu, 3, (ushort)values.Length);
            pdu[5] = (byte)(values.Length * 2);
            for (int i = 0; i < values.Length; i++)
            {
                PutWord(pdu, 6 + i * 2, values[i]);
            }
            return pdu;
        }

        public static ushort[] Registers(byte[] data, int offset, int count)
        {
            var values = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = Word(data, offset + i * 2);
            }
            return values;
        }

        /// <summary>
        /// Bytes that follow the function code in a response, or -1 when a byte count says so.
        /// </summary>
        public static int ResponseBodyLength(byte functionCode)
        {
            if ((functionCode & 0x80) != 0)
                return 1;
            switch (functionCode)
            {
                case ReadHoldingRegisters:
                case ReadInputRegisters:
                    return -1;
                case WriteSingleRegister:
                case WriteMultipleRegisters:
                    return 4;
                // Codes other than 3, 4, 6 and 16 and exception responses throw here, so coil and
                // discrete-input replies cannot be framed, unlike NModbus4, which reads those
                // responses too.
                default:
                    throw new IOException($"Unsupported function code {functionCode}.");
            }
        }

        /// <summary>
        /// Bytes that follow the function code in a request; for function 16, those before its
        /// byte count and data.
        /// </summary>
        public static int RequestBodyLength(byte functionCode)
        {
            switch (functionCode)
            {
                case ReadHoldingRegisters:
                case ReadInputRegisters:
                case WriteSingleRegister:
                    return 4;
                case WriteMultipleRegisters:
                    return 5;
                default:
                    throw new IOException($"Unsupported function code {functionCode}.");
            }
        }

        public static void ReadExactly(Func<byte[], int, int, int> read, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = read(buffer, offset, count);
                if (n <= 0)
                    throw new EndOfStreamException("The Modbus stream ended inside a frame.");
                offset += n;
                count -= n;
            }
        }

        public static byte[] Concat(params byte[][] parts)
        {
            int length = 0;
            foreach (var part in parts)
                length += part.Length;
            var result = new byte[length];
            int offset = 0;
            foreach (var part in parts)
            {
                Buffer.BlockCopy(part, 0, result, offset, part.Length);
                offset += part.Length;
            }
            return result;
        }
    }
}
