/*
 * Runs a Modbus slave over whatever IO channel the IO strategy currently holds (serial RTU, UDP or
 * a TCP listener), keeps a short history of incoming requests and passes holding-register writes
 * from masters to a decoding strategy. Start builds the slave from the channel, hooks the request
 * and data-store events and launches a background listen loop; Stop cancels that loop and tears
 * the slave down. OnLoaded calls Start and Unload calls Stop, and a change of IO configuration
 * runs the whole unload/load cycle again. WriteToHoldingRegister lets other code place values in
 * the slave's holding registers for masters to read. Configuration is saved as version 3.0 XML,
 * and version 2.0 XML is still read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.IO.Modbus.Models;
using ElleVo.IO.Modbus.ViewModels;
using ElleVo.IO.Modbus.Views;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;
using Modbus.Device;
using Modbus.Serial;
using SerialPortAdapter = Modbus.Serial.SerialPortAdapter;
using Modbus.Utility;

namespace ElleVo.IO.Modbus
{
    // a modbus slave IODevice
    class Modbus : Device, IModbusWrite
    {
        /// <summary>
        /// Standard Modbus TCP port, used only for the TCP server channel the IO strategy creates
        /// by default.
        /// </summary>
        private const int DefaultModbusPort = 502;
        private const ushort CoilsCount = 100;
        private const ushort InputsCount = 100;
        private const ushort OutputRegistersDefaultCount = 100;
        private const ushort InputRegistersDefaultCount = 100;

        public Modbus(Guid id) : base(id)
        {
            // The history list is replaced by a new list in GetAndClearRequestHistory, so it is
            // recreated there with the same initial capacity.
            requestList = new List<ModbusRequest>(MaxRequestCount);
            syncLock = new object();

            Name = "Modbus Slave";
            Config = new ModbusSlaveConfig();

            // The IO strategy defaults to a TCP server on port 502; when its configuration
            // changes, OnIoStrategyChanged rebuilds the slave on the new channel.
            IoStrategy = new ModbusIoStrategy(id.Create("IO"), () => Name,
                () => new TcpServerIOChannel(DefaultModbusPort),
                io => null, RawFileFormat.Binary);
            IoStrategy.ConfigurationChanged += OnIoStrategyChanged;

            // Decodes register values written by masters; its data source is attached under the
            // device's own so that decoded values show up as device data.
            HoldingRegisterReadStrategy = new ModbusHoldingRegisterReadStrategy(this, "Inputs", typeof(ModbusHoldingRegisterReadDataSentence));
            DataSource.AddChild(HoldingRegisterReadStrategy.DataSource);

            HoldingRegisterOutputs = new ModbusHoldingRegisterOutputs(this);

            // The request and decode handlers below call PetTheDog, which keeps this expected 10
            // second interval satisfied while traffic arrives.
            DecodeStatus.ExpectedUpdateInterval = TimeSpan.FromSeconds(10);
        }

        // storage for the most recent modbus requests received
        private object syncLock;
        /// <summary>
        /// Null until Start succeeds; WriteToHoldingRegister and UpdateConfig check for null before
        /// touching it.
        /// </summary>
        private global::Modbus.Device.ModbusSlave modbusSlave;
        private const int MaxRequestCount = 10;
        private List<ModbusRequest> requestList;
        /// <summary>
        /// A new source is created on each Start; Stop cancels it so that ListenLoopAsync exits.
        /// </summary>
        private System.Threading.CancellationTokenSource cancellationTokenSource;

        public class ModbusRequest
        {
            public DateTime Time { get; set; }
            public string Request { get; set;  }
        }

        // the following methods are called by ElleVo.IODevice.Device and should be overridden be derived classes

        public override XElement ConfigToXElement(XElement config)
        {
            // note that we must serialize everything that is passed in the FromXElement method. For instance, all the strategy config

            config.Add(new XAttribute("Version", "3.0"));                           // v3 is slave based config
            // ConfigFromXElement reads these same element names, so any element added here must
            // also be read there.
            config.Add(Config.ToXElement("SlaveConfig"));
            config.Add(HoldingRegisterReadStrategy.ToXElement("ModbusInputConfig"));
            config.Add(HoldingRegisterOutputs.ToXElement("ModbusOutputConfig"));

            return config;
        }

        public override void ConfigFromXElement(XElement element)
        {
            if (element == null)
                return;

            // A missing Version attribute casts to null and so takes the version 3 branch; only
            // the exact text "2.0" selects the older layout, where a missing ModbusSlaveId leaves
            // the current SlaveId unchanged.
            if ((string)element.Attribute("Version") == "2.0")
            {
                // original modbus format where it was client based, not slave based
                Config.SlaveId = (int?)element.Element("ModbusSlaveId") ?? Config.SlaveId;      // element contents a int
                HoldingRegisterReadStrategy.FromXElementV2(element.Element("ModbusInputConfig"));      // not an attribute - subsequent element
                HoldingRegisterOutputs.FromXElementV2(element.Element("ModbusOutputConfig"));          // not an attribute - subsequent element
            }
            else
            {
                // revised modbus format where it was changed to slave based, not client based
                Config.FromXElement(element.Element("SlaveConfig"));
                HoldingRegisterReadStrategy.FromXElement(element.Element("ModbusInputConfig"));      // not an attribute - subsequent element
                HoldingRegisterOutputs.FromXElement(element.Element("ModbusOutputConfig"));          // not an attribute - subsequent element
            }
        }

        public ModbusSlaveConfig Config { get; private set; }

        public ModbusHoldingRegisterReadStrategy HoldingRegisterReadStrategy { get; set; }
        public ModbusHoldingRegisterOutputs HoldingRegisterOutputs { get; set; }
        /// <summary>
        /// The value is turned into bytes according to dataType, split into 16-bit registers in the
        /// configured word order, and stored in consecutive holding registers; for example, a value
        /// that encodes to two registers with startRegister 0 lands at store indexes 1 and 2.
        /// </summary>
        public void WriteToHoldingRegister(double value, int startRegister, ValueDataType dataType) 
        { 
            // ignore data if station is inactive
            if (!Common.Config.IsActive && !Config.OverrideInactiveStation)
                return;

            // The conversion runs before the slave check, so it happens even when no slave exists
            // and the result is discarded.
            var data = value.ToModbusBytes(dataType).ToModbusRegisters(Config.WordOrder).ToArray();

            // because the modbus data store array is 1-based, start at 1
            var index = startRegister + 1;

            if (modbusSlave == null)
                return;

            // The listen loop serves masters from the same data store on another thread, so writes
            // are made under the store's own lock.
            lock (modbusSlave.DataStore.SyncRoot)
            {
                foreach (var x in data)
                {
                    modbusSlave.DataStore.HoldingRegisters[index] = x;
                    index++;
                }
            }
        }

        /// <summary>
        /// Hands the caller the current list and puts a fresh one in its place under the same lock
        /// the request handler uses, so no request is lost or seen twice between the swap and later
        /// appends.
        /// </summary>
        public IList<ModbusRequest> GetAndClearRequestHistory()
        {
            lock (syncLock)
            {
                var result = requestList;
                
                requestList = new List<ModbusRequest>(MaxRequestCount);
                return result;
            }
        }

        /// <summary>
        /// The slave type follows the runtime type of the IO channel; for an unrecognised channel
        /// it returns with no slave and no listen loop. Failures, such as a serial port that will
        /// not open, are recorded in DecodeStatus instead of being thrown.
        /// </summary>
        public void Start()
        {
            try
            {
                if (IoStrategy.IOChannel is SerialIOChannel)
                {
                    var port = ((SerialIOChannel)IoStrategy.IOChannel).SerialPort;
                    port.Open();

                    var adapter = new SerialPortAdapter(port);
                    // The (byte) cast keeps only the low 8 bits of SlaveId, so 300 would become
                    // 44.
                    modbusSlave = ModbusSerialSlave.CreateRtu((byte)Config.SlaveId, adapter);
                }
                else if (IoStrategy.IOChannel is UdpIOChannel)
                {
                    ((UdpIOChannel)IoStrategy.IOChannel).StartWithoutReceive();
                    var udpClient = ((UdpIOChannel)IoStrategy.IOChannel).UdpClient;
                    modbusSlave = ModbusUdpSlave.CreateUdp((byte)Config.SlaveId, udpClient);
                }
                else if (IoStrategy.IOChannel is TcpServerIOChannel)
                {
                    var tcpListener = ((TcpServerIOChannel)IoStrategy.IOChannel).TcpListener;
                    modbusSlave = ModbusTcpSlave.CreateTcp((byte)Config.SlaveId, tcpListener);
                }
                else
                {
                    // unknown strategy
                    return;
                }

                // Handlers are attached only after a slave exists; Stop detaches the same two
                // handlers.
                modbusSlave.ModbusSlaveRequestReceived += OnModbusSlaveRequestReceived;
                SetDataStore();

                // The lambda reads the slave and token fields when the task starts, so each Start
                // must set both before this line.
                cancellationTokenSource = new System.Threading.CancellationTokenSource();
                // Start background thread to process messages
                System.Threading.Tasks.Task.Run(() => ListenLoopAsync(modbusSlave, cancellationTokenSource.Token));
            }
            catch (Exception ex)
            {
                DecodeStatus.UpdateExceptions(TimeController.UtcNow, ex.Message);
            }
        }

        /// <summary>
        /// Cancels the listen loop, detaches handlers, closes each connected TCP master, disposes
        /// the slave and stops the channel. Every exception is swallowed so that Unload still goes
        /// on to unload the outputs.
        /// </summary>
        public void Stop()
        {
            try
            {
                // Cancel the async listen loop
                cancellationTokenSource?.Cancel();

                if (modbusSlave != null)
                {
                    modbusSlave.ModbusSlaveRequestReceived -= OnModbusSlaveRequestReceived;
                    modbusSlave.DataStore.DataStoreWrittenTo -= OnDataStoreWrittenTo;

                    if (modbusSlave is ModbusTcpSlave)
                    {
                        foreach (var client in ((ModbusTcpSlave)modbusSlave).Masters)
                        {
                            client.Close();
                        }
                    }

                    modbusSlave.Dispose();
                }

                IoStrategy.IOChannel.Stop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unload stops the slave on the old channel; Load and OnLoaded then start it again on the
        /// new one.
        /// </summary>
        private void OnIoStrategyChanged(object sender, EventArgs e)
        {
            Unload();
            OnUnloaded();
            Load();
            OnLoaded();
        }

        // a set of resources to customize the default device view
        private static ResourceDictionary resources;
        /// <summary>
        /// A single dictionary is shared by every instance and created on first access.
        /// </summary>
        public override ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                    resources = new Dictionary();

                return resources;
            }
        }

        public override DeviceViewModel CreateViewModel()
        {
            return new MainViewModel(this);
        }

        public void SetDataStore()
        {
            // Removing before adding means repeated calls on the same slave leave exactly one
            // subscription.
            modbusSlave.DataStore.DataStoreWrittenTo -= OnDataStoreWrittenTo;
            modbusSlave.DataStore.DataStoreWrittenTo += OnDataStoreWrittenTo;
        }

        public override void OnLoaded()
        {
            // Outputs are loaded before the slave starts; Unload reverses this order.
            HoldingRegisterOutputs.Load();
            Start();
        }

        public override void Unload()
        {
            Stop();
            HoldingRegisterOutputs.Unload();
        }

        public override void OnUnloaded() { }

        // allow the configuration to be changed for this device
        public void UpdateConfig(ModbusSlaveConfig config)
        {
            // A null config, or one equal to the current config, is ignored. Otherwise a new
            // ModbusSlaveConfig is built from it, and only the unit id is pushed to the running
            // slave; WordOrder and OverrideInactiveStation are read from Config on each use.
            if (config == null || config.Equals(Config))
                return;

            Config = new ModbusSlaveConfig(config);
            if (modbusSlave != null)
                modbusSlave.UnitId = (byte)Config.SlaveId;
        }

        /// <summary>Background loop that continuously listens for incoming Modbus requests.</summary>
        private static async System.Threading.Tasks.Task ListenLoopAsync(global::Modbus.Device.ModbusSlave slave, System.Threading.CancellationToken cancellationToken)
        {
            // Awaits ListenAsync again and again. On cancellation, Task.Delay throws; the catch
            // then calls WaitOne, which returns at once because the token is already signalled,
            // and the loop condition ends the task.
            if (slave == null)
                return;

            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await slave.ListenAsync();
                    // Small delay to prevent tight looping for serial connections
                    await System.Threading.Tasks.Task.Delay(100, cancellationToken);
                }
                catch (Exception)
                {
                    // Wait before retrying so a listener that fails every time does not spin.
                    cancellationToken.WaitHandle.WaitOne(100);
                }
            }
        }

        private void OnModbusSlaveRequestReceived(object sender, ModbusSlaveRequestEventArgs e)
        {
            try
            {
                // The lock is shared with GetAndClearRequestHistory, which replaces the list from
                // another thread.
                lock (syncLock)
                {
                    // The oldest entry is removed only once Count already exceeds MaxRequestCount,
                    // so after the add the list holds up to MaxRequestCount + 1 entries, for
                    // example 11 with a limit of 10.
                    if (requestList.Count > MaxRequestCount)
                        requestList.RemoveAt(0);

                    requestList.Add(new ModbusRequest { Time = TimeController.UtcNow, Request = e.Message.ToString() });
                }

                DecodeStatus.Sentences++;
                DecodeStatus.LastDecodeSysTime = TimeController.SystemNow;
                DecodeStatus.PetTheDog();
            }
            catch (Exception)
            {
                DecodeStatus.Exceptions++;
            }
        }

        /// <summary>
        /// Only holding-register writes whose data is the register-word option (B) are decoded;
        /// coil writes and other data types return early. A write counts as a sentence only when
        /// Decode returns true.
        /// </summary>
        private void OnDataStoreWrittenTo(object sender, global::Modbus.Data.DataStoreEventArgs e)
        {
            if (e.Data == null || e.ModbusDataType != global::Modbus.Data.ModbusDataType.HoldingRegister)
                return;

            // A single system time stamps every value decoded from this write; it is converted to
            // UTC only for the exception record.
            var now = TimeController.SystemNow;         // because we may process multiple outputs, while inputs are happening, use the same time for all data
            try
            {
                if (e.ModbusDataType == global::Modbus.Data.ModbusDataType.HoldingRegister && e.Data.Option == DiscriminatedUnionOption.B)
                {
                      // holding register
                    if (e.Data?.B != null)                                // collection of words
                        if (HoldingRegisterReadStrategy.Decode(now, e, Config.WordOrder))
                        {
                            DecodeStatus.Sentences++;
                            DecodeStatus.PetTheDog();
                        }
                }
            }
            catch (Exception ex)
            {
                DecodeStatus.UpdateExceptions(TimeController.UtcFromSystem(now), ex.Message);
            }
        }

        private string at()
        {
            // a bit of string formatting utility that outputs a nice info string on this device
            return Name;
        }
    }
}
