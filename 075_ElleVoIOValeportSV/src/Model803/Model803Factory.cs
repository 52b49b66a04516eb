/*
 * Exported through MEF as an IDeviceFactory, with metadata naming Model803Device and "Model803";
 * CreateDevice returns a new device for the given id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Interfaces;
using ElleVo.IODevice;

namespace ElleVo.IO.ValeportSV.Model803
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(Model803Device), "Model803")]
    public class Model803Factory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new Model803Device(id);
        }
    }
}
