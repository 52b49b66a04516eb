/*
 * Exports a MEF device factory, registered under the name "Arado Plow", that builds a new
 * AradoDevice for each requested id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Helpers;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;
using ElleVo.IODevice.ViewModels;

namespace ElleVo.IO.Rov.Arado
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(AradoDevice), "Arado Plow")]
    public class LanbedexFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new AradoDevice(id);
        }
    }
}
