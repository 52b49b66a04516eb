// Stand-in for NModbus4: RTU framing (address, PDU, CRC-16) and IP framing (MBAP header, PDU) over the stream handed in.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Modbus.IO;
using Modbus.Utility;

namespace Modbus.Device
{
    /// <summary>
    /// This stub has no retries or timeouts, so an exchange fails on its first error, while
    /// NModbus4's transport retries failed requests (three times by default) and has read and write
    /// timeouts.
    /// </summary>
    internal abstract class ModbusTransport : IDisposable
    {
        /// <summary>Sends a request PDU and returns the response PDU.</summary>
        public abstract byte[] Exchange(byte unitId, byte[] requestPdu);

        public virtual void Dispose()
        {
        }
    }

    internal sealed class RtuTransport : ModbusTransport
    {
        private readonly IStreamResource stream;

        public RtuTransport(IStreamResource stream)
        {
            this.stream = stream;
        }

        public override byte[] Exchange(byte unitId, byte[] requestPdu)
        {
            WriteFrame(stream, unitId, requestPdu);
            var head = new byte[2];
            Pdu.ReadExactly(stream.Read, head, 0, 2);
            int bodyLength = Pdu.ResponseBodyLength(head[1]);
            byte[] body;
            if (bodyLength < 0)
            {
                var byteCount = new byte[1];
                Pdu.ReadExactly(stream.Read, byteCount, 0, 1);
                var data = new byte[byteCount[0]];
                Pdu.ReadExactly(stream.Read, data, 0, data.Length);
                body = Pdu.Concat(byteCount, data);
            }
            else
            {
                body = new byte[bodyLength];
                Pdu.ReadExactly(stream.Read, body, 0, bodyLength);
            }
            var crc = new byte[2];
            Pdu.ReadExactly(stream.Read, crc, 0, 2);
            var frame = Pdu.Concat(head, body);
            CheckCrc(frame, crc);
            if (head[0] != unitId)
                throw new IOException($"Response from slave {head[0]}, expected slave {unitId}.");
            return frame.Skip(1).ToArray();
        }

        public static void WriteFrame(IStreamResource stream, byte unitId, byte[] pdu)
        {
            var frame = Pdu.Concat(new[] { unitId }, pdu);
            frame = Pdu.Concat(frame, ModbusUtility.CalculateCrc(frame));
            stream.Write(frame, 0, frame.Length);
        }

        /// <summary>Reads one request frame; returns the unit id and the PDU.</summary>
        public static Tuple<byte, byte[]> ReadRequest(IStreamResource stream)
        {
            var head = new byte[2];
            Pdu.ReadExactly(stream.Read, head, 0, 2);
            int fixedLength;
            try
            {
                fixedLength = Pdu.RequestBodyLength(head[1]);
            }
            catch (IOException)
            {
                stream.DiscardInBuffer();
                throw;
            }
            var body = new byte[fixedLength];
            Pdu.ReadExactly(stream.Read, body, 0, fixedLength);
            if (head[1] == Pdu.WriteMultipleRegisters)
            {
                var data = new byte[body[4]];
                Pdu.ReadExactly(stream.Read, data, 0, data.Length);
                body = Pdu.Concat(body, data);
            }
            var crc = new byte[2];
            Pdu.ReadExactly(stream.Read, crc, 0, 2);
            var frame = Pdu.Concat(head, body);
            CheckCrc(frame, crc);
            return Tuple.Create(head[0], frame.Skip(1).ToArray());
        }

        private static void CheckCrc(byte[] frame, byte[] crc)
        {
            var expected = ModbusUtility.CalculateCrc(frame);
            if (expected[0] != crc[0] || expected[1] != crc[1])
                throw new IOException($"CRC {crc[1]:X2}{crc[0]:X2} does not match {expected[1]:X2}{expected[0]:X2}.");
        }
    }

    /// <summary>MBAP header: transaction id, protocol id 0, length (unit id + PDU), unit id.</summary>
    internal static class Mbap
    {
        public static byte[] Frame(ushort transactionId, byte unitId, byte[] pdu)
        {
            var header = new byte[7];
            Pdu.PutWord(header, 0, transactionId);
            Pdu.PutWord(header, 2, 0);
            Pdu.PutWord(header, 4, (ushort)(pdu.Length + 1));
            header[6] = unitId;
            return Pdu.Concat(header, pdu);
        }

        public static byte[] Read(Stream stream)
        {
            var header = new byte[6];
            Pdu.ReadExactly(stream.Read, header, 0, 6);
            int length = Pdu.Word(header, 4);
            if (Pdu.Word(header, 2) != 0 || length < 2)
                throw new IOException("Not a Modbus TCP frame.");
            var rest = new byte[length];
            Pdu.ReadExactly(stream.Read, rest, 0, length);
            return Pdu.Concat(header, rest);
        }

        public static void Check(byte[] frame)
        {
            if (frame.Length < 8 || Pdu.Word(frame, 2) != 0 || Pdu.Word(frame, 4) != frame.Length - 6)
                throw new IOException("Not a Modbus TCP frame.");
        }
    }

    internal sealed class IpTransport : ModbusTransport
    {
        private readonly TcpClient tcpClient;
        private readonly UdpClient udpClient;
        private ushort transactionId;

        public IpTransport(TcpClient tcpClient)
        {
            this.tcpClient = tcpClient;
        }

        public IpTransport(UdpClient udpClient)
        {
            this.udpClient = udpClient;
        }

        public override byte[] Exchange(byte unitId, byte[] requestPdu)
        {
            ushort id = ++transactionId;
            var request = Mbap.Frame(id, unitId, requestPdu);
            byte[] response;
            if (tcpClient != null)
            {
                var stream = tcpClient.GetStream();
                stream.Write(request, 0, request.Length);
                response = Mbap.Read(stream);
            }
            else
            {
                udpClient.Send(request, request.Length);
                IPEndPoint remote = null;
                response = udpClient.Receive(ref remote);
                Mbap.Check(response);
            }
            if (Pdu.Word(response, 0) != id)
                throw new IOException($"Response transaction {Pdu.Word(response, 0)}, expected {id}.");
            return response.Skip(7).ToArray();
        }
    }
}
