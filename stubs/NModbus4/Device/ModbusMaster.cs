// Stand-in for NModbus4 (Modbus.Device): a Modbus master reading and writing registers over RTU or IP framing.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using Modbus.IO;

namespace Modbus.Device
{
    public abstract class ModbusDevice : IDisposable
    {
        internal ModbusDevice(ModbusTransport transport)
        {
            Transport = transport;
        }

        internal ModbusTransport Transport { get; }

        public virtual void Dispose()
        {
            Transport?.Dispose();
        }
    }

    /// <summary>
    /// Only holding-register reads, input-register reads and multiple-register writes are offered
    /// here, while NModbus4's master also reads coils and discrete inputs, writes single coils and
    /// registers, and runs read/write-multiple requests.
    /// </summary>
    public class ModbusMaster : ModbusDevice
    {
        private readonly object exchangeLock = new object();

        internal ModbusMaster(ModbusTransport transport) : base(transport)
        {
        }

        public Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            Task.Run(() => ReadRegisters(Pdu.ReadHoldingRegisters, slaveAddress, startAddress, numberOfPoints));

        public Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            Task.Run(() => ReadRegisters(Pdu.ReadInputRegisters, slaveAddress, startAddress, numberOfPoints));

        public Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data) =>
            Task.Run(() =>
            {
                if (data == null || data.Length == 0 || data.Length > 123)
                    throw new ArgumentException("Between 1 and 123 registers can be written at once.", nameof(data));
                var response = Send(slaveAddress, Pdu.WriteMultiple(startAddress, data));
                if (Pdu.Word(response, 1) != startAddress || Pdu.Word(response, 3) != data.Length)
                    throw new IOException("The write response does not echo the request.");
            });

        private ushort[] ReadRegisters(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            if (numberOfPoints == 0 || numberOfPoints > 125)
                throw new ArgumentException("Between 1 and 125 registers can be read at once.", nameof(numberOfPoints));
            var response = Send(slaveAddress, Pdu.Request(functionCode, startAddress, numberOfPoints));
            if (response.Length < 2 || response[1] != numberOfPoints * 2 || response.Length != 2 + numberOfPoints * 2)
                throw new IOException($"Expected {numberOfPoints * 2} data bytes in the response.");
            return Pdu.Registers(response, 2, numberOfPoints);
        }

        private byte[] Send(byte slaveAddress, byte[] requestPdu)
        {
            byte[] response;
            lock (exchangeLock)
            {
                response = Transport.Exchange(slaveAddress, requestPdu);
            }
            if (response[0] == (requestPdu[0] | 0x80))
                throw new SlaveException(response[0], response[1]);
            if (response[0] != requestPdu[0])
                throw new IOException($"Response function code {response[0]}, expected {requestPdu[0]}.");
            return response;
        }
    }

    public class ModbusSerialMaster : ModbusMaster
    {
        private ModbusSerialMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusSerialMaster CreateRtu(IStreamResource streamResource) =>
            new ModbusSerialMaster(new RtuTransport(streamResource));
    }

    public class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient) => new ModbusIpMaster(new IpTransport(tcpClient));

        public static ModbusIpMaster CreateIp(UdpClient udpClient) => new ModbusIpMaster(new IpTransport(udpClient));
    }
}
