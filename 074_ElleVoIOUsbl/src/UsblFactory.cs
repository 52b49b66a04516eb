/*
 * MEF-exported device factory tagged "USBL"; each call builds a new Usbl with the given id.
 */
using ElleVo.IODevice;
using System;
using System.ComponentModel.Composition;

namespace ElleVo.IO.Usbl
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(Usbl), "USBL")]
    public class UsblFactory: IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new Usbl(id);
        }
    }
}
