/*
 * Exported through MEF as a device factory whose metadata ties it to NereusDevice; each call
 * builds a new device with the given id.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.IODevice;
using ElleVo.IODevice.IO;

namespace ElleVo.IO.Rov.Nereus
{
  [Export(typeof(IDeviceFactory))]
  [DeviceMetadata(typeof(NereusDevice), "Nereus Rov")]
  public class NereusFactory : IDeviceFactory
  {
    public Device CreateDevice(Guid id)
    {
      return new NereusDevice(id);
    }
  }
}
