/*
 * Runs NModbus RTU master and slave against each other over an in-memory serial line. It checks
 * that a register read, given a data type and scale, becomes a typed observation through the
 * input-register strategy. It also checks that a multi-register write reaches the slave's data
 * store, and that bad CRCs or short replies are rejected. The Modbus CRC is checked against a
 * known request, and the private request builders are reached by reflection to check merging
 * limits.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.IO.Modbus;
using ElleVo.IO.Modbus.Models;
using ElleVo.IO.ModBus.Models;
using ElleVo.NavViewCore.Observations;
using Modbus.Data;
using Modbus.Device;
using Modbus.IO;
using Xunit;

namespace ElleVo.IO.Modbus.Tests
{
    public class ModbusReadTests
    {
        /// <summary>One direction of a serial line: bytes written at one end are read at the other.</summary>
        private sealed class Line : IStreamResource
        {
            /// <summary>
            /// rx is read from and tx written to; the other end of the pair holds the same two
            /// collections swapped.
            /// </summary>
            private readonly BlockingCollection<byte> rx;
            private readonly BlockingCollection<byte> tx;

            public Line(BlockingCollection<byte> rx, BlockingCollection<byte> tx)
            {
                this.rx = rx;
                this.tx = tx;
            }

            public int InfiniteTimeout => -1;
            /// <summary>
            /// Read waits this many milliseconds per byte before throwing TimeoutException.
            /// </summary>
            public int ReadTimeout { get; set; } = 2000;
            public int WriteTimeout { get; set; }
            public void DiscardInBuffer() { while (rx.TryTake(out _)) { } }
            public void Dispose() { }

            /// <summary>
            /// Takes one byte per call, whatever count asks for, so the library has to loop until
            /// it has a whole frame.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                if (!rx.TryTake(out buffer[offset], ReadTimeout))
                    throw new TimeoutException();
                return 1;
            }

            public void Write(byte[] buffer, int offset, int count)
            {
                for (int i = offset; i < offset + count; i++)
                    tx.Add(buffer[i]);
            }

            /// <summary>
            /// Item1 writes into b, which Item2 reads, and Item2 writes into a, which Item1 reads.
            /// </summary>
            public static Tuple<Line, Line> Pair()
            {
                var a = new BlockingCollection<byte>();
                var b = new BlockingCollection<byte>();
                return Tuple.Create(new Line(a, b), new Line(b, a));
            }
        }

        [Fact]
        public async Task RtuReadOfInputRegistersBecomesObservation()
        {
            var line = Line.Pair();
            var slave = ModbusSerialSlave.CreateRtu(7, line.Item2);
            // The slave table is 1-based, so index 11 is protocol address 10; -215 is stored as
            // 65321 (0xFF29).
            slave.DataStore.InputRegisters[11] = unchecked((ushort)-215);   // address 10, 1-based table
            var serving = slave.ListenAsync();
            var master = ModbusSerialMaster.CreateRtu(line.Item1);

            ushort[] values = await master.ReadInputRegistersAsync(7, 10, 1);
            await serving;

            var strategy = new ModbusInputRegisterReadStrategy(new UniqueCategory("Test"), "Input Register", typeof(ModbusInputRegisterReadDataSentence));
            // Int16 reads 65321 back as -215, and dividing by Scale 10 gives -21.5 degrees for the
            // Angle field.
            var config = new InputRegisterReadConfig(Guid.NewGuid()) { StartingRegister = 10, ValueDataType = ValueDataType.Int16, Scale = 10, FieldType = FieldType.Angle };
            strategy.UpdateConfig(new[] { config });
            AngleObservation published = null;
            ((DataSource<AngleObservation>)strategy.Registers.Single().DataSource).NewObservation += (s, e) => published = e.Observation;
            // The constructor decodes and publishes through the strategy, so the handler must be
            // attached first.
            new ModbusInputRegisterReadDataSentence(TimeSpan.Zero, 10, values, ModbusEndianWordOrder.BigEndian, strategy);

            Assert.Equal(new ushort[] { unchecked((ushort)-215) }, values);
            Assert.Equal(-21.5, published.Angle.DecimalDegrees, 9);
        }

        /// <summary>
        /// Builds a one-register Int16 strategy with scale 10, publishes raw through a new sentence
        /// and returns the observation caught. A null type leaves FieldType at its default.
        /// </summary>
        private static T ReadRegister<T>(FieldType? type, ushort raw) where T : Observation
        {
            var strategy = new ModbusInputRegisterReadStrategy(new UniqueCategory("Test"), "Input Register", typeof(ModbusInputRegisterReadDataSentence));
            var config = new InputRegisterReadConfig(Guid.NewGuid()) { StartingRegister = 10, ValueDataType = ValueDataType.Int16, Scale = 10 };
            if (type.HasValue) config.FieldType = type.Value;
            strategy.UpdateConfig(new[] { config });
            T published = null;
            ((DataSource<T>)strategy.Registers.Single().DataSource).NewObservation += (s, e) => published = e.Observation;
            new ModbusInputRegisterReadDataSentence(TimeSpan.Zero, 10, new[] { raw }, ModbusEndianWordOrder.BigEndian, strategy);
            return published;
        }

        [Fact]
        public void TemperatureDensityAndConductivityRegistersBecomeObservations()
        {
            // A new register read is a temperature; the unit is the display default (°C, kg/m³, S/m).
            Assert.Equal(21.5, ReadRegister<TemperatureObservation>(null, 215).Temperature.Celcius, 9);
            // 10255 / 10 = 1025.5 kg/m³, and below 45 / 10 = 4.5 S/m.
            Assert.Equal(1025.5, ReadRegister<DensityObservation>(FieldType.Density, 10255).Density.KilogramsPerCubicMetre, 9);
            Assert.Equal(4.5, ReadRegister<ConductivityObservation>(FieldType.Conductivity, 45).Conductivity.SiemensPerMetre, 9);
        }

        [Fact]
        public void RateFieldsOfferAngularVelocityAndAccelerationFieldsAngularAcceleration()
        {
            // Only the unit names are compared, in order.
            Assert.Equal(UnitConverter.GetUnits(typeof(AngularVelocity)).Select(u => u.Name), ModbusHoldingRegisterOutputDataSource.GetUnits(FieldType.PitchRate).Select(u => u.Name));
            Assert.Equal(UnitConverter.GetUnits(typeof(AngularAcceleration)).Select(u => u.Name), ModbusHoldingRegisterOutputDataSource.GetUnits(FieldType.YawAcceleration).Select(u => u.Name));
        }

        [Fact]
        public async Task MasterWriteReachesSlaveDataStoreAndHoldingRegisterStrategy()
        {
            var line = Line.Pair();
            var slave = ModbusSerialSlave.CreateRtu(1, line.Item2);
            DataStoreEventArgs written = null;
            slave.DataStore.DataStoreWrittenTo += (s, e) => written = e;
            var serving = slave.ListenAsync();

            // Two registers written from address 40 land at protocol addresses 40 and 41.
            await ModbusSerialMaster.CreateRtu(line.Item1).WriteMultipleRegistersAsync(1, 40, new ushort[] { 0x4049, 0x0FDB });
            await serving;

            // With the 1-based table, address 41 is index 42, which holds the second word.
            Assert.Equal(0x0FDB, slave.DataStore.HoldingRegisters[42]);
            // The event reports the protocol address, not the table index.
            Assert.Equal(40, written.StartAddress);
            Assert.Equal(ModbusDataType.HoldingRegister, written.ModbusDataType);
            Assert.Equal(new ushort[] { 0x4049, 0x0FDB }, written.Data.B.ToArray());
        }

        [Fact]
        public async Task ResponseWithBadCrcOrCutShortIsRejected()
        {
            var line = Line.Pair();
            // Shortened so the timeout case fails after 200 ms, not 2 s.
            line.Item1.ReadTimeout = 200;
            var master = ModbusSerialMaster.CreateRtu(line.Item1);
            // Slave 1 answers 1 register = 0x0102, CRC bytes swapped.
            var reply = new byte[] { 1, 4, 2, 1, 2 };
            var crc = global::Modbus.Utility.ModbusUtility.CalculateCrc(reply);
            // The bad reply is queued on the master's side before the request is sent.
            line.Item2.Write(reply.Concat(new[] { crc[1], crc[0] }).ToArray(), 0, 7);

            await Assert.ThrowsAsync<IOException>(() => master.ReadInputRegistersAsync(1, 0, 1));

            // The second data byte and the CRC never arrive, so the master's read runs out of
            // time.
            line.Item2.Write(new byte[] { 1, 4, 2, 1 }, 0, 4);
            await Assert.ThrowsAsync<TimeoutException>(() => master.ReadInputRegistersAsync(1, 0, 1));
        }

        [Fact]
        public void CrcIsModbusCrc16()
        {
            // Read holding registers request 01 03 00 00 00 0A carries CRC C5 CD (low byte first).
            Assert.Equal(new byte[] { 0xC5, 0xCD }, global::Modbus.Utility.ModbusUtility.CalculateCrc(new byte[] { 1, 3, 0, 0, 0, 0x0A }));
        }

        /// <summary>
        /// Creates the private nested builder and wraps its Add(start, values). A non-null result
        /// means the block closed the current request.
        /// </summary>
        private static Func<int, object, object> Builder(string name)
        {
            var type = typeof(global::ElleVo.IO.Modbus.ModbusMaster).GetNestedType(name, BindingFlags.NonPublic);
            var builder = Activator.CreateInstance(type, true);
            return (start, values) => type.GetMethod("Add").Invoke(builder, new[] { start, values });
        }

        [Fact]
        public void MergedReadsAndWritesStayWithinProtocolLimits()
        {
            // A read may hold 125 registers and a write 123; a block that would go past that
            // closes the request (a non-null result) instead of merging into it.
            var read = Builder("ReadRegistersRequestBuilder");
            Assert.Null(read(0, 100));
            // 100 + 26 = 126 registers would pass the 125 limit, so this block starts a new
            // request.
            Assert.NotNull(read(100, 26));
            // Starting again at 126, 99 registers fit.
            Assert.Null(read(126, 99));

            var write = Builder("WriteRegistersRequestBuilder");
            Assert.Null(write(0, new ushort[100]));
            // 100 + 24 = 124 passes the write limit of 123.
            Assert.NotNull(write(100, new ushort[24]));
            Assert.Null(write(124, new ushort[99]));
        }
    }
}
