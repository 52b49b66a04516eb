/*
 * Registers a MEF-exported device factory whose CreateDevice builds a new Fusion2Client carrying
 * the given id.
 */
using System;
using System.ComponentModel.Composition;

using ElleVo.IODevice;
using ElleVo.IO.Ixmebex.Fusion2.Models;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    [Export(typeof(IDeviceFactory))]
    [DeviceMetadata(typeof(Fusion2Client), "Fusion2 Client")]
    public class Fusion2ClientFactory : IDeviceFactory
    {
        public Device CreateDevice(Guid id)
        {
            return new Fusion2Client(id);
        }
    }
}
