/*
 * Exposes the STM device type to MEF as an IDeviceFactory, with metadata giving the device type
 * and its display name; each call creates a new StmDevice for the given id.
 */
using System;
using System.ComponentModel.Composition;

using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.Common.Interfaces;

namespace ElleVo.IO.Kongsberg.Stm.Models
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(StmDevice), "MS1000 STM")]
    public class StmFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new StmDevice(id);
        }
    }
}
