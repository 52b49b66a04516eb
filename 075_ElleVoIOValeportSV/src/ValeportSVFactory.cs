/*
 * Exported through MEF as an IDeviceFactory, with metadata linking ValeportSV to its name;
 * CreateDevice returns a new device for the id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Interfaces;
using ElleVo.IODevice;

namespace ElleVo.IO.ValeportSV
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(ValeportSV), "ValeportSV")]
    public class ValeportSVFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new ValeportSV(id);
        }
    }
}
