// Stand-in for NModbus4 (Modbus.Device): a Modbus slave that answers register requests from its DataStore.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Modbus.Data;
using Modbus.IO;
using Modbus.Message;

namespace Modbus.Device
{
    public class ModbusSlaveRequestEventArgs : EventArgs
    {
        public ModbusSlaveRequestEventArgs(IModbusMessage message)
        {
            Message = message;
        }

        public IModbusMessage Message { get; }
    }

    public abstract class ModbusSlave : ModbusDevice
    {
        private const byte IllegalFunction = 1;
        private const byte IllegalDataAddress = 2;
        private const byte IllegalDataValue = 3;

        internal ModbusSlave(byte unitId) : base(null)
        {
            UnitId = unitId;
            DataStore = DataStoreFactory.CreateDefaultDataStore();
        }

        public event EventHandler<ModbusSlaveRequestEventArgs> ModbusSlaveRequestReceived;

        public DataStore DataStore { get; set; }

        public byte UnitId { get; set; }

        /// <summary>Serves requests: one request (serial, UDP) or one connecting master (TCP).</summary>
        public abstract Task ListenAsync();

        /// <summary>
        /// Applies a request addressed to this slave and returns the response PDU (an exception
        /// response for a function or address it cannot serve).
        /// </summary>
        internal byte[] ApplyRequest(byte unitId, byte[] pdu)
        {
            ModbusSlaveRequestReceived?.Invoke(this, new ModbusSlaveRequestEventArgs(new ModbusRequestMessage(unitId, pdu)));
            byte functionCode = pdu[0];
            ushort address = Pdu.Word(pdu, 1);
            ushort count = Pdu.Word(pdu, 3);
            // Only functions 3, 4, 6 and 16 are served, and any other code gets an
            // illegal-function exception response, whereas an NModbus4 slave also serves the coil
            // and discrete-input functions and read/write multiple registers.
            switch (functionCode)
            {
                case Pdu.ReadHoldingRegisters:
                case Pdu.ReadInputRegisters:
                    if (count == 0 || count > 125)
                        return Exception(functionCode, IllegalDataValue);
                    if (address + count > 65536)
                        return Exception(functionCode, IllegalDataAddress);
                    var values = functionCode == Pdu.ReadHoldingRegisters
                        ? DataStore.ReadRegisters(DataStore.HoldingRegisters, ModbusDataType.HoldingRegister, address, count)
                        : DataStore.ReadRegisters(DataStore.InputRegisters, ModbusDataType.InputRegister, address, count);
                    var response = new byte[2 + count * 2];
                    response[0] = functionCode;
                    response[1] = (byte)(count * 2);
                    for (int i = 0; i < count; i++)
                        Pdu.PutWord(response, 2 + i * 2, values[i]);
                    return response;
                case Pdu.WriteSingleRegister:
                    DataStore.WriteHoldingRegisters(address, new[] { count });
                    return pdu.Take(5).ToArray();
                case Pdu.WriteMultipleRegisters:
                    if (count == 0 || count > 123 || pdu[5] != count * 2 || pdu.Length != 6 + count * 2)
                        return Exception(functionCode, IllegalDataValue);
                    if (address + count > 65536)
                        return Exception(functionCode, IllegalDataAddress);
                    DataStore.WriteHoldingRegisters(address, Pdu.Registers(pdu, 6, count));
                    return pdu.Take(5).ToArray();
                default:
                    return Exception(functionCode, IllegalFunction);
            }
        }

        private static byte[] Exception(byte functionCode, byte code) => new[] { (byte)(functionCode | 0x80), code };
    }

    public class ModbusSerialSlave : ModbusSlave
    {
        private readonly IStreamResource stream;

        private ModbusSerialSlave(byte unitId, IStreamResource stream) : base(unitId)
        {
            this.stream = stream;
        }

        public static ModbusSerialSlave CreateRtu(byte unitId, IStreamResource streamResource) =>
            new ModbusSerialSlave(unitId, streamResource);

        /// <summary>
        /// One call here reads and answers a single frame, whereas NModbus4's serial slave keeps
        /// reading requests in a loop within the one call.
        /// </summary>
        public override Task ListenAsync() => Task.Run(() =>
        {
            var request = RtuTransport.ReadRequest(stream);
            // Address 0 is a broadcast: applied, never answered. Other slaves' requests are ignored.
            if (request.Item1 != UnitId && request.Item1 != 0)
                return;
            var response = ApplyRequest(request.Item1, request.Item2);
            if (request.Item1 != 0)
                RtuTransport.WriteFrame(stream, UnitId, response);
        });

        public override void Dispose()
        {
            stream.Dispose();
        }
    }

    public class ModbusTcpSlave : ModbusSlave
    {
        private readonly TcpListener listener;
        private readonly List<TcpClient> masters = new List<TcpClient>();
        private bool started;

        private ModbusTcpSlave(byte unitId, TcpListener listener) : base(unitId)
        {
            this.listener = listener;
        }

        public static ModbusTcpSlave CreateTcp(byte unitId, TcpListener tcpListener) => new ModbusTcpSlave(unitId, tcpListener);

        public ReadOnlyCollection<TcpClient> Masters
        {
            get
            {
                lock (masters)
                    return masters.ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Each call here accepts one master and returns, whereas NModbus4's TCP slave keeps
        /// accepting masters in a loop within the one call.
        /// </summary>
        public override async Task ListenAsync()
        {
            if (!started)
            {
                listener.Start();
                started = true;
            }
            var client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
            lock (masters)
                masters.Add(client);
            _ = Task.Run(() => Serve(client));
        }

        private void Serve(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                while (true)
                {
                    var frame = Mbap.Read(stream);
                    var reply = Mbap.Frame(Pdu.Word(frame, 0), frame[6], ApplyRequest(frame[6], frame.Skip(7).ToArray()));
                    stream.Write(reply, 0, reply.Length);
                }
            }
            catch (Exception)
            {
                // The master closed the connection or sent something that is not Modbus TCP.
            }
            finally
            {
                lock (masters)
                    masters.Remove(client);
                client.Close();
            }
        }

        public override void Dispose()
        {
            listener.Stop();
            foreach (var client in Masters)
                client.Close();
        }
    }

    public class ModbusUdpSlave : ModbusSlave
    {
        private readonly UdpClient udpClient;

        private ModbusUdpSlave(byte unitId, UdpClient udpClient) : base(unitId)
        {
            this.udpClient = udpClient;
        }

        public static ModbusUdpSlave CreateUdp(byte unitId, UdpClient client) => new ModbusUdpSlave(unitId, client);

        /// <summary>
        /// Each call here handles one datagram, whereas NModbus4's UDP slave keeps receiving and
        /// answering requests in a loop within the one call.
        /// </summary>
        public override async Task ListenAsync()
        {
            var received = await udpClient.ReceiveAsync().ConfigureAwait(false);
            var frame = received.Buffer;
            Mbap.Check(frame);
            var reply = Mbap.Frame(Pdu.Word(frame, 0), frame[6], ApplyRequest(frame[6], frame.Skip(7).ToArray()));
            await udpClient.SendAsync(reply, reply.Length, received.RemoteEndPoint).ConfigureAwait(false);
        }

        public override void Dispose()
        {
            udpClient.Dispose();
        }
    }
}
