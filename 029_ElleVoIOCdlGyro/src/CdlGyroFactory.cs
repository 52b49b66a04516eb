/*
 * Exported through MEF as an IDeviceFactory tagged with CdlGyro metadata; each call builds a new
 * CdlGyro for the given id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IO.CdlGyro.Models;

namespace ElleVo.IO.CdlGyro
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(CdlGyro), "CdlGyro")]
    public class CdlGyroFactory : IDeviceFactory
    {
        /// <inheritdoc />
        public Device CreateDevice(Guid id)
        {
            return new CdlGyro(id);
        }
    }
}
