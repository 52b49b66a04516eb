/*
 * Exported through MEF under the IDeviceFactory contract, this factory creates NmeaOutput devices
 * on request.
 */
namespace ElleVo.IO.NmeaOutput
{
    using System;
    using System.ComponentModel.Composition;
    using System.Timers;
    using ElleVo.IODevice;
	using ElleVo.Geodetics;

    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(NmeaOutput), "NMEA Ouput")]
    public class NmeaOutputFactory : IDeviceFactory
    {
        /// <summary>
        /// Each call builds a new NmeaOutput and passes the given id straight to its constructor.
        /// </summary>
        public Device CreateDevice(Guid id)
        {
            return new NmeaOutput(id);
        }
    }
}
