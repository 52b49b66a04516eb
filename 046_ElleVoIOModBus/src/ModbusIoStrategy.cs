/*
 * Adapts the shared IoStrategy for Modbus devices by hiding the I/O view. Start only makes sure a
 * channel exists and opens nothing. Stop is empty, so the owning device has to start and stop the
 * channel itself.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Modbus
{
    internal class ModbusIoStrategy : IoStrategy
    {
        public ModbusIoStrategy(Guid id, Func<string> nameFunc, Func<IOChannel> createDefaultIoChannel, Func<IOChannel, StreamDataTransport> createStreamDataTransport,
                                RawFileFormat recordingFormat = RawFileFormat.AllPackets)
            : base(id, nameFunc, createDefaultIoChannel, createStreamDataTransport, recordingFormat)
        {
            CanShowIoView = false;
        }

        public override void Start()
        {
            // Keeps any channel already assigned, so calling Start after a channel has been set
            // does not replace it.
            if (IOChannel == null)
            {
                IOChannel = createDefaultIoChannel();
            }
        }

        public override void Stop()
        {
        }
    }
}
