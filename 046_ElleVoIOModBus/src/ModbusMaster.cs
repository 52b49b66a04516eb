/*
 * Acts as a Modbus master device. The constructor wires an I/O strategy that defaults to a TCP
 * client on loopback port 502, two read strategies whose data sources sit under the device's data
 * source, and a set of holding-register outputs. Start builds a library master for the serial, UDP
 * or TCP channel and starts a loop. Every PollInterval the loop reads holding registers, then
 * input registers, publishing each block as a data sentence, and then flushes the queued writes.
 * WriteToHoldingRegister only queues values for the loop to send. Nested builders merge adjacent
 * blocks into batched requests, and a short locked history records requests and errors.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Modbus.Device;
using Modbus.Serial;
using SerialPortAdapter = Modbus.Serial.SerialPortAdapter;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.IO.Modbus.Models;
using ElleVo.IO.Modbus.ViewModels;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.Modbus
{
    internal class ModbusMaster : Device, IModbusWrite
    {
        private const int DefaultModbusPort = 502;
        /// <summary>
        /// A new source is created by each StartPollingLoop, and Stop cancels the latest one.
        /// </summary>
        private CancellationTokenSource cts;
        private readonly AsyncProcessingLoop processingLoop;
        /// <summary>
        /// Set by Start for the current channel and replaced whenever the TCP channel reports a new
        /// connection.
        /// </summary>
        private global::Modbus.Device.ModbusMaster modbusMaster;
        /// <summary>
        /// Guards requestList, which the polling loop appends to and GetAndClearRequestHistory
        /// swaps out.
        /// </summary>
        private object syncLock;
        private const int MaxRequestCount = 10;
        private List<ModbusRequest> requestList;
        /// <summary>
        /// Static, so every instance shares one view resource dictionary, created on first access.
        /// </summary>
        private static ResourceDictionary resources;
        /// <summary>
        /// Pending writes keyed by starting register; a newer value for the same start replaces one
        /// not yet sent.
        /// </summary>
        private readonly ConcurrentDictionary<int, ushort[]> writeRegisters;

        public ModbusMaster(Guid id)
            : base(id)
        {
            requestList = new List<ModbusRequest>(MaxRequestCount);
            writeRegisters = new ConcurrentDictionary<int, ushort[]>();
            syncLock = new object();

            Name = "Modbus Master";
            Config = new ModbusMasterConfig();

            IoStrategy = new ModbusIoStrategy(
                GuidUtility.Create(id, "IO"),
                () => Name,
                () => new TcpClientIOChannel(new IPEndPoint(IPAddress.Loopback, DefaultModbusPort)),
                io => null,
                ElleVo.Common.Interfaces.RawFileFormat.AllPackets);
            // Any change to the channel setup triggers a full unload and reload through
            // OnIoStrategyChanged.
            IoStrategy.ConfigurationChanged += OnIoStrategyChanged;

            // Each read strategy's data source becomes a child of this device's data source.
            HoldingRegisterReadStrategy = new ModbusHoldingRegisterReadStrategy(this, "Inputs", typeof(ModbusHoldingRegisterReadDataSentence));
            DataSource.AddChild(HoldingRegisterReadStrategy.DataSource);

            InputRegisterReadStrategy = new ModbusInputRegisterReadStrategy(this, "Input Register", typeof(ModbusInputRegisterReadDataSentence));
            DataSource.AddChild(InputRegisterReadStrategy.DataSource);

            HoldingRegisterOutputs = new ModbusHoldingRegisterOutputs(this);

            // Each successful read and each queued write calls PetTheDog.
            DecodeStatus.ExpectedUpdateInterval = TimeSpan.FromSeconds(10);

            // The 1 s interval is replaced by Config.PollInterval every time the loop is started.
            processingLoop = new AsyncProcessingLoop {Interval = TimeSpan.FromSeconds(1)};
        }

        /// <summary>
        /// Appends a version attribute and one child per section; ConfigFromXElement reads the same
        /// element names, so both lists must stay in step.
        /// </summary>
        public override XElement ConfigToXElement(XElement config)
        {
            config.Add(new XAttribute("Version", "3.0"));
            config.Add(Config.ToXElement("MasterConfig"));
            config.Add(HoldingRegisterReadStrategy.ToXElement("ModbusInputConfig"));
            config.Add(InputRegisterReadStrategy.ToXElement("ModbusInputRegistersConfig"));
            config.Add(HoldingRegisterOutputs.ToXElement("ModbusOutputConfig"));
            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            // A null element leaves every section as it is; a missing child is passed on as null
            // to that section's FromXElement.
            if (element == null)
                return;
            Config.FromXElement(element.Element("MasterConfig"));
            HoldingRegisterReadStrategy.FromXElement(element.Element("ModbusInputConfig"));
            InputRegisterReadStrategy.FromXElement(element.Element("ModbusInputRegistersConfig"));
            HoldingRegisterOutputs.FromXElement(element.Element("ModbusOutputConfig"));
        }

        public ModbusMasterConfig Config { get; private set; }

        public ModbusHoldingRegisterReadStrategy HoldingRegisterReadStrategy { get; set; }

        public ModbusInputRegisterReadStrategy InputRegisterReadStrategy { get; set; }

        internal ModbusHoldingRegisterOutputs HoldingRegisterOutputs { get; set; }

        /// <summary>
        /// Swaps in a fresh list instead of copying, so the caller gets the whole list and later
        /// AddRequest calls write only to the new one.
        /// </summary>
        public IList<ModbusRequest> GetAndClearRequestHistory()
        {
            lock (syncLock)
            {
                List<ModbusRequest> history = requestList;
                requestList = new List<ModbusRequest>(MaxRequestCount);
                return history;
            }
        }

        /// <summary>
        /// Ignores null or equal configs and stores a new ModbusMasterConfig built from the
        /// argument. SlaveId and WordOrder are read from Config on every request, so they apply
        /// from the next poll.
        /// </summary>
        public void UpdateConfig(ModbusMasterConfig config)
        {
            if (config == null || config.Equals(Config))
                return;

            Config = new ModbusMasterConfig(config);

            // Restarts the loop only when the requested interval differs from the one the loop was
            // given.
            if (processingLoop.Interval != config.PollInterval)
                StartPollingLoop();
        }

        /// <summary>
        /// Picks the master by channel type. Serial opens the port and uses RTU with 2000 ms
        /// timeouts, while UDP and TCP start their channel without its receive loop. Any other
        /// channel returns before polling starts. Exceptions are swallowed, which also leaves
        /// polling unstarted.
        /// </summary>
        public void Start()
        {
            try
            {
                if (IoStrategy.IOChannel is SerialIOChannel serial)
                {
                    var sp = serial.SerialPort;
                    sp.Open();
                    var sa = new SerialPortAdapter(sp) {ReadTimeout = 2000, WriteTimeout = 2000};
                    modbusMaster = ModbusSerialMaster.CreateRtu(sa);
                }
                else if (IoStrategy.IOChannel is UdpIOChannel udp)
                {
                    udp.StartWithoutReceive();
                    modbusMaster = ModbusIpMaster.CreateIp(udp.UdpClient);
                }
                else if (IoStrategy.IOChannel is TcpClientIOChannel tcp)
                {
                    tcp.StartWithoutReceive(OnTcpClientConnected);
                    // This client may be replaced later; OnTcpClientConnected rebuilds the master
                    // for each connection the channel reports.
                    modbusMaster = ModbusIpMaster.CreateIp(tcp.TcpClient);
                }
                else
                {
                    return;
                }

                StartPollingLoop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called from Start and UpdateConfig; stops the loop, then restarts it with
        /// Config.PollInterval and a new token that Stop can cancel.
        /// </summary>
        private void StartPollingLoop()
        {
            processingLoop.Stop();

            cts = new CancellationTokenSource();
            processingLoop.Interval = Config.PollInterval;
            processingLoop.Start(RunEventLoopAsync, cts.Token);
        }

        private void OnTcpClientConnected(TcpClient tcpClient)
        {
            modbusMaster = ModbusIpMaster.CreateIp(tcpClient);
        }

        /// <summary>
        /// Cancels the token, stops the loop, then stops the channel. Errors are only traced, so
        /// Unload still goes on to unload the outputs.
        /// </summary>
        public void Stop()
        {
            try
            {
                cts?.Cancel();

                processingLoop.Stop();

                IoStrategy.IOChannel.Stop();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Modbus master stop error: " + e.Message);
            }
        }

        /// <summary>
        /// Order matters: Unload stops polling and unloads outputs, then OnLoaded reloads the
        /// outputs and calls Start on the new channel.
        /// </summary>
        private void OnIoStrategyChanged(object sender, EventArgs e)
        {
            Unload();
            OnUnloaded();

            Load();
            OnLoaded();
        }

        public override ResourceDictionary Resources => resources ?? (resources = new Views.Dictionary());

        public override DeviceViewModel CreateViewModel()
        {
            return new MasterMainViewModel(this);
        }

        public override void OnLoaded()
        {
            // Outputs are loaded before Start begins polling.
            HoldingRegisterOutputs.Load();
            Start();
        }

        public override void Unload()
        {
            Stop();
            HoldingRegisterOutputs.Unload();
        }

        public override void OnUnloaded()
        {
        }

        private void AddRequest(string message)
        {
            lock (syncLock)
            {
                // Trims only when Count is over 10: with 11 entries the oldest is dropped before
                // the add, so the list holds at most 11.
                if (requestList.Count > MaxRequestCount)
                    requestList.RemoveAt(0);

                requestList.Add(new ModbusRequest {Time = TimeController.UtcNow, Request = message});
            }
        }

        /// <summary>
        /// One poll: holding reads, input reads, then queued writes, each awaited in turn so only
        /// one request is outstanding. Per-request failures are caught inside the helpers, so only
        /// errors outside them, such as in building requests, land here.
        /// </summary>
        private async Task RunEventLoopAsync()
        {
            try
            {
                await ReadAllHoldingRegistersAsync();
                await ReadAllInputRegistersAsync();

                await WriteAllHoldingRegistersAsync();
            }
            catch (Exception)
            {
                DecodeStatus.Exceptions++;
            }
        }

        /// <summary>
        /// Reads one contiguous block from the configured slave, with SlaveId cast to a byte. It
        /// publishes the block as one sentence stamped with system time, carrying the start
        /// register, word order and strategy for decoding. On failure it counts an exception and
        /// puts the error message into the history instead of the request.
        /// </summary>
        private async Task ReadMultipleHoldingRegistersAsync(ushort startingRegister, ushort count)
        {
            try
            {
                ushort[] buffer = await modbusMaster.ReadHoldingRegistersAsync((byte) Config.SlaveId, startingRegister, count);

                ModbusHoldingRegisterReadDataSentence sentence = new ModbusHoldingRegisterReadDataSentence(
                    TimeController.SystemNow, startingRegister, buffer, Config.WordOrder, HoldingRegisterReadStrategy);

                DataSource.PublishDataSentence(sentence);
                AddRequest($"Read {count} holding registers @ {startingRegister}");

                DecodeStatus.Sentences++;
                DecodeStatus.LastDecodeSysTime = TimeController.SystemNow;
                DecodeStatus.PetTheDog();
            }
            catch (Exception e)
            {
                DecodeStatus.Exceptions++;
                AddRequest(e.Message);
            }
        }

        /// <summary>
        /// Same flow as the holding-register read, but uses the input-register function and
        /// strategy.
        /// </summary>
        private async Task ReadMultipleInputRegistersAsync(ushort startingRegister, ushort count)
        {
            try
            {
                ushort[] buffer = await modbusMaster.ReadInputRegistersAsync((byte) Config.SlaveId, startingRegister, count);

                ModbusInputRegisterReadDataSentence sentence = new ModbusInputRegisterReadDataSentence(
                    TimeController.SystemNow, startingRegister, buffer, Config.WordOrder, InputRegisterReadStrategy);

                DataSource.PublishDataSentence(sentence);
                AddRequest($"Read {count} input registers @ {startingRegister}");

                DecodeStatus.Sentences++;
                DecodeStatus.LastDecodeSysTime = TimeController.SystemNow;
                DecodeStatus.PetTheDog();
            }
            catch (Exception e)
            {
                DecodeStatus.Exceptions++;
                AddRequest(e.Message);
            }
        }

        /// <summary>
        /// Feeds blocks to the builder in list order, and the builder returns a request only when
        /// the new block cannot be merged. Example: blocks 100/10, 110/5 and 200/2 give one read of
        /// 100/15, then the leftover 200/2. Adjacency is checked only between neighbours in the
        /// list, so blocks not sorted by address stay separate.
        /// </summary>
        private async Task ReadAllHoldingRegistersAsync()
        {
            var readRequestBuilder = new ReadRegistersRequestBuilder();
            foreach (var register in HoldingRegisterReadStrategy.Registers)
            {
                ReadRegistersRequest readRequest = readRequestBuilder.Add(register.StartingRegister, register.NumRegisters);
                if (readRequest != null)
                    await ReadMultipleHoldingRegistersAsync((ushort) readRequest.StartingRegister, (ushort) readRequest.Count);
            }

            // Check for final leftover request. 
            if (readRequestBuilder.ReadRegistersRequest != null)
                await ReadMultipleHoldingRegistersAsync(
                    (ushort) readRequestBuilder.ReadRegistersRequest.StartingRegister,
                    (ushort) readRequestBuilder.ReadRegistersRequest.Count);
        }

        /// <summary>
        /// Same batching as ReadAllHoldingRegistersAsync, applied to input registers.
        /// </summary>
        private async Task ReadAllInputRegistersAsync()
        {
            var readRequestBuilder = new ReadRegistersRequestBuilder();
            foreach (var register in InputRegisterReadStrategy.Registers)
            {
                ReadRegistersRequest readRequest = readRequestBuilder.Add(register.StartingRegister, register.NumRegisters);
                if (readRequest != null)
                    await ReadMultipleInputRegistersAsync((ushort) readRequest.StartingRegister, (ushort) readRequest.Count);
            }

            // Check for final leftover request. 
            if (readRequestBuilder.ReadRegistersRequest != null)
                await ReadMultipleInputRegistersAsync(
                    (ushort) readRequestBuilder.ReadRegistersRequest.StartingRegister,
                    (ushort) readRequestBuilder.ReadRegistersRequest.Count);
        }

        public void WriteToHoldingRegister(double value, int startRegister, ValueDataType type)
        {
            // The write is dropped when the station is inactive, unless OverrideInactiveStation is
            // set.
            if (!ElleVo.Common.Config.IsActive && !Config.OverrideInactiveStation)
                return;

            try
            {
                // Converts the value to bytes for its data type, then to registers in the
                // configured word order; nothing is sent until the next poll.
                ushort[] registers = value.ToModbusBytes(type).ToModbusRegisters(Config.WordOrder).ToArray();
                writeRegisters.AddOrUpdate(startRegister, registers, (k, v) => registers);

                DecodeStatus.PetTheDog();
            }
            catch (Exception)
            {
                DecodeStatus.Exceptions++;
            }
        }

        /// <summary>
        /// Sends one batch. A failure counts an exception without adding a history entry, and the
        /// values are not queued again because the flush already removed them.
        /// </summary>
        private async Task WriteMultipleRegistersAsync(ushort startingRegister, ushort[] values)
        {
            try
            {
                await modbusMaster.WriteMultipleRegistersAsync((byte) Config.SlaveId, startingRegister, values);
                AddRequest($"Write {values.Length} registers @ {startingRegister}");
            }
            catch (Exception)
            {
                DecodeStatus.Exceptions++;
            }
        }

        private async Task WriteAllHoldingRegistersAsync()
        {
            // Sorting the keys ascending is what lets adjacent writes merge in the builder.
            List<int> queue = writeRegisters.Keys.OrderBy(i => i).ToList();
            if (queue.Count == 0)
                return;

            var writeRequestBuilder = new WriteRegistersRequestBuilder();
            // TryRemove takes each entry out before it is sent. A key queued after the snapshot
            // waits for the next poll, and a value replaced before its removal is sent in its
            // newest form. Example: 40 (2 words), 42 (2 words) and 50 (1 word) send 40 with 4
            // words, then 50 with 1.
            foreach (int startingRegister in queue)
                if (writeRegisters.TryRemove(startingRegister, out ushort[] registerValues))
                {
                    WriteRegistersRequest writeRequest = writeRequestBuilder.Add(startingRegister, registerValues);
                    if (writeRequest != null)
                        await WriteMultipleRegistersAsync(
                            (ushort) writeRequest.StartingRegister,
                            writeRequest.RegisterValues.ToArray());
                }

            // Check for final leftover request. 
            if (writeRequestBuilder.WriteRegistersRequest != null)
                await WriteMultipleRegistersAsync(
                    (ushort) writeRequestBuilder.WriteRegistersRequest.StartingRegister,
                    writeRequestBuilder.WriteRegistersRequest.RegisterValues.ToArray());
        }

        /// <summary>
        /// One history entry: the UTC time from TimeController and either a request description or
        /// an error message.
        /// </summary>
        public class ModbusRequest
        {
            public DateTime Time { get; set; }
            public string Request { get; set; }
        }

        private class WriteRegistersRequest
        {
            private readonly List<ushort> registerValues;

            public WriteRegistersRequest(int startingRegister, ushort[] registerValues)
            {
                StartingRegister = startingRegister;
                // Keeps its own list so Append can extend the batch without changing the caller's
                // array.
                this.registerValues = new List<ushort>(registerValues);
            }

            public int StartingRegister { get; }

            public int Count => registerValues.Count;

            /// <summary>
            /// Last register covered; start 40 with 4 values gives 43.
            /// </summary>
            public int EndingRegister => StartingRegister + registerValues.Count - 1;

            public IReadOnlyCollection<ushort> RegisterValues => registerValues;

            public void Append(ushort[] values)
            {
                registerValues.AddRange(values);
            }
        }

        /// <summary>
        /// Holds the batch being built. Add returns the previous batch only when it starts a new
        /// one, so the caller must send the final batch from WriteRegistersRequest after the last
        /// Add.
        /// </summary>
        private class WriteRegistersRequestBuilder
        {
            private const int MaximumRegisterRequestSize = 124;

            public WriteRegistersRequest WriteRegistersRequest { get; private set; }

            public WriteRegistersRequest Add(int startingRegister, ushort[] registerValues)
            {
                if (WriteRegistersRequest == null)
                {
                    WriteRegistersRequest = new WriteRegistersRequest(startingRegister, registerValues);
                    return null;
                }

                // Same rule as reads: the next block must start exactly at EndingRegister + 1, and
                // the combined length must stay below 124. Example: values at 40 (2 words) and 42
                // (2 words) become one write of 4 words at 40.
                if (WriteRegistersRequest.EndingRegister + 1 == startingRegister &&
                    WriteRegistersRequest.RegisterValues.Count + registerValues.Length < MaximumRegisterRequestSize)
                {
                    WriteRegistersRequest.Append(registerValues);
                    return null;
                }

                // A single block is never split, so one longer than the limit is sent at its own
                // size.
                var currentWriteRegisterRequest = WriteRegistersRequest;
                WriteRegistersRequest = new WriteRegistersRequest(startingRegister, registerValues);
                return currentWriteRegisterRequest;
            }
        }

        /// <summary>
        /// A register range whose Count grows as the builder merges adjacent blocks into it.
        /// </summary>
        private class ReadRegistersRequest
        {
            public ReadRegistersRequest(int startingRegister, int count)
            {
                StartingRegister = startingRegister;
                Count = count;
            }

            public int StartingRegister { get; }

            public int Count { get; private set; }

            /// <summary>
            /// Start 100 with Count 15 gives 114.
            /// </summary>
            public int EndingRegister => StartingRegister + Count - 1;

            public void Append(int count)
            {
                Count += count;
            }
        }

        /// <summary>
        /// Same contract as the write builder: Add hands back a finished request only when the next
        /// block starts a new one, and the caller reads the leftover afterwards.
        /// </summary>
        private class ReadRegistersRequestBuilder
        {
            private const int MaximumRegisterRequestSize = 126;

            public ReadRegistersRequest ReadRegistersRequest { get; private set; }

            public ReadRegistersRequest Add(int startingRegister, int count)
            {
                if (ReadRegistersRequest == null)
                {
                    ReadRegistersRequest = new ReadRegistersRequest(startingRegister, count);
                    return null;
                }

                // Merge only when the new block starts right after the current one and the total
                // stays below 126, so a merged read is at most 125 registers. Example: a request
                // at 100 for 10 (100..109) plus a block at 110 for 5 becomes 100 for 15.
                if (ReadRegistersRequest.EndingRegister + 1 == startingRegister &&
                    ReadRegistersRequest.Count + count < MaximumRegisterRequestSize)
                {
                    ReadRegistersRequest.Append(count);
                    return null;
                }

                // Example: with 100/15 pending, a block at 200 returns 100/15 for reading and
                // holds 200 as the new batch.
                var currentReadRegisterRequest = ReadRegistersRequest;
                ReadRegistersRequest = new ReadRegistersRequest(startingRegister, count);
                return currentReadRegisterRequest;
            }
        }
    }
}
