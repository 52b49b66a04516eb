/*
 * Exported through MEF as a device factory, and it creates one ImcaTelemetry per requested id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;

namespace ElleVo.IO.ImcaTelemetry
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(ImcaTelemetry), "IMCA Telemetry")]
    internal class ImcaTelemetryFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new ImcaTelemetry(id);
        }
    }
}
